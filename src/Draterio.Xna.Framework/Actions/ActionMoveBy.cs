/*
 * Moves the target by a fixed offset from wherever it starts, reusing ActionMoveTo's
 * interpolation.
 */
using Microsoft.Xna.Framework;
using System;

namespace Draterio.Xna.Framework.Actions
{
    public class ActionMoveBy : ActionMoveTo
    {
        public ActionMoveBy(TimeSpan duration, Vector2 position) : base(duration, position)
        {
            MyDelta = position;
        }

        public override void InitializeTarget(Node target)
        {
            // Base binding overwrites the delta with end minus start, so the offset is saved and
            // restored.
            var backup = MyDelta;
            base.InitializeTarget(target);
            MyDelta = backup;
        }
    }
}
