using Microsoft.Xna.Framework;
using System;

namespace Draterio.Xna.Framework.Actions
{
    /// <summary>
    /// Base class of all actions.
    /// </summary>
    /// <remarks>
    /// Never use <see cref="Action"/> directly, use one of the subclasses instead.
    /// </remarks>
    public abstract class Action
    {
        /// <summary>
        /// Used for actions that can be completed instantly (like a toggle action).
        /// </summary>
        public virtual bool IsDone { get { return PIsDone; } }

        /// <summary>
        /// The node this action is executed on.
        /// </summary>
        public Node Target { get { return PTarget; } }

        /// <summary>
        /// Current target of this action.
        /// </summary>
        protected Node PTarget;

        /// <summary>
        /// Is this action completed?
        /// </summary>
        protected bool PIsDone;

        /// <summary>
        /// Immediately stops this action.
        /// </summary>
        public void Stop()
        {
            // Marks the action done without changing anything already applied to the target.
            PIsDone = true;
        }

        /// <summary>
        /// Binds the action to a node and clears the done flag, so an action that finished or was
        /// stopped can run again, even on another target.
        /// </summary>
        public virtual void InitializeTarget(Node target)
        {
            PTarget = target;
            PIsDone = false;
        }

        /// <summary>
        /// Gets executed each frame from <see cref="ActionManager"/>.
        /// </summary>
        public virtual void Step(GameTime gameTime)
        {

        }

        /// <summary>
        /// Gets executed when an action is active, this is also
        /// enabled for actions that complete instantly.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {

        }
    }
}
