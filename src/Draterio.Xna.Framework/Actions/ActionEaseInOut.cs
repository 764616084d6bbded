/*
 * Both actions wrap an inner interval action and pass it a reshaped elapsed time, raised to the
 * stored rate. ActionEaseIn uses the elapsed seconds directly. ActionEaseInOut doubles them and
 * picks one of two curves depending on whether the doubled time is under one second.
 */
namespace Draterio.Xna.Framework.Actions
{
    using System;
    using Microsoft.Xna.Framework;

    public class ActionEaseInOut : ActionEaseRate
    {
        public ActionEaseInOut(ActionInterval action, double rate)
            : base(action, rate)
        {
        }

        public override void Update(GameTime gameTime)
        {
            double sign = 1;
            int i = (int)this.MyRate;
            
            // The rate is truncated first, so a rate of 2.7 counts as 2 (even) and sets the sign
            // to -1; odd rates keep +1.
            if (i % 2 == 0)
            {
                sign = -1.0;
            }

            TimeSpan dt = TimeSpan.FromTicks(gameTime.ElapsedGameTime.Ticks * 2);
            if (dt.TotalSeconds < 1.0)
            {
                // With rate 2 and 0.25 s elapsed, dt is 0.5 s and the inner action receives 0.5 *
                // 0.25 = 0.125 s.
                this.MyAction.Update(new GameTime(gameTime.TotalGameTime, TimeSpan.FromSeconds(0.5 * Math.Pow(dt.TotalSeconds, MyRate))));
            }
            else
            {
                // With rate 3 (sign +1) and dt 1.5 s, the inner action receives 0.5 * (-0.5)^3 + 2
                // = 1.9375 s.
                this.MyAction.Update(new GameTime(gameTime.TotalGameTime, TimeSpan.FromSeconds(sign * 0.5 * Math.Pow(dt.TotalSeconds - 2, this.MyRate) + sign * 2.0)));
            }
        }
    }

    public class ActionEaseIn : ActionEaseRate
    {
        public ActionEaseIn(ActionInterval action, double rate)
            : base(action, rate)
        {
        }

        public override void Update(GameTime gameTime)
        {
            this.MyAction.Update(new GameTime(gameTime.TotalGameTime, TimeSpan.FromSeconds(Math.Pow(gameTime.ElapsedGameTime.TotalSeconds, MyRate))));
        }
    }
}
