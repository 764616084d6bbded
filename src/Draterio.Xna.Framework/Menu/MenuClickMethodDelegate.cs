using System;

namespace Draterio.Xna.Framework.Menu
{
    /// <summary>
    /// Delegate used as call back methods in menus.
    /// We use this to pass in our specifically used methods.
    /// </summary>
    /// <remarks>
    /// Note, we bring this out to a delegate rather than put it in the class because 
    /// it's so fundamental it just makes due more sense.
    /// </remarks>
    public delegate void MenuClickMethodDelegate(object sender);
}
