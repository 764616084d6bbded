using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Draterio.Xna.Framework.Actions
{
    /// <summary>
    /// Rotates a node to a destination angle over a time interval.
    /// Currently does not take into account multiple rotations (i.e. 361 angles)
    /// </summary>
    public class ActionRotateTo : ActionInterval
    {
        // Track our actual destination angle
        private double MyDestinationAngle;

        // Track our starting angle from our target
        private double MyStartAngle;

        // Calculates the difference between start and destination, used multiple
        // times throughout the calculation so it is saved and updated on init
        private double MyAngleDifference;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="duration">Duration of rotation.</param>
        /// <param name="angle">Angle to rotate to.</param>
        public ActionRotateTo(TimeSpan duration, double angle)
            : base(duration)
        {
            MyDestinationAngle = angle;
        }

        /// <summary>
        /// Calculates the angle difference on InitializeTarget.
        /// </summary>
        public override void InitializeTarget(Node target)
        {
            base.InitializeTarget(target);

            // The start angle is read at initialization, so this must run when the target already
            // has its real starting rotation.
            MyStartAngle = target.Rotation;

            // Normalize rotations for calculations
            if (MyStartAngle > 0)
            {
                // C# % keeps the sign of the left operand, so 370 becomes 10 and -370 becomes -10.
                // The result stays within (-360, 360).
                MyStartAngle = MyStartAngle % 360;
            }
            else
            {
                MyStartAngle = MyStartAngle % -360;
            }

            // Calculate the shortest distance (including whether it's
            // clockwise or counterclockwise) and save it for more
            // efficient calculations later.
            MyAngleDifference = (MyDestinationAngle - MyStartAngle);
            // Example: start 10 and destination 350 give 340, which becomes -20, a short turn
            // backwards.
            if(MyAngleDifference > 180)
            {
                MyAngleDifference -= 360;
            }
            // Example: start 350 and destination 10 give -340, which becomes +20, a short turn
            // forwards.
            if (MyAngleDifference < -180)
            {
                MyAngleDifference += 360;
            }
        }
        
        /// <summary>
        /// Calculate our new rotation and set it.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // ElapsedGameTime is used as a 0 to 1 progress fraction. At 1 the rotation is start +
            // difference, which can leave 0..360 (350 + 20 = 370).
            PTarget.Rotation = MyStartAngle + MyAngleDifference * gameTime.ElapsedGameTime.TotalSeconds;

            base.Update(gameTime);
        }
    }
}
