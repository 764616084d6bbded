/*
 * Sets the target's visibility to a fixed value and finishes at once: its first Step applies the
 * value and marks the action done, so IsDone is true after one frame.
 */
using Microsoft.Xna.Framework;

namespace Draterio.Xna.Framework.Actions
{
    public class ActionVisible : Action
    {
        private bool MyVisibleState;

        public ActionVisible(bool visible)
            : base()
        {
            MyVisibleState = visible;
        }

        public override void Update(GameTime gameTime)
        {
            PTarget.Visible = MyVisibleState;
            PIsDone = true;
            base.Update(gameTime);
        }

        public override void Step(GameTime gameTime)
        {
            Update(gameTime);
            base.Step(gameTime);
        }
    }
}
