namespace Draterio.Xna.Framework.Actions
{
    /// <summary>
    /// A delegate used in ActionCallMethodWithData to call into a method
    /// with two objects, one for the sender (optional) and the other for
    /// the data parameter.
    /// </summary>
    public delegate void ActionCallMethodWithDataDelegate(object sender, object data);
}
