/*
 * Fades a node out by setting its target's opacity from the time value that each update brings.
 */
using System;
using Microsoft.Xna.Framework;

namespace Draterio.Xna.Framework.Actions
{
    public class ActionFadeOut : ActionInterval
    {
        public ActionFadeOut(TimeSpan duration)
            : base(duration)
        {
        }

        public override void Update(GameTime gameTime)
        {
            // With a value of 0.5 this gives 255 * (1 - 0.5) = 127.5, and Convert.ToInt32 rounds
            // that half to even, giving 128; a value of 1 gives 0.
            PTarget.Opacity = Convert.ToInt32(255 * (1 - gameTime.ElapsedGameTime.TotalSeconds));
            base.Update(gameTime);
        }
    }
}
