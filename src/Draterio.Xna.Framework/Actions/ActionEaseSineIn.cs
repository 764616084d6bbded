using System;
using Microsoft.Xna.Framework;

namespace Draterio.Xna.Framework.Actions
{
    /// <summary>
    /// Action for performing sine easing callibration.
    /// </summary>
    public class ActionEaseSineIn : ActionEase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ActionEaseSineIn(ActionInterval action)
            : base(action)
        {
        }

        /// <summary>
        /// Perform sine ease calculations.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // ElapsedGameTime carries progress from 0 to 1 here. 1 - cos(t·π/2) maps 0 to 0, 0.5
            // to about 0.29 and 1 to 1, giving a slow start.
            MyAction.Update(new GameTime(gameTime.TotalGameTime, TimeSpan.FromSeconds(-1 * Math.Cos(gameTime.ElapsedGameTime.TotalSeconds * Math.PI / 2) + 1)));
        }
    }
}
