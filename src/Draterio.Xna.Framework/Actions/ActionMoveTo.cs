/*
 * Moves the target in a straight line from its position at binding time to a fixed end point,
 * driven by the progress fraction ActionInterval passes to Update.
 */
using Microsoft.Xna.Framework;
using System;

namespace Draterio.Xna.Framework.Actions
{
    public class ActionMoveTo : ActionInterval
    {
        protected Vector2 MyStartPosition = Vector2.Zero;
        protected Vector2 MyEndPosition = Vector2.Zero;
        protected Vector2 MyDelta = Vector2.Zero;

        public ActionMoveTo(TimeSpan duration, Vector2 position)
            : base(duration)
        {
            MyEndPosition = position;
        }

        public override void InitializeTarget(Node target)
        {
            base.InitializeTarget(target);
            MyStartPosition = PTarget.Position;
            // The start is read at binding, so rebinding restarts from wherever the node currently
            // is.
            MyDelta = Vector2.Subtract(MyEndPosition, MyStartPosition);
        }

        public override void Update(GameTime gameTime)
        {
            PTarget.Position = MyStartPosition + (Vector2.Multiply(MyDelta, (float)gameTime.ElapsedGameTime.TotalSeconds));
            base.Update(gameTime);
        }
    }
}
