/*
 * Draws a text string with a sprite font loaded through the director's content manager. Size is
 * kept equal to the measured text so layout code sees the text's extent.
 */
namespace Draterio.Xna.Framework
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    public class Label : Node
    {
        private SpriteFont MySpriteFont;

        public string Text
        {
            get { return this.PText; }
            set
            {
                this.PText = value;
                // During the constructor's first assignment no font is loaded yet, so Size stays
                // unchanged until the constructor measures it after loading.
                if (this.MySpriteFont != null)
                {
                    this.Size = this.MySpriteFont.MeasureString(this.Text);
                }
            }
        }

        protected string PText = string.Empty;

        public Label(string text, string file)
        {
            this.Text = text;

            //Load our font texture.
            MySpriteFont = Director.Content.Load<SpriteFont>(file);
            Size = MySpriteFont.MeasureString(Text);
        }

        public override void Draw(GameTime gameTime, Transformation transform)
        {
            if (Visible)
            {
                Vector2 wantedOrigin = Vector2.Zero;
                Vector2 originalSize = Vector2.Zero;

                if (Origin != Vector2.Zero)
                {
                    originalSize = MySpriteFont.MeasureString(Text);
                }

                if (Origin.X > 0)
                {
                    // Origin is a fraction of the measured size, since dividing by 1/Origin.X is
                    // multiplying. For example, 0.5 on a 100-pixel string gives 50; zero or
                    // negative components leave that axis at 0.
                    wantedOrigin.X = originalSize.X / (1.0f / Origin.X);
                }

                if (Origin.Y > 0)
                {
                    wantedOrigin.Y = originalSize.Y / (1.0f / Origin.Y);
                }

                // Rotation is stored in degrees and converted to radians, opacity becomes the
                // alpha of a white tint, and the parent transform's position offsets the label's
                // own.
                Director.SpriteBatch.DrawString(MySpriteFont, Text, Position + transform.Position, new Color(255, 255, 255, Opacity), Convert.ToSingle(Rotation * Math.PI / 180), wantedOrigin, Scale, SpriteEffects.None, 0);
            }
        }
    }
}
