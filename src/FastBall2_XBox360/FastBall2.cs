#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Draterio.Xna.Framework;
using Draterio.Xna.Framework.Scenes;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using EasyStorage;
#endregion

namespace FastBall2_XBox360
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class FastBall2 : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        public SharedSaveDevice sharedSaveDevice;

        public FastBall2()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            // A 1280x720 back buffer is requested. These preferences are set in the constructor so
            // they apply when the graphics device is first created.
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            graphics.IsFullScreen = true;

            Window.Title = "FastBall 2";

        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // Added before base.Initialize so it is initialized along with the other components.
            Components.Add(new GamerServicesComponent(this));

            // Set the default supported languages
            EasyStorageSettings.SetSupportedLanguages(
                Language.English );

            // In XNA, base.Initialize calls LoadContent, so Director setup happens after the
            // components are initialized.
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Set here, after the window exists, alongside the other window settings.
            IsMouseVisible = true;
            Window.AllowUserResizing = false;

            // Director is a singleton that manages Scenes and Transitions.
            // You first need to tell it about some information about your game, so
            // it can create content and stuff.
            Director.Initialize(this, graphics);

            // OK, now we tell it to start running with the splash scene.
            Director.RunScene(typeof(SplashScene));
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // The Director updates scenes before base.Update runs the game components.
            Director.Update(gameTime);
            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // The Director draws first, so anything drawn by components in base.Draw appears on
            // top.
            Director.Draw(gameTime);
            base.Draw(gameTime);
        }
    }
}
