/*
 * Static hub that holds the game, sprite batch, graphics device manager and active scene node
 * tree. Initialize must run first, since Draw and Content rely on what it stores. Each Update
 * steps queued actions and menus, then updates the scene and its descendants. Scene replacement is
 * deferred to the end of Update. Draw clears to black and renders the visible tree in a single
 * sprite batch.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Draterio.Xna.Framework.Actions;
using Draterio.Xna.Framework.Menu;

namespace Draterio.Xna.Framework
{
	public static class Director 
	{
		private static Microsoft.Xna.Framework.Game PGame;
		private static SpriteBatch PSpriteBatch;
		private static GraphicsDeviceManager PGraphicsDeviceManager;
		private static Type MyNewSceneType;
		private static Node MyCurrentScene;
		/// <summary>
		/// Shared scratch array that every recursion level overwrites; foreach captures the array
		/// reference, so a nested reassignment does not disturb a loop already running.
		/// </summary>
		private static Node[] MyChildNodes;

		public static Microsoft.Xna.Framework.Game Game 
		{
			get { return PGame; }
		}

		public static SpriteBatch SpriteBatch
		{
			get { return PSpriteBatch; }
		}

		public static GraphicsDeviceManager GraphicsDeviceManager 
		{
			get { return PGraphicsDeviceManager; }
		}

		public static Microsoft.Xna.Framework.Content.ContentManager Content
		{
			get 
			{
				if (PGame != null) 
				{
					return PGame.Content;
				}
				return null;
			}
		}

		/// <summary>
		///   The current <see cref="Draterio.Xna.Framework.Node" /> being displayed on the screen.
		/// </summary>
		public static Node CurrentScene 
		{
			get { return MyCurrentScene; }
		}

		public static PlayerIndex PlayerIndex { get; set; }

		/// <summary>
		///   Initialize the game environment.
		/// </summary>
		public static void Initialize(Microsoft.Xna.Framework.Game game, GraphicsDeviceManager graphicsDeviceManager) 
		{
			PGame = game;
			PGraphicsDeviceManager = graphicsDeviceManager;
			// The batch is built from the game's GraphicsDevice, so the device must already exist
			// when Initialize is called.
			PSpriteBatch = new SpriteBatch(PGame.GraphicsDevice);
			PlayerIndex = PlayerIndex.One;
		}

		/// <summary>
		///   Run the current loop.
		/// </summary>
		/// <param name="gameTime">A snapshot of the Game timing state.</param>
		public static void Update(GameTime gameTime) 
		{			
			// Update the active scene.
			if (MyCurrentScene != null) 
			{
				ActionManager.StepActions(gameTime);

				XBoxMenuManager.Update(gameTime);
				MyCurrentScene.Update(gameTime, new Transformation());
				RecursiveUpdate(gameTime, MyCurrentScene, new Transformation());
			}

			// The swap happens after the update pass, so the old scene is never replaced during
			// its own traversal.
			if (MyNewSceneType != null) 
			{
				MyCurrentScene.Dispose();
				MyCurrentScene = null;

				// Queued actions and all content loaded through the game's ContentManager are
				// dropped before the new scene's constructor runs, so that constructor must reload
				// whatever it needs.
				ActionManager.Actions.Clear();
				Director.Game.Content.Unload();
				GC.Collect();

				MyCurrentScene = (Node)Activator.CreateInstance(MyNewSceneType);
				MyNewSceneType = null;
				// Resets the clock so the time spent loading is not reported as one long frame on
				// the next Update.
				Director.Game.ResetElapsedTime();
			}
		}

		/// <summary>
		///   Draw the current display.
		/// </summary>
		/// <param name="gameTime">A snapshot of the Game timing state.</param>
		public static void Draw(GameTime gameTime) 
		{
			PGame.GraphicsDevice.Clear(Color.Black);

			// Draw the active scene.
			if (MyCurrentScene != null) 
			{
				PSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
				MyCurrentScene.Draw(gameTime, new Transformation());
				RecursiveDraw(gameTime, MyCurrentScene, new Transformation());
				SpriteBatch.End();
			}
		}

		private static void RecursiveUpdate(GameTime gameTime, Node parent, Transformation transform) 
		{
			// Iterating a snapshot lets children be added or removed during Update without
			// breaking enumeration.
			MyChildNodes = parent.Children.ToArray();
			foreach (Node node in MyChildNodes) 
			{
				node.Update(gameTime, transform);
			}

			// Every sibling is updated before any of their descendants.
			foreach (Node node in MyChildNodes) 
			{ 
				if (node.Children.Count > 0) 
				{
					RecursiveUpdate(gameTime, node, TransformationForNode(node, transform));
				}
			}
		}

		private static void RecursiveDraw(GameTime gameTime, Node parent, Transformation transform) 
		{
			MyChildNodes = parent.Children.ToArray();
			foreach (Node node in MyChildNodes) 
			{ 
				if (node.Visible)
				{
					node.Draw(gameTime, transform);
				}
				// An invisible node hides its whole subtree. Children draw right after their
				// parent, so they appear over it in deferred mode.
				if (node.Visible && node.Children.Count > 0) 
				{
					RecursiveDraw(gameTime, node, TransformationForNode(node, transform));
				}
			}
		}

		/// <summary>
		/// Only position accumulates, not scale or rotation. Example: parent offset (10,10), node
		/// position (100,50), size (40,20), origin (0.5,0.5) gives 10+100−20 = 90 and 10+50−10 =
		/// 50, so (90,50).
		/// </summary>
		private static Transformation TransformationForNode(Node node, Transformation transform) 
		{
			return new Transformation(Vector2.Add(transform.Position, node.Position - node.Size * node.Origin));
		}

		/// <summary>
		/// Sets the scene at once, without disposing or unloading any previous one.
		/// </summary>
		public static void RunScene(Type nodeType) 
		{
			MyCurrentScene = (Node)Activator.CreateInstance(nodeType);
		}

		public static void ReplaceScene(Type nodeType) 
		{
			MyNewSceneType = nodeType;
		}
	}
}
