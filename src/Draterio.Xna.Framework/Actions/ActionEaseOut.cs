/*
 * Eases a wrapped interval action by reshaping each frame's elapsed time.
 */
using System;
using Microsoft.Xna.Framework;


namespace Draterio.Xna.Framework.Actions
{
	public class ActionEaseOut : ActionEaseRate
	{
		public ActionEaseOut(ActionInterval action, double rate) : base(action, rate)
		{ }


		public override void Update(GameTime gameTime)
		{
			// Elapsed seconds are raised to 1/rate, so rate 2 turns 0.25 seconds into 0.5.
			MyAction.Update(new GameTime(gameTime.TotalGameTime,
										 TimeSpan.FromSeconds(Math.Pow(gameTime.ElapsedGameTime.TotalSeconds, 1 / MyRate))));
		}
	}
}
