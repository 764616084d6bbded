/*
 * Shows a "Splash" sprite centred on the viewport. The sprite's own action list holds a two-second
 * wait followed by a call that replaces the scene with MenuScene.
 */
using System;
using Microsoft.Xna.Framework;
using Draterio.Xna.Framework.Actions;
using FastBall2_XBox360;

namespace Draterio.Xna.Framework.Scenes
{
    /// <summary>
    /// The first scene: shows the splash image for a moment, then the menu.
    /// </summary>
    public class SplashScene : Layer
    {
        public SplashScene()
        {
            Sprite splash = new Sprite("Splash");
            splash.Position = new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height / 2);
            Children.Add(splash);

            ActionInterval delay = new ActionInterval(TimeSpan.FromSeconds(2));
            ActionCallMethod showMenu = new ActionCallMethod(delegate(object sender)
            {
                Director.ReplaceScene(typeof(MenuScene));
            });
            // ActionSequence runs showMenu only after the two-second interval has ended.
            splash.Actions.Add(new ActionSequence(delay, showMenu));
        }
    }
}
