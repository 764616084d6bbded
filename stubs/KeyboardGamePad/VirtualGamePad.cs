// Device stand-in: no game pad exists on these machines, so this attaches an SDL virtual game controller,
// which MonoGame sees as the game pad of PlayerIndex.One once its run loop has polled SDL's events.
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace FastBall2_XBox360.Stubs
{
    public class VirtualGamePad
    {
        private const string SdlLibrary = "libSDL2-2.0.so.0";

        [DllImport(SdlLibrary)]
        private static extern int SDL_JoystickAttachVirtual(int type, int axisCount, int buttonCount, int hatCount);

        [DllImport(SdlLibrary)]
        private static extern IntPtr SDL_JoystickOpen(int deviceIndex);

        [DllImport(SdlLibrary)]
        private static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

        [DllImport(SdlLibrary)]
        private static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);

        // SDL's game controller button numbers, in its order
        private static readonly Buttons[] MyButtons =
        {
            Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton, Buttons.Start,
            Buttons.LeftStick, Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder,
            Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight
        };

        private IntPtr MyJoystick;

        /// <summary>
        /// Attaches the controller; call it once SDL runs (after the Game is created).
        /// </summary>
        public VirtualGamePad()
        {
            int deviceIndex = SDL_JoystickAttachVirtual(1 /* game controller */, 6, MyButtons.Length, 0);
            MyJoystick = SDL_JoystickOpen(deviceIndex);
            if (deviceIndex < 0 || MyJoystick == IntPtr.Zero)
            {
                throw new InvalidOperationException("SDL could not attach a virtual game controller.");
            }
        }

        /// <summary>
        /// Holds these buttons down (the others up) and pushes the left stick, Y up.
        /// </summary>
        public void Set(Buttons buttons, Vector2 leftStick)
        {
            for (int i = 0; i < MyButtons.Length; i++)
            {
                SDL_JoystickSetVirtualButton(MyJoystick, i, (byte)((buttons & MyButtons[i]) != 0 ? 1 : 0));
            }
            // Only axes 0 and 1 are ever set. The other four attached axes never move, unlike a
            // real pad's right stick and triggers.
            SDL_JoystickSetVirtualAxis(MyJoystick, 0, ToAxis(leftStick.X));
            SDL_JoystickSetVirtualAxis(MyJoystick, 1, ToAxis(-leftStick.Y));
        }

        private static short ToAxis(float value)
        {
            return (short)(value < 0 ? Math.Max(value * 32768, short.MinValue) : Math.Min(value * 32767, short.MaxValue));
        }
    }
}
