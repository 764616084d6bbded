/*
 * Scales the target linearly from its scale at binding time to a fixed end scale, using the
 * progress fraction from ActionInterval as the factor.
 */
using Microsoft.Xna.Framework;
using System;

namespace Draterio.Xna.Framework.Actions
{
    public class ActionScaleTo : ActionInterval
    {
        protected Vector2 MyStartScale = Vector2.Zero;
        protected Vector2 MyEndScale = Vector2.Zero;
        protected Vector2 MyDelta = Vector2.Zero;

        public ActionScaleTo(TimeSpan duration, Vector2 scale)
            : base(duration)
        {
            MyEndScale = scale;
        }

        public override void InitializeTarget(Node target)
        {
            base.InitializeTarget(target);
            MyStartScale = PTarget.Scale;
            MyDelta = Vector2.Subtract(MyEndScale, MyStartScale);
        }

        public override void Update(GameTime gameTime)
        {
            // Progress 0 gives the start scale and progress 1 gives start plus delta, which is the
            // end scale.
            PTarget.Scale = MyStartScale + (Vector2.Multiply(MyDelta, (float)gameTime.ElapsedGameTime.TotalSeconds));
            base.Update(gameTime);
        }
    }
}
