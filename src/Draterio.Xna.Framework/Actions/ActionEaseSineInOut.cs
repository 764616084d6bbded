/*
 * Eases the wrapped action's progress with a sine curve: t becomes (1 - cos(πt)) / 2, so 0, 0.5
 * and 1 stay put while 0.25 maps to about 0.146, slow at both ends.
 */
using Microsoft.Xna.Framework;
using System;

namespace Draterio.Xna.Framework.Actions
{
    public class ActionEaseSineInOut : ActionEase
    {
        public ActionEaseSineInOut(ActionInterval action) : base(action)
        {

        }

        public override void Update(GameTime gameTime)
        {
            MyAction.Update(new GameTime(gameTime.TotalGameTime, TimeSpan.FromSeconds(-0.5 * (Math.Cos(gameTime.ElapsedGameTime.TotalSeconds * Math.PI) - 1))));
        }
    }
}
