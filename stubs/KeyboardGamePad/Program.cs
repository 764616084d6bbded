// Device stand-in: a second start of the real game for machines with no game pad. It starts FastBall2
// with an SDL virtual game controller fed from the keyboard each frame: arrows = DPad, W/A/S/D = left
// stick pushed fully, Space = A, Escape = B, X = X, Y = Y, Backspace = Back, Enter = Start.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace FastBall2_XBox360.Stubs
{
    public class KeyboardGamePad : GameComponent
    {
        private VirtualGamePad MyGamePad;

        public KeyboardGamePad(Game game)
            : base(game)
        {
        }

        public override void Update(GameTime gameTime)
        {
            if (MyGamePad == null)
            {
                MyGamePad = new VirtualGamePad();
            }

            KeyboardState keys = Keyboard.GetState();
            Buttons buttons = 0;
            buttons |= keys.IsKeyDown(Keys.Up) ? Buttons.DPadUp : 0;
            buttons |= keys.IsKeyDown(Keys.Down) ? Buttons.DPadDown : 0;
            buttons |= keys.IsKeyDown(Keys.Left) ? Buttons.DPadLeft : 0;
            buttons |= keys.IsKeyDown(Keys.Right) ? Buttons.DPadRight : 0;
            buttons |= keys.IsKeyDown(Keys.Space) ? Buttons.A : 0;
            buttons |= keys.IsKeyDown(Keys.Escape) ? Buttons.B : 0;
            buttons |= keys.IsKeyDown(Keys.X) ? Buttons.X : 0;
            buttons |= keys.IsKeyDown(Keys.Y) ? Buttons.Y : 0;
            buttons |= keys.IsKeyDown(Keys.Back) ? Buttons.Back : 0;
            buttons |= keys.IsKeyDown(Keys.Enter) ? Buttons.Start : 0;

            Vector2 stick = Vector2.Zero;
            stick.X = (keys.IsKeyDown(Keys.D) ? 1 : 0) - (keys.IsKeyDown(Keys.A) ? 1 : 0);
            stick.Y = (keys.IsKeyDown(Keys.W) ? 1 : 0) - (keys.IsKeyDown(Keys.S) ? 1 : 0);

            // Keys feed only ten buttons and the left stick. A real pad's shoulders, triggers and
            // right stick never move here.
            MyGamePad.Set(buttons, stick);
        }

        public static void Main(string[] args)
        {
            using (FastBall2 game = new FastBall2())
            {
                game.Components.Add(new KeyboardGamePad(game));
                game.Run();
            }
        }
    }
}
