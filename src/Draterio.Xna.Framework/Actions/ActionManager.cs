/*
 * Steps every listed action each frame and removes finished ones from both this list and their
 * target node's list.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Draterio.Xna.Framework.Actions
{
	public static class ActionManager
	{
		private static List<Action> PActions = new List<Action>();
		public static List<Action> Actions { get { return ActionManager.PActions; } }

		public static void StepActions(GameTime gameTime)
		{
			
			for (int i = 0; i < PActions.Count; i++)
			{
				Action Action = PActions[i];
				if (!Action.IsDone)
					Action.Step(gameTime);
                if (Action.IsDone)
				{
                    PActions.Remove(Action);
                    Action.Target.Actions.Remove(Action);
                    // Decrementing i keeps the loop from skipping the item shifted into the
                    // removed slot.
                    i--;
				}
			}
		}
	}
}
