namespace Draterio.Xna.Framework.Menu
{
    /// <summary>
    /// Base class of the items a Menu holds.
    /// </summary>
    public class MenuItem : Node
    {
        /// <summary>
        /// Whether the item is being pressed (its pressed image shows).
        /// </summary>
        public virtual bool Selected { get; set; }

        /// <summary>
        /// A disabled item shows its disabled image.
        /// </summary>
        public bool Enabled { get; set; }

        public MenuItem()
        {
            Enabled = true;
        }

        /// <summary>
        /// Called when the item is released; it is no longer pressed, nor are the items it holds.
        /// </summary>
        public virtual void OnClick()
        {
            Selected = false;
            foreach (Node child in Children)
            {
                if (child is MenuItem)
                {
                    ((MenuItem)child).Selected = false;
                }
            }
        }
    }
}
