using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Draterio.Xna.Framework.Actions
{
    /// <summary>
    /// Performs a list of actions one after another.
    /// </summary>
    public class ActionSequence : Action
    {
        // Our actions to perform
        protected Action[] MyActions;

        /// <summary>
        /// Is this action done?
        /// This gets set true when all our member actions are, or when it is stopped.
        /// </summary>
        public override bool IsDone
        {
            get
            {
                bool done = true;

                // An empty array leaves done true, so an empty sequence reports done at once. The
                // loop stops at the first unfinished member.
                foreach (Action action in MyActions)
                {
                    if(!action.IsDone)
                    {
                        done = false;
                        break;
                    }
                }

                // PIsDone lets a stopped sequence report done even while members are unfinished.
                return done || PIsDone;
            }
        }
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="actions">The array of actions to use.</param>
        public ActionSequence(params Action[] actions)
        {
            // The params array is kept as passed, so a caller who passes an array shares it with
            // this sequence.
            MyActions = actions;
        }

        /// <summary>
        /// Specify the Node that will be affected by this action.
        /// Also initialize all of our member actions with the target.
        /// </summary>
        public override void InitializeTarget(Node target)
        {
            base.InitializeTarget(target);

            // Initialize our actions to this action's target, so
            // we don't have to specify it repeatedly
            foreach (Action action in MyActions)
            {
                // Every member gets the target up front, so IsDone and Step work for each one.
                // Each later member is initialized again when its predecessor finishes.
                action.InitializeTarget(PTarget);
            }
        }

        /// <summary>
        /// When a full action frame is stepped through, we:
        /// 1. Step through the first not yet finished member action.
        /// 2. If the step finished that action, but still have remaining actions, initialize the next one.
        /// 
        /// Note: 2 is important because it allows us to set initial states for actions that depend on knowing what their initial state are. Example is changing from position A to position B. We can't set the initial A/B positions, but we can set up to change from position X to position B, so if the previous node ends at ActionMoveTo we can set up to start at that spot and move instead.
        /// </summary>
        public override void Step(GameTime gameTime)
        {
            // Finished members are skipped, so only the first unfinished action advances per call.
            // The loop breaks after that one step.
            for (int i = 0; i < MyActions.Length; i++)
            {
                Action action = MyActions[i];

                if (!action.IsDone)
                {
                    action.Step(gameTime);

                    // We must be able to step past the first action even if it's finished, the only problem is the choice of initializing the next action once
                    // we do.
                    // We don't simply move on to the next action when we are finished because then actions that require knowing their initial states for movement
                    // would not work. Example is moving from position A to position B. If we're already done we wouldn't know where to move to from A, so if
                    // the actions set themselves up to move from X or whatever they are to B, then we have a problem.

                    // The way to have our cake and eat it too is to:
                    // 1) Step through the first not done action.
                    // 2) If this action is done and we have another action to follow it, we specify the initial state then immediately return.
                    // 3) If this action is done and we don't have another action to follow it, we return.

                    // This gives us most of the benefits of both (stepping through the first not done action is same as either of the two approaches) while
                    // sacrificing at most one iteration through this loop. If we truly wanted to catch up we could potentially loop more than once, as well as
                    // stepping through the initial not done action, but since we would find the first not done each time we'd be stepping longer and possibly
                    // incorrectly. I believe returning is the most accurate method.

                    // If the action is done and we have another action, set the other action up then return
                    if(action.IsDone && i < MyActions.Length - 1)
                    {
                        // Re-initializing here makes the next action read its start state, such as
                        // Rotation, only after the previous action has left the target in its
                        // final state. Without this it would start from the state at sequence
                        // start.
                        MyActions[i+1].InitializeTarget(PTarget);
                    }

                    // No matter what, return after a step
                    break;
                }
            }
        }
    }
}
