using System;
using Microsoft.Xna.Framework;


namespace Draterio.Xna.Framework.Actions
{
	// Useful to run a list of actions simultaneusly.
	public class ActionSpawn : Action
	{
		protected Action[] MyActions;
		// This action ends when all the given actions are finished, or when it is stopped.
		public override bool IsDone
		{
			get
			{
				// An empty action array counts as done at once.
				bool Done = true;
				foreach (Action Action in MyActions)
				{
					if (!Action.IsDone)
					{
						Done = false;
						break;
					}
				}
				return Done || PIsDone;
			}
		}



		// Initializes this spawn action with a given sequence of actions. They are set to target the same node as this action does.
		public ActionSpawn(Action[] actions)
		{
			MyActions = actions;
		}



		public override void InitializeTarget(Node target)
		{
			// The base call sets PTarget first, so every child is given the same node.
			base.InitializeTarget(target);
			foreach (Action Action in MyActions)
				Action.InitializeTarget(PTarget);
		}




		public override void Step(GameTime gameTime)
		{
			foreach (Action Action in MyActions)
			{
				// Finished children are skipped, so each one stops at its own duration.
				if (!Action.IsDone)
					Action.Step(gameTime);
			}
		}
	}
}
