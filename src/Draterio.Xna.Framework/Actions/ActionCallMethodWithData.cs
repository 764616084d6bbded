using System;
using Microsoft.Xna.Framework;

namespace Draterio.Xna.Framework.Actions
{
    /// <summary>
    /// Calls a method with two parameters, sender and data.
    /// The sender is the node that the action is attached to and will run on.
    /// The data is a list of objects you specify when creating this action.
    /// 
    /// Example: Spawn bullet
    /// The data could contain bullet type, bullet speed, gun type.
    /// </summary>
    public class ActionCallMethodWithData : Action
    {
        // The method we'll call
        private ActionCallMethodWithDataDelegate MyCallMethod;

        // Our data we'll send to the method
        private object[] MyData;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="method">Method to call.</param>
        /// <param name="data">Data sent to the Method.</param>
        public ActionCallMethodWithData(ActionCallMethodWithDataDelegate method, object[] data)
        {
            // The method is stored without a null check, so a null method only fails when Update
            // calls it.
            MyCallMethod = method;
            MyData = data;
        }
        
        /// <summary>
        /// Calls the method then declares itself done.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // PTarget is whatever InitializeTarget set, so the action must be initialized first.
            // The whole MyData array goes over as the single data argument.
            MyCallMethod(PTarget, MyData);
            // Marks itself done after one call, so an enclosing sequence moves on after this step.
            PIsDone = true;

            base.Update(gameTime);
        }
        
        /// <summary>
        /// When stepped through, we update immediately then report the step to any actions.
        /// </summary>
        public override void Step(GameTime gameTime)
        {
            // Stepping runs Update directly, so the method fires on the first step.
            Update(gameTime);
            base.Step(gameTime);
        }
    }
}
