/*
 * Calls a delegate once with the action's target node and marks the action done on its first step.
 */
using System;
using Microsoft.Xna.Framework;


namespace Draterio.Xna.Framework.Actions
{
	public class ActionCallMethod : Action
	{
		private ActionCallMethodDelegate MyCallMethod;


		public ActionCallMethod(ActionCallMethodDelegate method)
		{
			MyCallMethod = method;
		}


		public override void Update(GameTime gameTime)
		{
			// DynamicInvoke passes PTarget as the delegate's single argument.
			MyCallMethod.DynamicInvoke(PTarget);
			this.PIsDone = true;
			base.Update(gameTime);
		}


		public override void Step(GameTime gameTime)
		{
			this.Update(gameTime);

			base.Step(gameTime);
		}
	}
}
