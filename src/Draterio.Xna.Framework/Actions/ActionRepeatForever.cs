/*
 * Loops an interval action, restarting it whenever it finishes.
 */
using System;
using Microsoft.Xna.Framework;


namespace Draterio.Xna.Framework.Actions
{
	// Repeat the given action forever.
	public class ActionRepeatForever : Action
	{
		protected ActionInterval MyAction;

		public ActionRepeatForever(ActionInterval action)
		{
			MyAction = action;
		}


		/// <summary>
		/// The inner action shares this action's target, set when this action is bound.
		/// </summary>
		public override void InitializeTarget(Node target)
		{
			base.InitializeTarget(target);
			MyAction.InitializeTarget(PTarget);
		}




		public override void Step(GameTime gameTime)
		{
			MyAction.Step(gameTime);

			if (MyAction.IsDone)
			{
				// With a 0.1s frame, 1s Duration and Elapsed of 1.05s, the restarted action is
				// stepped with 0.05s.
				TimeSpan GameTimeLeft = gameTime.ElapsedGameTime + MyAction.Duration - MyAction.Elapsed;
				MyAction.InitializeTarget(PTarget);

				MyAction.Step(new GameTime(gameTime.TotalGameTime, GameTimeLeft));
			}
			base.Step(gameTime);
		}
	}
}
