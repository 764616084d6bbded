/*
 * Draws a solid rectangle of one colour. The constructor fills a texture of the given size, and
 * Draw places it at the layer's position plus the passed transform's position, applying origin,
 * rotation, scale and opacity.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Draterio.Xna.Framework
{
    public class LayerColor : Layer
    {
        private Texture2D MyTexture2D;

        public LayerColor(Color layerColor, int width, int height)
        {
            MyTexture2D = new Texture2D(Director.Game.GraphicsDevice , width, height, false, SurfaceFormat.Color);
            Color[] textureData = new Color[width * height];
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    // Pixel data is row-major, so pixel (x, y) is stored at x + y * width.
                    textureData[x + y * width] = layerColor;
                }
            }
            MyTexture2D.SetData(textureData);
            Size = new Vector2(width, height);
        }

        public override void Draw(GameTime gameTime, Transformation transform)
        {
            if (Visible)
            {
                Vector2 offset = Vector2.Zero;
                if (Origin.X > 0)
                    offset.X = (MyTexture2D.Width / (1 / Origin.X));
                if (Origin.Y > 0)
                    offset.Y = (MyTexture2D.Height / (1 / Origin.Y));
                // Rotation is kept in degrees and converted to radians here; Opacity becomes the
                // alpha of the tint.
                Director.SpriteBatch.Draw(MyTexture2D, Vector2.Add(Position, transform.Position), null, new Color(255, 255, 255, Opacity), Convert.ToSingle((Rotation * Math.PI) / 180), offset, Scale, SpriteEffects.None, 0);
            }
        }

        public override void Dispose()
        {
            MyTexture2D.Dispose();
            base.Dispose();
        }
    }
}
