namespace Draterio.Xna.Framework.Menu
{
    /// <summary>
    /// This enum dictates whether MenuItemGroups should be laid out vertically or horizontally.
    /// </summary>
    public enum MenuAlignment
    {
        /// <summary>
        /// Vertical is 0, so an unset MenuAlignment field means vertical layout.
        /// </summary>
        Vertical,
        Horizontal
    }
}
