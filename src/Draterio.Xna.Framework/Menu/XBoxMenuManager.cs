/*
 * Drives gamepad navigation over menu items. Each registered item maps to a record of its left,
 * right, top and bottom neighbours. Update, called each frame, moves the current item on D-pad
 * edges or a full thumbstick push, pulses the current item's scale, and turns A/X or Back/B into
 * selection while held and a click on release. All state is static and shared, so Clear resets the
 * map, current item and back item. Neighbours are resolved through MenuItems, and a neighbour
 * missing from it makes the lookup throw KeyNotFoundException.
 */
namespace Draterio.Xna.Framework.Menu
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;

    /// <summary>
    /// Holds one menu item with its four neighbours; a null neighbour means no move in that
    /// direction.
    /// </summary>
    public class XBoxMenuItem
    {
        public MenuItem MenuItem { get; set; }
        public MenuItem LeftItem { get; set; }
        public MenuItem RightItem { get; set; }
        public MenuItem TopItem { get; set; }
        public MenuItem BottomItem { get; set; }

        public XBoxMenuItem(MenuItem menuItem, MenuItem leftItem, MenuItem rightItem, MenuItem topItem, MenuItem bottomItem)
        {
            this.MenuItem = menuItem;
            this.LeftItem = leftItem;
            this.RightItem = rightItem;
            this.TopItem = topItem;
            this.BottomItem = bottomItem;
        }
    }

    public static class XBoxMenuManager
    {
        /// <summary>
        /// Keyed by the menu item itself, so a neighbour MenuItem is turned into its navigation
        /// record by lookup here.
        /// </summary>
        private static Dictionary<MenuItem, XBoxMenuItem> PMenuItems = new Dictionary<MenuItem, XBoxMenuItem>();

        public static Dictionary<MenuItem, XBoxMenuItem> MenuItems
        {
            get
            {
                return PMenuItems;
            }
        }

        private static XBoxMenuItem PCurrentItem = null;

        public static XBoxMenuItem CurrentItem
        {
            get { return PCurrentItem; }
            set
            {
                // The outgoing item is reset to scale 1 so the pulse does not stay on it. The new
                // item's pulse restarts at 0, and the thumbstick delay restarts at half a second.
                if (PCurrentItem != null)
                {
                    PCurrentItem.MenuItem.Scale = new Vector2(1, 1);
                }
                PCurrentItem = value;
                MyScaleCounter = 0;
                MyThumbStickCounter = 0.5;
            }
        }

        private static XBoxMenuItem PBackItem = null;

        public static XBoxMenuItem BackItem
        {
            get { return PBackItem; }
            set
            {
                PBackItem = value;
            }
        }

        private static GamePadState MyLastGamePadState = new GamePadState();

        /// <summary>
        /// Seconds into the current one-second pulse cycle, kept between 0 and 1.
        /// </summary>
        private static double MyScaleCounter = 0;

        /// <summary>
        /// Seconds the thumbstick must still be held before it can move the selection; 0 allows a
        /// move.
        /// </summary>
        private static double MyThumbStickCounter = 0.5;

        /// <summary>
        /// When set, the next A/X or Back/B release only deselects the item instead of clicking,
        /// then clears itself.
        /// </summary>
        public static bool IgnoreNextButtonUp { get; set; }

        public static void Update(GameTime gameTime)
        {
            if (PCurrentItem != null)
            {
                //Do the upDown thing on the current object.
                MyScaleCounter += gameTime.ElapsedGameTime.TotalSeconds;
                if (MyScaleCounter > 1.0)
                {
                    MyScaleCounter -= 1.0;
                }
                // This is half a sine period, so scale rises from 1 to 1.1 at 0.5 s and falls back
                // to 1 at 1 s; at 0.25 s it is about 1.071.
                float scaleMod = Convert.ToSingle((Math.Sin(Math.PI * MyScaleCounter) * 0.1)) + 1;
                PCurrentItem.MenuItem.Scale = new Vector2(scaleMod, scaleMod);
                GamePadState state = GamePad.GetState(Director.PlayerIndex);
                //Check the thumbstick, rate limited.
                if (MyThumbStickCounter > 0)
                {
                    // While the stick is deflected the delay counts down, clamped at 0, and
                    // releasing it clears the delay at once. A fresh push therefore moves
                    // immediately, and holding repeats about every half second because each move
                    // resets the delay through CurrentItem.
                    if (state.ThumbSticks.Left.X != 0 || state.ThumbSticks.Left.Y != 0)
                    {
                        MyThumbStickCounter -= gameTime.ElapsedGameTime.TotalSeconds;
                        if (MyThumbStickCounter < 0)
                        {
                            MyThumbStickCounter = 0;
                        }
                    }
                    else
                    {
                        MyThumbStickCounter = 0;
                    }
                }

                //Something on the DPad changed?
                if (state.DPad.Left == ButtonState.Pressed && state.DPad.Left != MyLastGamePadState.DPad.Left && PCurrentItem.LeftItem != null)
                {
                    // A D-pad move fires only on the frame a direction becomes pressed compared
                    // with last frame. Only one direction is handled per frame, in the order left,
                    // right, up, down.
                    CurrentItem = MenuItems[PCurrentItem.LeftItem];
                }
                else if (state.DPad.Right == ButtonState.Pressed && state.DPad.Right != MyLastGamePadState.DPad.Right && PCurrentItem.RightItem != null)
                {
                    CurrentItem = MenuItems[PCurrentItem.RightItem];
                }
                else if (state.DPad.Up == ButtonState.Pressed && state.DPad.Up != MyLastGamePadState.DPad.Up && PCurrentItem.TopItem != null)
                {
                    CurrentItem = MenuItems[PCurrentItem.TopItem];
                }
                else if (state.DPad.Down == ButtonState.Pressed && state.DPad.Down != MyLastGamePadState.DPad.Down && PCurrentItem.BottomItem != null)
                {
                    CurrentItem = MenuItems[PCurrentItem.BottomItem];
                }
                else
                {
                    // The thumbstick counts only when no D-pad move happened. It needs an axis at
                    // exactly -1 or 1 and an expired delay.
                    if (state.ThumbSticks.Left.X == -1 && MyThumbStickCounter == 0 && PCurrentItem.LeftItem != null)
                    {
                        CurrentItem = MenuItems[PCurrentItem.LeftItem];
                    }
                    else if (state.ThumbSticks.Left.X == 1 && MyThumbStickCounter == 0 && PCurrentItem.RightItem != null)
                    {
                        CurrentItem = MenuItems[PCurrentItem.RightItem];
                    }
                    else if (state.ThumbSticks.Left.Y == 1 && MyThumbStickCounter == 0 && PCurrentItem.TopItem != null)
                    {
                        CurrentItem = MenuItems[PCurrentItem.TopItem];
                    }
                    else if (state.ThumbSticks.Left.Y == -1 && MyThumbStickCounter == 0 && PCurrentItem.BottomItem != null)
                    {
                        CurrentItem = MenuItems[PCurrentItem.BottomItem];
                    }
                }


                //Also set A or X as selected.
                if (state.IsButtonDown(Buttons.A) || state.IsButtonDown(Buttons.X))
                {
                    // Holding A or X marks the item selected. The click comes on the frame either
                    // one is released, which is why the previous state is kept.
                    PCurrentItem.MenuItem.Selected = true;
                }
                else if ((MyLastGamePadState.IsButtonDown(Buttons.A) && state.IsButtonUp(Buttons.A)) || (MyLastGamePadState.IsButtonDown(Buttons.X) && state.IsButtonUp(Buttons.X)))
                {
                    // With IgnoreNextButtonUp set, this release only clears the selection and the
                    // flag, so one release produces no click.
                    if (!IgnoreNextButtonUp)
                    {
                        PCurrentItem.MenuItem.OnClick();
                    }
                    else
                    {
                        PCurrentItem.MenuItem.Selected = false;
                        IgnoreNextButtonUp = false;
                    }
                }
                else if (PBackItem != null && (state.IsButtonDown(Buttons.Back) || state.IsButtonDown(Buttons.B)))
                {
                    // Back and B are checked only when a back item is registered and no A/X press
                    // or release occurred this frame. They select and click the back item the same
                    // way.
                    PBackItem.MenuItem.Selected = true;
                }
                else if (PBackItem != null && ((MyLastGamePadState.IsButtonDown(Buttons.Back) && state.IsButtonUp(Buttons.Back)) || (MyLastGamePadState.IsButtonDown(Buttons.B) && state.IsButtonUp(Buttons.B))))
                {
                    if (!IgnoreNextButtonUp)
                    {
                        PBackItem.MenuItem.OnClick();
                    }
                    else
                    {
                        PBackItem.MenuItem.Selected = false;
                        IgnoreNextButtonUp = false;
                    }
                }

                // Stored for the next frame's edge checks; it is updated only while a current item
                // exists.
                MyLastGamePadState = state;
            }
        }

        public static void Clear()
        {
            PMenuItems.Clear();
            // Assigning through the setter resets the old item's scale to 1 and restarts both
            // counters.
            CurrentItem = null;
            PBackItem = null;
        }
    }
}
