/*
 * Draws a whole texture, or one rectangle of it, as a node whose size is that rectangle's size.
 * When drawing, it turns the node's origin into a pixel pivot, its degrees into radians and its
 * opacity into the alpha of a white tint.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Draterio.Xna.Framework
{
    public class Sprite : Node
    {
        private Texture2D MyTexture2D;

        /// <summary>
        /// The part of the texture that is drawn, null for the whole texture.
        /// </summary>
        public Rectangle? TextureRectangle { get; set; }

        /// <summary>
        /// Loads the texture by asset name through Director.Content and shows all of it.
        /// </summary>
        public Sprite(string asset)
            : this(Director.Content.Load<Texture2D>(asset), null)
        {
        }

        public Sprite(Texture2D texture, Rectangle? textureRectangle)
        {
            MyTexture2D = texture;
            TextureRectangle = textureRectangle;
            Rectangle source = textureRectangle ?? texture.Bounds;
            Size = new Vector2(source.Width, source.Height);
        }

        public override void Draw(GameTime gameTime, Transformation transform)
        {
            if (Visible)
            {
                Rectangle source = TextureRectangle ?? MyTexture2D.Bounds;
                // Origin is a fraction of the source size: (0.5, 0.5) on a 32×32 tile pivots on
                // (16, 16), so position and rotation refer to the tile's centre.
                Vector2 offset = new Vector2(source.Width * Origin.X, source.Height * Origin.Y);
                // The drawn position is the node's own plus the parent transformation's.
                Director.SpriteBatch.Draw(MyTexture2D, Vector2.Add(Position, transform.Position), TextureRectangle, new Color(255, 255, 255, Opacity), Convert.ToSingle((Rotation * Math.PI) / 180), offset, Scale, SpriteEffects.None, 0);
            }
        }
    }
}
