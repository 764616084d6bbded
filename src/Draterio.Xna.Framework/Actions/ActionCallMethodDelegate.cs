namespace Draterio.Xna.Framework.Actions
{
    /// <summary>
    /// A delegate used in ActionCallMethod
    /// </summary>
    public delegate void ActionCallMethodDelegate(object sender);
}
