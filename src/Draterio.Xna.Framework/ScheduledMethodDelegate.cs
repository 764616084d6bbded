using System;
using Microsoft.Xna.Framework;

namespace Draterio.Xna.Framework
{
    /// <summary>
    /// Delegate for use in the Scheduler class.
    /// </summary>
    public delegate void ScheduledMethodDelegate(GameTime gameTime);

}
