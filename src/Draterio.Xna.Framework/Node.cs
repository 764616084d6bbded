/*
 * Base of the scene tree: each node holds transform and visibility state plus three observable
 * lists. Adding a child sets its parent, and adding an action binds it to this node and registers
 * it with the shared ActionManager, which steps it; removing either undoes that. Update runs the
 * scheduled methods, Draw is a hook for subclasses, and Dispose releases children recursively.
 */
using Draterio.Xna.Framework.Actions;
using Microsoft.Xna.Framework;
using System;

namespace Draterio.Xna.Framework
{
    public abstract class Node : IDisposable
    {
        /// <summary>
        /// Whether or not the object will be drawn
        /// </summary>
        public bool Visible { get; set; }

        /// <summary>
        /// Contains a list of child nodes added to this node
        /// </summary>
        public EventyList<Node> Children { get { return PChildren; } }

        /// <summary>
        /// Contains a list of actions added to this node
        /// </summary>
        public EventyList<Draterio.Xna.Framework.Actions.Action> Actions { get { return PActions; } }

        /// <summary>
        /// Contains a list of scheduled methods added to this node
        /// </summary>
        public EventyList<ScheduledMethodDelegate> ScheduledMethods { get { return PScheduledMethods; } }

        /// <summary>
        /// Parent <see cref="Node"/> of this <see cref="Node"/>, null if this node has no parent.
        /// </summary>
        public Node Parent { get; set; }

        public double Rotation { get; set; }
        public Vector2 Position { get; set; }
        public Vector2 Size { get; set; }
        public Vector2 Scale { get; set; }
        public Vector2 Origin { get; set; }
        public object Tag { get; set; }
        public int Opacity { get; set; }

        /// <summary>
        /// These lists raise OnAction when edited; the constructor subscribes, so parent links and
        /// action registration follow list edits.
        /// </summary>
        protected EventyList<Node> PChildren = new EventyList<Node>();
        protected EventyList<Draterio.Xna.Framework.Actions.Action> PActions = new EventyList<Draterio.Xna.Framework.Actions.Action>();
        protected EventyList<ScheduledMethodDelegate> PScheduledMethods = new EventyList<ScheduledMethodDelegate>();

        public Node()
        {
            Scale = new Vector2(1, 1);
            Visible = true;
            Opacity = 255;
            Origin = new Vector2(0.5f, 0.5f);
            // The default size is the full viewport, so the Director's graphics device must exist
            // before any node is constructed.
            Size = new Vector2(Director.GraphicsDeviceManager.GraphicsDevice.Viewport.Width, Director.GraphicsDeviceManager.GraphicsDevice.Viewport.Height);

            PActions.OnAction += Actions_OnAction;

            PChildren.OnAction += Children_OnAction;
        }

        public virtual void Update(GameTime gameTime, Transformation transform)
        {
            // Copying into an array first lets a scheduled method add or remove scheduled methods
            // without breaking the loop.
            ScheduledMethodDelegate[] scheduledMethods = PScheduledMethods.ToArray();
            foreach (ScheduledMethodDelegate scheduledMethod in scheduledMethods)
            {
                // Each delegate is invoked late-bound with the frame's GameTime as its only
                // argument.
                scheduledMethod.DynamicInvoke(gameTime);
            }
        }

        public virtual void Draw(GameTime gameTime, Transformation transform)
        {

        }

        private void Actions_OnAction(EventyList<Draterio.Xna.Framework.Actions.Action> sender, EventyList<Draterio.Xna.Framework.Actions.Action>.ActionEventArgs e)
        {
            switch (e.Action)
            {
                case EventyList<Draterio.Xna.Framework.Actions.Action>.ListAction.Insert:
                case EventyList<Draterio.Xna.Framework.Actions.Action>.ListAction.Add:
                    // Binding resets the action's done state and elapsed time, so an action added
                    // again starts over on this node.
                    e.Item.InitializeTarget(this);
                    ActionManager.Actions.Add(e.Item);
                    break;
                case EventyList<Draterio.Xna.Framework.Actions.Action>.ListAction.RemoveAt:
                case EventyList<Draterio.Xna.Framework.Actions.Action>.ListAction.Remove:
                    ActionManager.Actions.Remove(e.Item);
                    break;
                default:
                    break;
            }
        }

        private void Children_OnAction(EventyList<Node> sender, EventyList<Node>.ActionEventArgs e)
        {
            switch (e.Action)
            {
                case EventyList<Node>.ListAction.Insert:
                case EventyList<Node>.ListAction.Add:
                    // Parent is the link IsRecursiveVisible follows upward.
                    e.Item.Parent = this;
                    break;
                case EventyList<Node>.ListAction.RemoveAt:
                case EventyList<Node>.ListAction.Remove:
                    e.Item.Parent = null;
                    break;
                default:
                    break;
            }
        }

        public Vector2 GetAbsolutePosition()
        {
            // Returns the top-left corner: position (100,100), size (40,20) and origin (0.5,0.5)
            // give (80,90).
            return new Vector2(Position.X - (Size.X * Origin.X), Position.Y - (Size.Y * Origin.Y));
        }

        public void SetAbsolutePosition(Vector2 position)
        {
            // Inverse of GetAbsolutePosition, so setting (80,90) on that node restores position
            // (100,100).
            Position = new Vector2(position.X + (Size.X * Origin.X), position.Y + (Size.Y * Origin.Y));
        }

        public bool IsRecursiveVisible()
        {
            bool recursivelyVisible = Visible;
            Node lst = this;
            // Walks up the Parent chain: stays true on reaching the root, turns false at the first
            // hidden ancestor, and skips the walk when this node itself is hidden.
            while (recursivelyVisible)
            {
                lst = lst.Parent;
                if (lst == null)
                    break;
                if (!lst.Visible)
                {
                    recursivelyVisible = false;
                    break;
                }
            }
            return recursivelyVisible;
        }

        public virtual void Dispose()
        {
            // Children are disposed depth-first through their own Dispose overrides, so subclasses
            // such as LayerColor release their textures.
            foreach (Node node in Children)
            {
                node.Dispose();
            }
        }
    }
}
