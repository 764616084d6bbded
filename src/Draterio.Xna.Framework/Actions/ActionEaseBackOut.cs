/*
 * Defines a fade action that sets target opacity from elapsed seconds, and an ease wrapper that
 * reshapes elapsed time before forwarding updates.
 */
using System;
using Microsoft.Xna.Framework;

namespace Draterio.Xna.Framework.Actions
{
    public class ActionFadeIn : ActionInterval
    {
        public ActionFadeIn(TimeSpan duration)
            : base(duration)
        {
        }

        public override void Update(GameTime gameTime)
        {
            // Scales elapsed seconds onto 0–255 with rounding: 0.5 s gives 127.5, which rounds to
            // even, 128.
            PTarget.Opacity = Convert.ToInt32(255 * gameTime.ElapsedGameTime.TotalSeconds);
            base.Update(gameTime);
        }
    }
    public class ActionEaseBackOut : ActionEase
    {
        public ActionEaseBackOut(ActionInterval action)
            : base(action)
        {
        }

        public override void Update(GameTime gameTime)
        {
            double _rate = 1.70158;
            TimeSpan time = gameTime.ElapsedGameTime.Subtract(TimeSpan.FromSeconds(1));
            // With u = t - 1, passes u*u*(2.70158*u + 1.70158) + 1, so t = 1 s gives 1.
            MyAction.Update(new GameTime(gameTime.TotalGameTime, TimeSpan.FromSeconds(time.TotalSeconds * time.TotalSeconds * ((_rate + 1) * time.TotalSeconds + _rate) + 1)));
        }
    }
}
