/*
 * Stores the rate that ease subclasses apply to the wrapped interval action.
 */
using Microsoft.Xna.Framework;


namespace Draterio.Xna.Framework.Actions
{
	public class ActionEaseRate : ActionEase
	{
		protected double MyRate;

		public ActionEaseRate(ActionInterval action, double rate) : base(action)
		{
			MyRate = rate;
		}
	}
}
