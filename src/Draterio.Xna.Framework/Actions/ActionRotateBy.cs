using System;
using Microsoft.Xna.Framework;

namespace Draterio.Xna.Framework.Actions
{
    /// <summary>
    /// Rotates a node by an angle, from where it is, over a time interval.
    /// </summary>
    public class ActionRotateBy : ActionInterval
    {
        // How far to rotate
        private double MyAngle;

        // Track our starting angle from our target
        private double MyStartAngle;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="duration">Duration of rotation.</param>
        /// <param name="angle">Angle to rotate by, in degrees.</param>
        public ActionRotateBy(TimeSpan duration, float angle)
            : base(duration)
        {
            MyAngle = angle;
        }

        /// <summary>
        /// Takes the starting angle on InitializeTarget.
        /// </summary>
        public override void InitializeTarget(Node target)
        {
            base.InitializeTarget(target);
            MyStartAngle = target.Rotation;
        }

        /// <summary>
        /// Calculate our new rotation and set it.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            PTarget.Rotation = MyStartAngle + MyAngle * gameTime.ElapsedGameTime.TotalSeconds;

            base.Update(gameTime);
        }
    }
}
