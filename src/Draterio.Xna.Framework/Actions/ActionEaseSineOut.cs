/*
 * Eases a wrapped interval action by handing it sin(elapsed × π/2) seconds as its frame time,
 * keeping total time unchanged.
 */
using System;
using Microsoft.Xna.Framework;

namespace Draterio.Xna.Framework.Actions
{
	public class ActionEaseSineOut : ActionEase
	{
		public ActionEaseSineOut(ActionInterval action) : base(action)
		{
		}

		public override void Update(GameTime gameTime)
		{
			MyAction.Update(new GameTime(gameTime.TotalGameTime, TimeSpan.FromSeconds(Math.Sin(gameTime.ElapsedGameTime.TotalSeconds * Math.PI/2.0))));
		}
	}
}
