/*
 * Menu item that draws one of three textures according to its enabled and selected state. Its
 * textures load through Director.Content, so the Director must be initialized first. Clicks go to
 * an optional delegate before the base handling.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Draterio.Xna.Framework.Menu
{
	public class MenuItemImage : MenuItem
	{
		private Texture2D MyNormalImage;
		private Texture2D MySelectedImage;
		private Texture2D MyDisabledImage;
		private MenuClickMethodDelegate MyClickMethod;

		public MenuItemImage(string normalImage, string selectedImage, string disabledImage, MenuClickMethodDelegate clickMethod)
		{
			// An empty name skips that image. Each loaded image overwrites Size, so the last
			// non-empty one (disabled, then selected, then normal) decides it.
			if (normalImage != String.Empty) 
			{
				MyNormalImage = Director.Content.Load<Texture2D>(normalImage);
				Size = new Vector2(MyNormalImage.Width, MyNormalImage.Height);
			}

			if (selectedImage != String.Empty) 
			{
				MySelectedImage = Director.Content.Load<Texture2D>(selectedImage);
				Size = new Vector2(MySelectedImage.Width, MySelectedImage.Height);
			}

			if (disabledImage != String.Empty) 
			{
				MyDisabledImage = Director.Content.Load<Texture2D>(disabledImage);
				Size = new Vector2(MyDisabledImage.Width, MyDisabledImage.Height);
			}

			MyClickMethod = clickMethod;
		}

		/// <summary>
		///   Draw this <see cref="Draterio.Xna.Framework.Menu.MenuItemImage" />
		///   on the display.
		/// </summary>
		/// <param name="gameTime">A snapshot of the Game timing state.</param>
		public override void Draw(GameTime gameTime, Transformation transform) 
		{
			if (Visible) 
			{
				Texture2D image = null;
				// Disabled takes precedence over selected. If the chosen texture was never loaded,
				// nothing is drawn.
				if (!Enabled) 
				{
					image = MyDisabledImage;
				}
				else if (Selected) 
				{
					image = MySelectedImage;
				} 
				else 
				{
					image = MyNormalImage;
				}

				if (image != null) 
				{
					Vector2 origin = Vector2.Zero;
                    if (Origin.X > 0f)
                    {
                        // Origin is a fraction of the image: Width / (1 / Origin.X) equals Width ×
                        // Origin.X, for example 200 / (1 / 0.5) = 100 pixels.
                        origin.X = image.Width / (1 / Origin.X);
                    }
                    if (Origin.Y > 0f)
                    {
                        origin.Y = image.Height / (1 / Origin.Y);
                    }

                    Director.SpriteBatch.Draw(
						image,
						Vector2.Add(Position, transform.Position),
						null,
						new Color(255, 255, 255, Opacity),
                        Convert.ToSingle(Rotation * Math.PI/180.0),
                        origin,
						this.Parent is MenuItemToggle ? this.Parent.Scale : Scale,
						SpriteEffects.None,
						0
					);
				}
			}
		}

		public override void OnClick() 
		{
			if (MyClickMethod != null) 
			{
				// The item itself is passed as the delegate's only argument.
				MyClickMethod.DynamicInvoke(this);
			}
			base.OnClick();
		}

		public override void Dispose() 
		{
			if (MyNormalImage != null) 
			{
				MyNormalImage.Dispose();
			}

			if (MySelectedImage != null) 
			{
				MySelectedImage.Dispose();
			}

			if (MyDisabledImage != null) 
			{
				MyDisabledImage.Dispose();
			}

			base.Dispose();
		}
	}
}
