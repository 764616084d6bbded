/*
 * A menu item that cycles through a fixed set of child items and shows only one at a time. Each
 * click advances the shown index, wrapping to zero past the end, then calls the optional toggle
 * callback with this item before the base click handling. Selected is forwarded to whichever child
 * is currently shown.
 */
namespace Draterio.Xna.Framework.Menu
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    public class MenuItemToggle : MenuItem
    {
        private MenuItem[] MyToggleItems;
        private MenuClickMethodDelegate MyToggleMethod;
        protected int PSelectedIndex;

        public override bool Selected
        {
            get
            {
                return base.Selected;
            }

            set
            {
                base.Selected = value;
                // The lookup is guarded by the child list's count, and the constructor adds every
                // toggle item to that list.
                if (this.PSelectedIndex < this.PChildren.Count)
                {
                    MyToggleItems[PSelectedIndex].Selected = value;
                }
            }
        }

        public int SelectedIndex
        {
            get
            {
                return this.PSelectedIndex;
            }

            set
            {
                // The previously shown item is hidden first. Any out-of-range value, negative or
                // too large, resets to 0, so with three items setting 3 shows item 0.
                MyToggleItems[PSelectedIndex].Visible = false;
                if (value >= this.MyToggleItems.Length || value < 0)
                {
                    this.PSelectedIndex = 0;
                }
                else
                {
                    this.PSelectedIndex = value;
                }
                MyToggleItems[PSelectedIndex].Visible = true;
            }
        }

        public MenuItemToggle(MenuItem[] toggleItems, MenuClickMethodDelegate toggleMethod)
        {
            this.MyToggleItems = toggleItems;
            for (int i = 0; i < this.MyToggleItems.Length; i++)
            {
                if (i == 0)
                {
                    this.MyToggleItems[i].Visible = true;
                }
                else
                {
                    this.MyToggleItems[i].Visible = false;
                }
                // Each item is shifted by its size times its origin, so a 100x40 item at (10,10)
                // with origin (0.5,0.5) moves to (60,30).
                this.MyToggleItems[i].Position = new Vector2(this.MyToggleItems[i].Position.X + this.MyToggleItems[i].Size.X * this.MyToggleItems[i].Origin.X, this.MyToggleItems[i].Position.Y + this.MyToggleItems[i].Size.Y * this.MyToggleItems[i].Origin.Y);
                this.PChildren.Add(this.MyToggleItems[i]);
            }
            this.MyToggleMethod = toggleMethod;
            // The toggle takes the first item's size; with an empty array this index throws
            // IndexOutOfRangeException.
            this.Size = toggleItems[0].Size;
        }

        public override void OnClick()
        {
            // Advancing by one relies on the setter's wrap, so from the last index the toggle
            // returns to 0.
            this.SelectedIndex += 1;
            if (MyToggleMethod != null)
            {
                // The callback receives this toggle as its single argument, after the index has
                // already changed.
                MyToggleMethod.DynamicInvoke(this);
            }
            base.OnClick();
        }
    }
}
