/*
 * Forwards each update to the wrapped action, reshaping only its elapsed time by a cubic curve.
 */
using System;
using Microsoft.Xna.Framework;

namespace Draterio.Xna.Framework.Actions
{
    public class ActionEaseBackIn : ActionEase
    {
        public ActionEaseBackIn(ActionInterval action)
            : base(action)
        {
        }

        public override void Update(GameTime gameTime)
        {
            double _rate = 1.70158;
            // For elapsed t seconds it passes t*t*(2.70158*t - 1.70158), so t = 1 gives exactly 1.
            MyAction.Update(new GameTime(gameTime.TotalGameTime, TimeSpan.FromSeconds(gameTime.ElapsedGameTime.TotalSeconds * gameTime.ElapsedGameTime.TotalSeconds * ((_rate + 1) * gameTime.ElapsedGameTime.TotalSeconds - _rate))));
        }
        
    }
}
