/*
 * Multiplies the target's starting scale by a factor over the duration.
 */
using Microsoft.Xna.Framework;
using System;

namespace Draterio.Xna.Framework.Actions
{
    public class ActionScaleBy : ActionScaleTo
    {
        public ActionScaleBy(TimeSpan duration, Vector2 scale) : base(duration, scale)
        {

        }

        public override void InitializeTarget(Node target)
        {
            base.InitializeTarget(target);
            // Example: start (2,2) and factor (1.5,1.5) give delta (1,1), so the final scale is
            // (3,3).
            MyDelta = Vector2.Subtract(MyStartScale * MyEndScale, MyStartScale);
        }
    }
}
