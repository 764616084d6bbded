/*
 * Lays its items out in the constructor. A first pass measures the total length along the
 * direction and the widest breadth across it, and a second places each item's centre and adds it
 * as a child. Size is then set from those totals.
 */
using Microsoft.Xna.Framework;

namespace Draterio.Xna.Framework.Menu
{
    /// <summary>
    /// Holds menu items and lays them out one under another or side by side,
    /// with the padding between them, centred on the menu's position.
    /// </summary>
    public class Menu : Node
    {
        public Menu(MenuItem[] items, MenuAlignment alignment)
            : this(items, alignment, 0)
        {
        }

        public Menu(MenuItem[] items, MenuAlignment alignment, int padding)
        {
            // Starting at minus one padding means n items add only n-1 gaps. For vertical heights
            // 20 and 30 with padding 10, length is -10 + 30 + 40 = 60. With no items, length stays
            // -padding.
            float length = -padding;
            float breadth = 0;
            foreach (MenuItem item in items)
            {
                Vector2 itemSize = alignment == MenuAlignment.Vertical ? item.Size : new Vector2(item.Size.Y, item.Size.X);
                length += itemSize.Y + padding;
                breadth = MathHelper.Max(breadth, itemSize.X);
            }

            float offset = 0;
            foreach (MenuItem item in items)
            {
                if (alignment == MenuAlignment.Vertical)
                {
                    // Each centre sits at offset plus half the height, so the example above puts
                    // its items at y 10 and 45.
                    item.Position = new Vector2(breadth / 2, offset + item.Size.Y / 2);
                    offset += item.Size.Y + padding;
                }
                else
                {
                    item.Position = new Vector2(offset + item.Size.X / 2, breadth / 2);
                    offset += item.Size.X + padding;
                }
                Children.Add(item);
            }

            Size = alignment == MenuAlignment.Vertical ? new Vector2(breadth, length) : new Vector2(length, breadth);
        }
    }
}
