/*
 * Runs an action over a fixed duration. Each Step advances the elapsed time and calls Update with
 * a GameTime whose ElapsedGameTime carries progress from 0 to 1 in seconds, not real frame time.
 * Subclasses read that value as an interpolation factor.
 */
using Microsoft.Xna.Framework;
using System;

namespace Draterio.Xna.Framework.Actions
{
    public class ActionInterval : Action
    {
        /// <summary>
        /// How much time has passed.
        /// </summary>
        public virtual TimeSpan Elapsed { get { return PElapsed; } }

        /// <summary>
        /// Duration of this action.
        /// </summary>
        public virtual TimeSpan Duration { get { return PDuration; } }

        protected TimeSpan PElapsed = TimeSpan.Zero;
        protected TimeSpan PDuration = TimeSpan.Zero;
        /// <summary>
        /// Makes the first Step after binding report progress 0, so the start state is applied
        /// before any frame time counts.
        /// </summary>
        protected bool MyFirstTick = true;

        public ActionInterval(TimeSpan duration) : base()
        {
            PDuration = duration;
        }

        /// <summary>
        /// Is this action completed?
        /// </summary>
        public override bool IsDone
        {
            get
            {
                return PIsDone || (PElapsed >= PDuration);
            }
        }

        public override void InitializeTarget(Node target)
        {
            PElapsed = TimeSpan.Zero;
            MyFirstTick = true;
            base.InitializeTarget(target);
        }

        /// <summary>
        /// Gets executed each frame from <see cref="ActionManager"/>.
        /// </summary>
        public override void Step(GameTime gameTime)
        {
            if (MyFirstTick)
            {
                MyFirstTick = false;
                PElapsed = TimeSpan.Zero;
            }
            else
            {
                PElapsed += gameTime.ElapsedGameTime;
            }
            // Example: a 2 s duration after three 0.5 s frames past the first gives 1.5 / 2 =
            // 0.75; the clamp holds any overshoot at 1.
            Update(new GameTime(gameTime.TotalGameTime, TimeSpan.FromSeconds(Math.Min(1, (PElapsed.TotalSeconds / PDuration.TotalSeconds)))));

            base.Step(gameTime);
        }
    }
}
