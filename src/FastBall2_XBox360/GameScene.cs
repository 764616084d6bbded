/*
 * Runs one level of a side-scrolling ball game as a scene layer. The constructor builds the HUD,
 * logos, pause box and sounds, then either loads the current level or shows the trial-end screen.
 * Each frame, Update reads the gamepad, moves the ball (rolling, jump arc, falling), tests the
 * tiles around it against a per-pixel collision mask, and scrolls the map to follow it. One
 * integer play state drives the flow: Get Ready slides in, waits for a press, play runs, then a
 * crash or completion follows. Each of these steps ends through chained actions whose callbacks
 * set the next state or reload the level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Draterio.Xna.Framework;
using Draterio.Xna.Framework.Menu;
using Draterio.Xna.Framework.Tmx;
using Draterio.Xna.Framework.Actions;
using Action = Draterio.Xna.Framework.Actions.Action;

namespace FastBall2_XBox360
{
	public class GameScene : Layer
	{
		private Sprite MyBallSprite;

		private Sprite MyGetReadyLogo;
		private Sprite MyFailedLogo;
		private Sprite MyLevelCompletedLogo;
		private LayerColor MyFadeLayer;
		private Sprite MyGameCompletedImage;

		private Sprite MyGameBackground1;
		private Sprite MyGameBackground2;

		private TmxMap MyLevelMap;
		private TmxLayer MyLevelLayer;

		private Sprite MyMessageBoxLayer;

		private Menu MyPauseMenu;
		private MenuItemImage MyExitGameButton;
		private MenuItemImage MyUseTokenButton;
		private MenuItemImage MyBackButton;

		private Menu MyYesNoMenu;
		private MenuItemImage MyYesButton;
		private MenuItemImage MyNoButton;

		private Label MyPauseHeaderLabel;
		private Label MyPauseMessageLabel;

		/// <summary>
		/// Update moves the ball only in state 1 and returns early in state 7. UpdateTapState
		/// decides per state what a button press does. State 0 is set by PrepareAndStartLevel,
		/// which replaces it with 6 in the same call through MoveGetReadyIn.
		/// </summary>
		private int MyPlayState; // 0 : Animate In / 1 : Move / 2 : Animate Out / 3 : Level Completed / 4 : Collision-Animation / 5 : Game Completed / 6 : Not-Move / 7 : Free Version Completed
		private int MyBallMoveDirection; // 0 : Right / 1 : Left
		private int MyBallState; // 0 : Normal / 1 : Jumping / 2 : Long-Jumping / 3 : Falling
		/// <summary>
		/// Pixels still to drop before a fall ends. A fall sets it to one tile height (less any
		/// carried overshoot), and each frame lowers it by the same amount the ball's Y grows.
		/// </summary>
		private float MyBallFallCounter;
		/// <summary>
		/// Jump phase in degrees, from 0 to 180. The lift is the sine of this phase, so it peaks at
		/// 90 and the jump ends once the phase passes 180.
		/// </summary>
		private float MyBallJumpSinus;
		/// <summary>
		/// Height of the ball above its resting row, in pixels. It is subtracted from Y for the
		/// tile tests and added to the map position so the map moves down while the ball rises.
		/// </summary>
		private float MyBallJumpOffset;
		/// <summary>
		/// Holds 1 or 2 and picks which of the two background sprites is shown. It is rolled again
		/// after each completed level.
		/// </summary>
		private int MyRandomBackground;

		/// <summary>
		/// Scales the horizontal and spin speed. Speed tiles ramp it between 1 and 2 through
		/// MyBallSpeedRampState.
		/// </summary>
		private float MyBallSpeedMultiplier;
		private int MyBallSpeedRampState; // 0 : Normal / 1 : Speed-Up / 2 : Speed-Down

		/// <summary>
		/// Seconds since the level started. It drives the star spin and the frame cycling of the
		/// animated tiles.
		/// </summary>
		private float MyBlockAnimationCounter;
		/// <summary>
		/// True while X or A is held during play. Because it stays true while held, the ball jumps
		/// again each time it lands.
		/// </summary>
		private bool MyTouchStatus;

		private Label MyScoreLabel;
		private Label MyLevelLabel;
		private Label MyTokenLabel;

		private Sprite MyPurchaseText;

		private Sprite MyFreeCompletedImage;

		/// <summary>
		/// Set to 2.5 in the constructor. It scales rolling speed, jump height and fall speed
		/// alike.
		/// </summary>
		private float MyResolutionMultiplier;
		/// <summary>
		/// Score earned before the current level. The shown score is this plus the rounded
		/// GameState.GameData.CurrentScore.
		/// </summary>
		private float MyLevelStartScore;
		private Vector2 MyLevelPosition;
		/// <summary>
		/// Centre of the ball in map pixel coordinates, independent of scrolling. The sprite's
		/// screen X is derived from it plus the map offset.
		/// </summary>
		private Vector2 MyBallPosition;
		private Vector2 MyTouchLocation;
		/// <summary>
		/// Collision mask text: one character per 4x4-pixel cell of the tile sheet, and '1' marks a
		/// solid cell.
		/// </summary>
		private string MyCollisionData;
		private Vector2 MyCollisionSize;
		private Vector2 MySheetSize;
		/// <summary>
		/// Row stride of the mask: 160 cells, which is the 640-pixel sheet width divided by the
		/// 4-pixel cell.
		/// </summary>
		private int MyCollisionColumnCount;

		/// <summary>
		/// Previous frame's pad state, compared with the current one so Start and Y act on a change
		/// rather than on every frame held.
		/// </summary>
		private GamePadState MyLastGamePadState;
		private bool IsPaused;
		/// <summary>
		/// 0 is the main pause menu, 1 the use-token confirmation and 2 the exit confirmation. It
		/// decides what Yes and the Start button do.
		/// </summary>
		private int MyCurrentPauseItem;

		private SoundEffect MyBallJumpEffect;
		private SoundEffect MyStarCollectEffect;
		private SoundEffect MyBallSpeedUpEffect;
		private SoundEffect MyBallSpeedDownEffect;
		private SoundEffect MyDirectionSignEffect;
		private SoundEffect MyBallCollideEffect;
		private SoundEffect MyBallLongJumpEffect;

		/// <summary>
		/// Kept so FadeInMusic can remove itself from ScheduledMethods once the volume has dropped.
		/// </summary>
		private ScheduledMethodDelegate MyFadeInMusicMethod;

		/// <summary>
		/// Builds every sprite, label and menu once and nests the pause widgets inside the
		/// message-box sprite. It loads the collision mask, music and sounds, then either starts
		/// the current level or shows the trial-end screen.
		/// </summary>
		public GameScene()
		{
			MyResolutionMultiplier = 2.5f;
			MyLevelPosition = Vector2.Zero;
			MyBallPosition = Vector2.Zero;
			MyTouchLocation = Vector2.Zero;
			MyCollisionData = String.Empty;
			MyCollisionSize = Vector2.Zero;
			MySheetSize = Vector2.Zero;
			MyLastGamePadState = new GamePadState();

			// Theme-dependent art is loaded by prefixing asset names with
			// GameState.GameData.CurrentTheme.
			MyGameBackground1 = new Sprite(GameState.GameData.CurrentTheme + "LevelBackground1");
			MyGameBackground2 = new Sprite(GameState.GameData.CurrentTheme + "LevelBackground2");

			MyGetReadyLogo = new Sprite(GameState.GameData.CurrentTheme + "GetReadyLogo");
			MyFailedLogo = new Sprite(GameState.GameData.CurrentTheme + "FailedLogo");
			MyLevelCompletedLogo = new Sprite(GameState.GameData.CurrentTheme + "LevelCompletedLogo");
			// A full-screen black layer. It is faded in and out to hide level loads and scene
			// exits.
			MyFadeLayer = new LayerColor(new Color(0, 0, 0), Director.Game.GraphicsDevice.Viewport.Width, Director.Game.GraphicsDevice.Viewport.Height);

			MyGameBackground1.Position = new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height / 2);
			MyGameBackground2.Position = new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height / 2);
			MyGetReadyLogo.Visible = false;
			MyFailedLogo.Visible = false;
			MyLevelCompletedLogo.Visible = false;

			MyScoreLabel = new Label("Score : 0", "GameFont");
			MyScoreLabel.Origin = new Vector2(0f, 0.5f);
			MyScoreLabel.Position = new Vector2(50f, 50f);

			MyLevelLabel = new Label("Level : 1", "GameFont");
			MyLevelLabel.Origin = new Vector2(0f, 0.5f);
			// The three HUD labels stack downward, each placed below the previous one by that
			// label's height.
			MyLevelLabel.Position = new Vector2(50f, 50 + MyScoreLabel.Size.Y);

			MyTokenLabel = new Label("Tokens : 1", "GameFont");
			MyTokenLabel.Origin = new Vector2(0f, 0.5f);
			MyTokenLabel.Position = new Vector2(50f, 50 + MyScoreLabel.Size.Y + MyLevelLabel.Size.Y);

			MyGameCompletedImage = new Sprite(GameState.GameData.CurrentTheme + "Congratulations");
			MyGameCompletedImage.Position = new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height / 2);
			MyGameCompletedImage.Visible = false;

			MyMessageBoxLayer = new Sprite("MessageBoxLayer");
			MyMessageBoxLayer.Position = new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height / 2);
			MyMessageBoxLayer.Visible = false;
			// Starts hidden at zero scale. ShowPauseMenu pops it to full size, and BackTapped
			// shrinks it back.
			MyMessageBoxLayer.Scale = Vector2.Zero;

			// Each button's delegate only forwards the click to its handler, so the handlers below
			// hold all the behaviour.
			MyUseTokenButton = new MenuItemImage(GameState.GameData.CurrentTheme + "UseTokenDefault", GameState.GameData.CurrentTheme + "UseTokenPressed", string.Empty,
				delegate(object sender)
				{
					UseTokenTapped(sender);
				});

			MyExitGameButton = new MenuItemImage(GameState.GameData.CurrentTheme + "ExitGameDefault", GameState.GameData.CurrentTheme + "ExitGamePressed", string.Empty,
				delegate(object sender)
				{
					ExitGameTapped(sender);
				});

			MyBackButton = new MenuItemImage(GameState.GameData.CurrentTheme + "BackDefault", GameState.GameData.CurrentTheme + "BackPressed", string.Empty,
				delegate(object sender)
				{
					BackTapped(sender);
				});

			MyPauseMenu = new Menu(new MenuItem[]{MyUseTokenButton, MyExitGameButton, MyBackButton }, Draterio.Xna.Framework.Menu.MenuAlignment.Vertical);
			// The pause widgets are positioned from the message box's own size because they are
			// added as its children further down.
			MyPauseMenu.Position = new Vector2(MyMessageBoxLayer.Size.X / 2f, MyMessageBoxLayer.Size.Y / 2f + 35f);

			MyPauseHeaderLabel = new Label("Paused!", "GameFont");
			MyPauseHeaderLabel.Position = new Vector2(MyMessageBoxLayer.Size.X / 2f, MyPauseHeaderLabel.Size.Y * 2f);

			MyYesButton = new MenuItemImage(GameState.GameData.CurrentTheme + "YesDefault", GameState.GameData.CurrentTheme + "YesPressed", string.Empty,
				delegate(object sender)
				{
					YesTapped(sender);
				});

			MyNoButton = new MenuItemImage(GameState.GameData.CurrentTheme + "NoDefault", GameState.GameData.CurrentTheme + "NoPressed", string.Empty,
				delegate(object sender)
				{
					NoTapped(sender);
				});

			MyYesNoMenu = new Menu(new MenuItem[]{MyYesButton, MyNoButton }, Draterio.Xna.Framework.Menu.MenuAlignment.Horizontal);
			MyYesNoMenu.Position = new Vector2(MyMessageBoxLayer.Size.X / 2f, MyMessageBoxLayer.Size.Y - 100f);

			MyPauseMessageLabel = new Label("", "GameFont");
			MyPauseMessageLabel.Position = new Vector2(MyMessageBoxLayer.Size.X / 2f, MyMessageBoxLayer.Size.Y / 2f - 20f);

			// Only the three-button pause menu is visible at first. The confirmation handlers swap
			// it for the yes/no menu and message.
			MyYesNoMenu.Visible = false;
			MyPauseMessageLabel.Visible = false;

			MyPurchaseText = new Sprite("PurchaseText");
			MyPurchaseText.Position = new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, (30 + MyPurchaseText.Size.Y / 2));
			MyPurchaseText.Visible = false;

			MyFreeCompletedImage = new Sprite(GameState.GameData.CurrentTheme + "FreeCompleted");
			MyFreeCompletedImage.Position = new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height / 2);
			MyFreeCompletedImage.Visible = false;

			MyMessageBoxLayer.Children.Add(MyPauseHeaderLabel);
			MyMessageBoxLayer.Children.Add(MyPauseMenu);
			MyMessageBoxLayer.Children.Add(MyYesNoMenu);
			MyMessageBoxLayer.Children.Add(MyPauseMessageLabel);

			// The order matters: PrepareAndStartLevel inserts the map at index 2, after the two
			// backgrounds, and the ball just ahead of the message box. The fade layer and logos
			// come after the HUD.
			Children.Add(MyGameBackground1);
			Children.Add(MyGameBackground2);
			Children.Add(MyPurchaseText);
			Children.Add(MyScoreLabel);
			Children.Add(MyLevelLabel);
			Children.Add(MyTokenLabel);
			Children.Add(MyGameCompletedImage);
			Children.Add(MyFreeCompletedImage);
			Children.Add(MyFadeLayer);
			Children.Add(MyGetReadyLogo);
			Children.Add(MyFailedLogo);
			Children.Add(MyLevelCompletedLogo);
			Children.Add(MyMessageBoxLayer);

			// The mask's 4x4 cell size, 160-column stride and 640x640 sheet size must agree with
			// each other. CheckCollision and the tile-sheet lookup in Update index the mask with
			// them.
			MyCollisionData = Director.Content.Load<string>("Collision");
			MyCollisionSize = new Vector2(4f, 4f);
			MyCollisionColumnCount = 160;
			MySheetSize = new Vector2(640f, 640f);

			// Music is restarted only when it is enabled and the game controls the media player,
			// so a user's own playback is left alone.
			if (GameState.GameData.PlayMusic && MediaPlayer.GameHasControl)
			{
				MediaPlayer.Stop();

				Song gameMusic = Director.Content.Load<Song>(GameState.GameData.CurrentTheme);
				MediaPlayer.Play(gameMusic);
				MediaPlayer.IsRepeating = true;
			}

			// Sound effects are loaded only when sound is on. Every Play call and the disposal in
			// Dispose check the same flag.
			if (GameState.GameData.PlaySound)
			{
				MyBallJumpEffect = Director.Content.Load<SoundEffect>("BallJump");
				MyStarCollectEffect = Director.Content.Load<SoundEffect>("StarCollect");
				MyBallSpeedUpEffect = Director.Content.Load<SoundEffect>("BallSpeedUp");
				MyBallSpeedDownEffect = Director.Content.Load<SoundEffect>("BallSpeedDown");
				MyDirectionSignEffect = Director.Content.Load<SoundEffect>("DirectionSign");
				MyBallCollideEffect = Director.Content.Load<SoundEffect>("BallCollide");
				MyBallLongJumpEffect = Director.Content.Load<SoundEffect>("BallLongJump");
				SoundEffect.MasterVolume = 0.5f;
			}

			// Random.Next(2) returns 0 or 1, so the value is 1 or 2.
			MyRandomBackground = new Random().Next(2) + 1;

			IsPaused = false;
			MyCurrentPauseItem = 0;

			// In trial mode, a pack-one level counter above 10 goes straight to the trial-end
			// screen. The level-two and level-three counters are not tested here.
			if (GameState.GameData.CurrentLevel > 10 && Guide.IsTrialMode)
			{
				RunFreeVersionCompleted();
			}
			else
			{
				PrepareAndStartLevel();
			}
		}

		/// <summary>
		/// Each frame, input is handled first, then the ball and camera advance in play state 1,
		/// and finally the visible tiles animate. Pausing and the trial-end state cut the frame
		/// short after input and child updates.
		/// </summary>
		public override void Update(GameTime gameTime, Transformation transform)
		{
			// Pauses automatically when the game loses focus or the pad disconnects. The IsPaused
			// test keeps the menu from being reopened on every frame.
			if (!Director.Game.IsActive || !GamePad.GetState(Director.PlayerIndex).IsConnected)
			{
				if (IsPaused == false)
				{
					IsPaused = true;
					ShowPauseMenu();
				}
			}
			
			// The purchase hint follows the trial flag each frame.
			MyPurchaseText.Visible = Guide.IsTrialMode;

			// Input is read before the early returns so Start, Y and the end-screen presses still
			// work while paused or in state 7.
			UpdateTapState();
			base.Update(gameTime, transform);

			if (MyPlayState == 7)
			{
				return;
			}

			if (IsPaused == true)
			{
				return;
			}

			#region [ Update Ball ]

			// Carries how far a finished fall overshot its landing row, so a fall straight into
			// another empty tile continues from the true depth. For example, with 64-pixel tiles
			// and a counter ending at -3, the next fall starts 3 pixels lower with 61 pixels left.
			float offsetCap = 0f;

			if (MyPlayState == 1)
			{
				// Score grows with play time at a per-second rate computed from GameDifficulty by
				// this expression.
				AddToScore(Convert.ToSingle(gameTime.ElapsedGameTime.TotalSeconds * ((GameState.GameData.GameDifficulty / 5) + (GameState.GameData.GameDifficulty - 208) / 3)));

				if (MyTouchStatus == true)
				{
					// A jump can start only from the normal rolling state, so a press during a
					// jump, long jump or fall is ignored.
					if (MyBallState == 0)
					{
						MyBallState = 1;
						MyBallJumpSinus = 0f;

						if (GameState.GameData.PlaySound == true)
						{
							MyBallJumpEffect.Play();
						}
					}
				}

				if (MyBallSpeedRampState == 1)
				{
					// At 3 units per second, a ramp between 1 and the cap of 2 takes about a third
					// of a second. Reaching either bound sets the ramp state back to 0.
					MyBallSpeedMultiplier += 3f * (float)gameTime.ElapsedGameTime.TotalSeconds;

					if (MyBallSpeedMultiplier > 2f)
					{
						MyBallSpeedMultiplier = 2f;
						MyBallSpeedRampState = 0;
					}
				}
				else if (MyBallSpeedRampState == 2)
				{
					MyBallSpeedMultiplier -= 3f * (float)gameTime.ElapsedGameTime.TotalSeconds;

					if (MyBallSpeedMultiplier < 1f)
					{
						MyBallSpeedMultiplier = 1f;
						MyBallSpeedRampState = 0;
					}
				}

				// Move Forward
				if (MyBallMoveDirection == 0)
				{
					// Pixels per frame are seconds × 2.5 × difficulty × multiplier. For example,
					// 1/60 s at difficulty 200 and multiplier 1 moves the ball about 8.33 pixels.
					MyBallPosition = new Vector2(MyBallPosition.X + Convert.ToSingle(gameTime.ElapsedGameTime.TotalSeconds * MyResolutionMultiplier * GameState.GameData.GameDifficulty * MyBallSpeedMultiplier), MyBallPosition.Y);
				}
				else
				{
					MyBallPosition = new Vector2(MyBallPosition.X - Convert.ToSingle(gameTime.ElapsedGameTime.TotalSeconds * MyResolutionMultiplier * GameState.GameData.GameDifficulty * MyBallSpeedMultiplier), MyBallPosition.Y);
				}

				if (MyBallState == 1 || MyBallState == 2)
				{
					if (MyBallState == 1)
					{
						if (GameState.GameData.GameDifficulty == 272)
						{
							// The phase advances by difficulty × factor degrees per second. At
							// difficulty 272 the factor is fixed at 1.325.
							MyBallJumpSinus = MyBallJumpSinus + Convert.ToSingle(GameState.GameData.GameDifficulty * gameTime.ElapsedGameTime.TotalSeconds * 1.325f);
						}
						else
						{
							// Otherwise the factor is 1.375 − (272 − difficulty)/640. For example,
							// difficulty 240 gives 1.375 − 0.05 = 1.325, a rate of 318 degrees per
							// second, so a jump lasts about 0.57 s.
							MyBallJumpSinus = MyBallJumpSinus + Convert.ToSingle(GameState.GameData.GameDifficulty * gameTime.ElapsedGameTime.TotalSeconds * (1.375d - (((272 - GameState.GameData.GameDifficulty) / 640f))));
						}
					}
					else
					{
						// A long jump advances at 1.2 × difficulty, which is slower than a normal
						// jump, so it stays in the air longer.
						MyBallJumpSinus = MyBallJumpSinus + Convert.ToSingle(GameState.GameData.GameDifficulty * gameTime.ElapsedGameTime.TotalSeconds * 1.2f);
					}

					// Past 180 degrees the arc is complete, so the ball returns to rolling on its
					// row with no lift.
					if (MyBallJumpSinus > 180)
					{
						MyBallJumpSinus = 0f;
						MyBallState = 0;
						MyBallJumpOffset = 0f;
					}
					else
					{
						// The lift is sin(phase) × 88 × 2.5 × MyBallState. A normal jump (state 1)
						// peaks at 220 pixels, and a long jump (state 2) peaks twice as high at
						// 440.
						MyBallJumpOffset = Convert.ToSingle(System.Math.Sin(System.Math.PI * MyBallJumpSinus / 180d) * 88d * MyResolutionMultiplier * MyBallState);
					}
				}
				else if (MyBallState == 3)
				{
					// A fall moves at 1.5 × difficulty × 2.5 pixels per second. The counter and Y
					// change by the same amount, so the counter tracks the distance left to drop.
					MyBallFallCounter -= (float)gameTime.ElapsedGameTime.TotalSeconds * GameState.GameData.GameDifficulty * 1.5f * MyResolutionMultiplier;

					MyBallPosition = new Vector2(MyBallPosition.X, Convert.ToSingle(MyBallPosition.Y + gameTime.ElapsedGameTime.TotalSeconds * GameState.GameData.GameDifficulty * 1.5d * MyResolutionMultiplier));

					if (MyBallFallCounter < 0)
					{
						offsetCap = MyBallFallCounter;
						// Snaps to the centre of the row containing Y: floor(Y / h) × h + h/2. The
						// negative counter is kept in offsetCap as the overshoot.
						MyBallPosition = new Vector2(MyBallPosition.X, Convert.ToSingle(System.Math.Floor(MyBallPosition.Y / MyLevelMap.TileHeight) * MyLevelMap.TileHeight + (MyLevelMap.TileHeight / 2)));
						MyBallFallCounter = 0f;
						MyBallState = 0;
					}
				}

				// Check stepping position - X
				float offsetX = (MyBallPosition.X - (MyLevelMap.TileWidth / 2)) % MyLevelMap.TileWidth;
				// Check stepping position - Y
				float offsetY = (MyBallPosition.Y - MyBallJumpOffset - (MyLevelMap.TileHeight / 2)) % MyLevelMap.TileHeight;
				// col1 is the tile under the ball's left edge (centre minus half a tile). col2
				// becomes the next column only when the ball reaches more than an eighth of a tile
				// into it. Example with 64-pixel tiles: X = 100 gives a left edge of 68, offsetX 4
				// and col1 1; since 4 ≤ 8, col2 stays 1.
				int col1 = Convert.ToInt32(System.Math.Floor((MyBallPosition.X - (MyLevelMap.TileWidth / 2)) / MyLevelMap.TileWidth));
				int col2 = col1;
				// Check Hide-in-ground collision
				if (offsetX > (MyLevelMap.TileWidth / 8))
				{
					col2 = col1 + 1;
				}
				// row1 is the row the lifted ball occupies, and row2 is the row beneath it.
				// Together with the columns they give up to four tiles to test.
				int row1 = Convert.ToInt32(System.Math.Floor((MyBallPosition.Y - MyBallJumpOffset - (MyLevelMap.TileHeight / 2)) / MyLevelMap.TileHeight));
				int row2 = row1 + 1;
				
				// Skips all checks while the ball is beyond the edge it entered from. The level
				// starts with the ball half a tile outside the map on that side.
				if ((col1 >= 0 || MyBallMoveDirection != 0) && (col2 <= MyLevelMap.Width - 1 || MyBallMoveDirection != 1))
				{
					// Leaving the map on the far side completes the level. When moving left, the
					// ball must be past column −1, so it is fully off the left edge.
					if ((col1 < -1 && MyBallMoveDirection == 1) || (col1 > MyLevelMap.Width - 1 && MyBallMoveDirection == 0))
					{
						LevelCompleted();
					}
					else if (row2 > MyLevelMap.Height - 1)
					{
						RunCollideAnimation();
					}
					else if (row1 >= 0 && col1 > -1 && col2 < MyLevelMap.Width - 1)
					{
						// Indices 0 and 1 are the ball's own row, and 2 and 3 the row beneath.
						// Even indices are the trailing column and odd ones the leading column.
						// For leftward motion the columns swap and offsetX is mirrored, so it
						// always measures overlap toward the leading side.
						Point[] p = new Point[4];

						if (MyBallMoveDirection == 0)
						{
							p[0] = new Point(col1, row1);
							p[1] = new Point(col2, row1);
							p[2] = new Point(col1, row2);
							p[3] = new Point(col2, row2);
						}
						else
						{
							p[0] = new Point(col2, row1);
							p[1] = new Point(col1, row1);
							p[2] = new Point(col2, row2);
							p[3] = new Point(col1, row2);

							offsetX = MyLevelMap.TileWidth - offsetX;
						}

						bool IsCollided = false;

						for (int i = 0; i < 4; i++)
						{
							// Index 0 is an empty cell. Stars, direction tiles and speed tiles act
							// as triggers, while the other listed tiles can land, crash or launch
							// the ball.
							int tileIndex = MyLevelLayer.GetTile(p[i].X, p[i].Y);

							if (tileIndex != 0)
							{
								switch (tileIndex)
								{
									case 3: // Star
										Sprite starTile = MyLevelLayer.GetTileSprite(p[i].X, p[i].Y);
										// The Tag set to false in PrepareAndStartLevel turns true
										// here, so a star scores once even while its fade
										// animation keeps it in the layer.
										if ((bool)starTile.Tag == false)
										{
											ActionScaleBy starAction1 = new ActionScaleBy(TimeSpan.FromSeconds(0.2d), new Vector2(2f, 2f));
											ActionFadeOut starAction2 = new ActionFadeOut(TimeSpan.FromSeconds(0.2d));
											ActionMoveTo starAction3 = new ActionMoveTo(TimeSpan.FromSeconds(0.2d), new Vector2(starTile.Position.X, starTile.Position.Y - (MyLevelMap.TileHeight * 1.5f)));
											// Scale, fade and a rise of one and a half tiles run
											// together for 0.2 s. Then StarFadeFinished hides the
											// sprite.
											ActionSpawn starSpawn = new ActionSpawn(new Action[]{starAction1, starAction2, starAction3});
											ActionCallMethod starMethod = new ActionCallMethod(delegate(object sender)
											    {
												StarFadeFinished(sender);
											});
											ActionSequence starSequence = new ActionSequence(new Action[]{starSpawn, starMethod});
											starTile.Actions.Add(starSequence);

											AddToScore(25);
											starTile.Tag = true;

											if (GameState.GameData.PlaySound == true)
											{
												MyStarCollectEffect.Play();
											}
										}

										// A star gives no support. When the ball sits exactly on
										// its row and the star lies below the side holding the
										// ball's centre, a rolling ball starts to fall a full
										// tile.
										if (offsetY == 0 && ((i == 2 && offsetX <= (MyLevelMap.TileWidth / 2)) || (i == 3 && offsetX >= (MyLevelMap.TileWidth / 2))))
										{
											// Ball-Falling
											if (MyBallState == 0)
											{
												MyBallState = 3;
												MyBallFallCounter = MyLevelMap.TileHeight;
											}
										}

										break;
									case 2:
									case 12:
									case 13:
									case 14: // Long-Jump
										// In the falling half of an arc (phase past 90) the ball
										// lands: Y snaps to the centre of the row holding the
										// lifted position, and the jump state clears.
										if (MyBallJumpSinus > 90f)
										{
											// Snap
											MyBallPosition = new Vector2(MyBallPosition.X, Convert.ToSingle(System.Math.Floor((MyBallPosition.Y - MyBallJumpOffset) / MyLevelMap.TileHeight) * MyLevelMap.TileHeight + (MyLevelMap.TileHeight / 2)));
											MyBallState = 0;
											MyBallJumpSinus = 0f;
											MyBallJumpOffset = 0f;

											IsCollided = true;
										}
										else if (offsetY == 0 && col1 != row2 && i == 1)
										{
											RunCollideAnimation();
											IsCollided = true;
										}
										else if (MyBallJumpSinus > 0f)
										{
											RunCollideAnimation();
											IsCollided = true;
										}

										// A rolling ball touching tiles 12 to 14 during play
										// launches a long jump, while tile 2 only lets it land.
										// The play-state test stops a launch after a crash earlier
										// in the same scan.
										if (MyBallState == 0 && tileIndex != 2 && MyPlayState == 1)
										{
											MyBallState = 2;
											MyBallJumpSinus = 0;
											IsCollided = true;

											if (GameState.GameData.PlaySound == true)
											{
												MyBallLongJumpEffect.Play();
											}
										}
										break;
									case 4:
									case 5:
									case 6:
									case 7:
									case 8:
									case 9:
									case 10:
									case 11:
									case 15:
									case 16:
									case 17:
									case 18:
									case 19: // Wooden, Metallic, Spike, Outside-Spike
										// Tiles 15 to 19 crash by a simple half-tile overlap test.
										// Tiles 4 to 11 go through the per-pixel mask below.
										if (tileIndex > 11)
										{
											// The crash fires for a leading tile (index 1 or 3)
											// once the overlap reaches half a tile, or for index 2
											// while offsetX is at most half.
											if ((offsetX >= MyLevelMap.TileWidth / 2 && (i == 1 || i == 3)) || (offsetX <= MyLevelMap.TileWidth / 2 && (i == 2 || i == 4)))
											{
												RunCollideAnimation();
												IsCollided = true;
											}
										}
										else
										{
											Point scanSize = Point.Zero;
											Point startPoints1 = Point.Zero;
											Point startPoints2 = Point.Zero;

											// Locates the block's image on the sheet. Tile IDs
											// start at 1, so ID − 1 is split into column and row.
											// Example with 64-pixel tiles: 10 per row, so tile 7
											// sits at x 384, y 0.
											int tilesHorizontalCount = Convert.ToInt32(MySheetSize.X / MyLevelMap.TileWidth);
											Point tilePosition = new Point(((tileIndex - 1) % tilesHorizontalCount) * MyLevelMap.TileWidth, Convert.ToInt32(System.Math.Floor((double)((tileIndex - 1) / tilesHorizontalCount)) * MyLevelMap.TileHeight));

											if (MyBallMoveDirection == 0)
											{
												// Each case turns the overlap between the ball's
												// tile area and the block's tile into a rectangle of
												// mask cells. scanSize is its size, startPoints1 its
												// corner within the ball image at the sheet origin,
												// and startPoints2 its corner within the block
												// image.
												switch (i)
												{
													// BottomLeft-Block
													case 0:
														// Example with 64-pixel tiles, offsetX 20 and
														// offsetY 0: the scan is floor(44/4) = 11 by 16
														// cells. The ball side starts at cell (0,0), and the
														// block side starts 11 cells left of the block's
														// right edge.
														scanSize = new Point(Convert.ToInt32(System.Math.Floor((MyLevelMap.TileWidth - offsetX) / MyCollisionSize.X)), Convert.ToInt32(System.Math.Floor((MyLevelMap.TileHeight - offsetY) / MyCollisionSize.Y)));
														startPoints1 = Point.Zero;
														startPoints2 = new Point(Convert.ToInt32((tilePosition.X + MyLevelMap.TileWidth) / MyCollisionSize.X - scanSize.X), Convert.ToInt32((tilePosition.Y + MyLevelMap.TileHeight) / MyCollisionSize.Y - scanSize.Y));
														break;
													// BottomRight-Block
													case 1:
														scanSize = new Point(Convert.ToInt32(System.Math.Floor(offsetX / MyCollisionSize.X)), Convert.ToInt32(System.Math.Floor((MyLevelMap.TileHeight - offsetY) / MyCollisionSize.Y)));
														startPoints1 = new Point(Convert.ToInt32(MyLevelMap.TileWidth / MyCollisionSize.X - scanSize.X), Convert.ToInt32(MyLevelMap.TileHeight / MyCollisionSize.Y - scanSize.Y));
														startPoints2 = new Point(Convert.ToInt32((tilePosition.X) / MyCollisionSize.X + scanSize.X), Convert.ToInt32((tilePosition.Y + MyLevelMap.TileHeight) / MyCollisionSize.Y - scanSize.Y));
														break;
													// TopLeft-Block
													case 2:
														scanSize = new Point(Convert.ToInt32(System.Math.Floor((MyLevelMap.TileWidth - offsetX) / MyCollisionSize.X)), Convert.ToInt32(System.Math.Floor(offsetY / MyCollisionSize.Y)));
														startPoints1 = new Point(0, Convert.ToInt32(MyLevelMap.TileHeight / MyCollisionSize.Y - scanSize.Y));
														startPoints2 = new Point(Convert.ToInt32((tilePosition.X + MyLevelMap.TileWidth) / MyCollisionSize.X - scanSize.X), Convert.ToInt32((tilePosition.Y) / MyCollisionSize.Y));
														break;
													// TopRight-Block
													case 3:
														scanSize = new Point(Convert.ToInt32(System.Math.Floor(offsetX / MyCollisionSize.X)), Convert.ToInt32(System.Math.Floor(offsetY / MyCollisionSize.Y)));
														startPoints1 = new Point(Convert.ToInt32(MyLevelMap.TileWidth / MyCollisionSize.X - scanSize.X), Convert.ToInt32(MyLevelMap.TileHeight / MyCollisionSize.Y - scanSize.Y));
														startPoints2 = new Point(Convert.ToInt32((tilePosition.X) / MyCollisionSize.X), Convert.ToInt32((tilePosition.Y) / MyCollisionSize.Y));
														break;
													default:
														break;
												}
											}
											else
											{
												switch (i)
												{
													// BottomLeft-Block
													case 0:
														scanSize = new Point(Convert.ToInt32(System.Math.Floor(offsetX / MyCollisionSize.X)), Convert.ToInt32(System.Math.Floor((MyLevelMap.TileHeight - offsetY) / MyCollisionSize.Y)));
														startPoints1 = new Point(Convert.ToInt32(MyLevelMap.TileWidth / MyCollisionSize.X - scanSize.X), Convert.ToInt32(MyLevelMap.TileHeight / MyCollisionSize.Y - scanSize.Y));
														startPoints2 = new Point(Convert.ToInt32((tilePosition.X) / MyCollisionSize.X + scanSize.X), Convert.ToInt32((tilePosition.Y + MyLevelMap.TileHeight) / MyCollisionSize.Y - scanSize.Y));
														break;
													// BottomRight-Block
													case 1:
														scanSize = new Point(Convert.ToInt32(System.Math.Floor((MyLevelMap.TileWidth - offsetX) / MyCollisionSize.X)), Convert.ToInt32(System.Math.Floor((MyLevelMap.TileHeight - offsetY) / MyCollisionSize.Y)));
														startPoints1 = Point.Zero;
														startPoints2 = new Point(Convert.ToInt32((tilePosition.X + MyLevelMap.TileWidth) / MyCollisionSize.X - scanSize.X), Convert.ToInt32((tilePosition.Y + MyLevelMap.TileHeight) / MyCollisionSize.Y - scanSize.Y));
														break;
													// TopLeft-Block
													case 2:
														scanSize = new Point(Convert.ToInt32(System.Math.Floor((MyLevelMap.TileWidth - offsetX) / MyCollisionSize.X)), Convert.ToInt32(System.Math.Floor(offsetY / MyCollisionSize.Y)));
														startPoints1 = new Point(Convert.ToInt32(MyLevelMap.TileWidth / MyCollisionSize.X - scanSize.X), Convert.ToInt32(MyLevelMap.TileHeight / MyCollisionSize.Y - scanSize.Y));
														startPoints2 = new Point(Convert.ToInt32((tilePosition.X) / MyCollisionSize.X), Convert.ToInt32((tilePosition.Y) / MyCollisionSize.Y));
														break;
													// TopRight-Block
													case 3:
														scanSize = new Point(Convert.ToInt32(System.Math.Floor(offsetX / MyCollisionSize.X)), Convert.ToInt32(System.Math.Floor(offsetY / MyCollisionSize.Y)));
														startPoints1 = new Point(0, Convert.ToInt32(MyLevelMap.TileHeight / MyCollisionSize.Y - scanSize.Y));
														startPoints2 = new Point(Convert.ToInt32((tilePosition.X + MyLevelMap.TileWidth) / MyCollisionSize.X - scanSize.X), Convert.ToInt32((tilePosition.Y) / MyCollisionSize.Y));
														break;
													default:
														break;
												}
											}

											// The block counts as hit only if some cell is solid
											// in both the ball image and the block image.
											if (CheckCollision(scanSize, startPoints1, startPoints2) == true)
											{
												RunCollideAnimation();
												IsCollided = true;
											}
										}

										break;
									case 20:
									case 25:
									case 26:
									case 33:
									case 34: // Force Right
										// These tiles turn a ball rolling right (0) to the left
										// (1). A ball already moving left passes unchanged, and
										// the sound plays only on an actual change.
										if (MyBallMoveDirection == 0)
										{
											MyBallMoveDirection = 1;

											if (GameState.GameData.PlaySound == true)
											{
												MyDirectionSignEffect.Play();
											}
										}
										break;
									case 21:
									case 27:
									case 28:
									case 35:
									case 36: // Force Left
										// These tiles turn a leftward ball back to the right. The
										// sound again plays only on a change.
										if (MyBallMoveDirection == 1)
										{
											MyBallMoveDirection = 0;

											if (GameState.GameData.PlaySound == true)
											{
												MyDirectionSignEffect.Play();
											}
										}
										break;
									case 22:
									case 29:
									case 30:
									case 37:
									case 38:
									case 41:
									case 42:
									case 49:
									case 50: // Speed Down
										// Starts a ramp toward multiplier 1 unless a slow-down
										// ramp is already running. The ramp clamps at 1 and then
										// sets its state back to 0.
										if (MyBallSpeedRampState != 2)
										{
											MyBallSpeedRampState = 2;

											if (GameState.GameData.PlaySound == true)
											{
												MyBallSpeedDownEffect.Play();
											}
										}
										break;
									case 23:
									case 31:
									case 32:
									case 39:
									case 40:
									case 43:
									case 44:
									case 51:
									case 52:
										// Starts a ramp toward multiplier 2 unless a speed-up ramp
										// is already running.
										if (MyBallSpeedRampState != 1)
										{
											MyBallSpeedRampState = 1;

											if (GameState.GameData.PlaySound == true)
											{
												MyBallSpeedUpEffect.Play();
											}
										}
										break;
									default:
										break;
								}

								// After a landing, crash or long-jump launch, the remaining tiles
								// are not examined, so one such event happens per frame.
								if (IsCollided == true)
								{
									break;
								}
							}
							else if (offsetY == 0)
							{
								// An empty cell below the side holding the ball's centre, with the
								// ball exactly on its row, starts a fall.
								if ((i == 2 && offsetX <= (MyLevelMap.TileWidth / 2)) || (i == 3 && offsetX >= (MyLevelMap.TileWidth / 2)))
								{
									// Ball-Falling
									if (MyBallState == 0)
									{
										// The overshoot carried in offsetCap (zero or negative)
										// moves the ball lower and shortens the new fall by the
										// same amount.
										MyBallPosition = new Vector2(MyBallPosition.X, MyBallPosition.Y - offsetCap);
										MyBallFallCounter = MyLevelMap.TileHeight + offsetCap;
										MyBallState = 3;
									}
								}
							}
						}
					}
				}

			#endregion

				#region [ Update Scene Position ]

				// The camera is computed fresh each frame from the ball position. The ball
				// sprite's Y is never changed here, so all vertical motion, jumps included, is
				// shown by moving the map.
				float levelOffsetX = 0f;
				float levelOffsetY = 0f;

				if (MyBallMoveDirection == 0)
				{
					// Moving right, the ball is held 4 tiles from the screen's left edge once it
					// gets there. The clamp stops the map's right edge from scrolling past the
					// screen's right edge.
					if (MyBallPosition.X > 4 * MyLevelMap.TileWidth)
					{
						levelOffsetX = -MyBallPosition.X + (4 * MyLevelMap.TileWidth);
					}

					if (levelOffsetX < (-MyLevelMap.TileWidth * MyLevelMap.Width) + Director.Game.GraphicsDevice.Viewport.Width)
					{
						levelOffsetX = (-MyLevelMap.TileWidth * MyLevelMap.Width) + Director.Game.GraphicsDevice.Viewport.Width;
					}
				}
				else
				{
					// Moving left, the view starts at the map's right end. Once the ball is more
					// than 4 tiles from that end, it is held 12 tiles from the screen's left edge,
					// and the offset never goes above 0.
					levelOffsetX = -MyLevelMap.TileWidth * MyLevelMap.Width + Director.Game.GraphicsDevice.Viewport.Width;

					if (MyBallPosition.X < MyLevelMap.TileWidth * MyLevelMap.Width - (4 * MyLevelMap.TileWidth))
					{
						levelOffsetX = -MyBallPosition.X + (12 * MyLevelMap.TileWidth);
					}

					if (levelOffsetX > 0)
					{
						levelOffsetX = 0f;
					}
				}

				// Combined with the next line, the map's Y becomes viewport height − ball Y − 3.5
				// tiles + lift, with the ball Y rounded. Adding the lift pushes the map down as
				// the ball rises.
				levelOffsetY = MyBallPosition.Y - (MyLevelMap.TileHeight * MyLevelMap.Height) + (3.5f * MyLevelMap.TileHeight);

				MyLevelMap.Position = new Vector2(Convert.ToSingle(System.Math.Round(levelOffsetX)), (-MyLevelMap.TileHeight * MyLevelMap.Height) + Director.Game.GraphicsDevice.Viewport.Height - (Convert.ToSingle(System.Math.Round(levelOffsetY)) - MyBallJumpOffset));
				// The ball's screen X is its map X plus the map's X offset, rounded to whole
				// pixels like the map position.
				MyBallSprite.Position = new Vector2(Convert.ToSingle(System.Math.Round((MyBallPosition.X + MyLevelMap.Position.X))), Convert.ToSingle(System.Math.Round(MyBallSprite.Position.Y)));

				if (MyBallMoveDirection == 0)
				{
					// Spin speed scales with difficulty and the speed multiplier. The sign follows
					// the direction of travel.
					MyBallSprite.Rotation += GameState.GameData.GameDifficulty * MyBallSpeedMultiplier * gameTime.ElapsedGameTime.TotalSeconds * 1.25f;
				}
				else
				{
					MyBallSprite.Rotation -= GameState.GameData.GameDifficulty * MyBallSpeedMultiplier * gameTime.ElapsedGameTime.TotalSeconds * 1.25f;
				}

				#endregion
			}

			#region [ Update Block Animation ]

			// Tile animation runs in every state except 0, so stars and spikes keep moving during
			// crashes, completions and Get Ready.
			if (MyPlayState != 0)
			{
				MyBlockAnimationCounter += (float)gameTime.ElapsedGameTime.TotalSeconds;

				// Negating the map position gives the top-left corner of the screen in map pixels.
				// The tile window starts there and spans 16 columns by 12 rows, inclusive, clamped
				// to the map.
				Rectangle screenDrawBounds = new Rectangle((int)(-MyLevelMap.Position.X), (int)(-MyLevelMap.Position.Y), Director.Game.GraphicsDevice.Viewport.Width, Director.Game.GraphicsDevice.Viewport.Height);

				int startX = (int)Math.Floor((double)(screenDrawBounds.Left / MyLevelMap.TileWidth));
				int startY = (int)Math.Floor((double)(screenDrawBounds.Top / MyLevelMap.TileHeight));
				int endX = startX + 15;
				int endY = startY + 11;

				if (startX < 0)
				{
					startX = 0;
				}

				if (endX > MyLevelMap.Width - 1)
				{
					endX = MyLevelMap.Width - 1;
				}

				if (startY < 0)
				{
					startY = 0;
				}

				if(endY > MyLevelMap.Height - 1)
				{
					endY = MyLevelMap.Height - 1;
				}

				UpdateBlockAnimations(startX, endX, startY, endY);
			}

			#endregion
		}

		/// <summary>
		/// Reads the pad once per frame. Start and Y act on a change of state. X and A act while
		/// held and are interpreted by play state: jump in play, start the level after Get Ready,
		/// or leave the end screens.
		/// </summary>
		private void UpdateTapState()
		{
			GamePadState CurrentGamePadState = GamePad.GetState(Director.PlayerIndex);

			if (CurrentGamePadState.Buttons.Start == ButtonState.Pressed)
			{
				// Acts only on the frame Start changes to pressed, so holding it does not toggle
				// the pause repeatedly.
				if (MyLastGamePadState.Buttons.Start != CurrentGamePadState.Buttons.Start)
				{
					if (IsPaused == true)
					{
						// Start while paused works like Back on the main pause menu. In a
						// confirmation it works like No, returning to the main menu.
						if (MyCurrentPauseItem == 0)
						{
							MyBackButton.OnClick();
						}
						else
						{
							MyNoButton.OnClick();
						}
					}
					else if(MyFreeCompletedImage.Visible == false)
					{
						IsPaused = true;
						ShowPauseMenu();
					}
				}
			}

			if (Guide.IsTrialMode == true)
			{
				if (IsPaused == false)
				{
					// Acts when Y is released. Buying needs a signed-in profile allowed to
					// purchase content; otherwise the sign-in guide opens with one pane and
					// offline profiles allowed.
					if (MyLastGamePadState.IsButtonDown(Buttons.Y) == true && CurrentGamePadState.IsButtonUp(Buttons.Y) == true)
					{
						if (Gamer.SignedInGamers[Director.PlayerIndex] == null || Gamer.SignedInGamers[Director.PlayerIndex].Privileges.AllowPurchaseContent == false)
						{
							Guide.ShowSignIn(1, false);
						}
						else
						{
							Guide.ShowMarketplace(Director.PlayerIndex);
						}
					}
				}
			}

			// The state must be saved before the X/A block, because several of its branches return
			// early.
			MyLastGamePadState = CurrentGamePadState;

			if (CurrentGamePadState.IsButtonDown(Buttons.X) == true || CurrentGamePadState.IsButtonDown(Buttons.A) == true)
			{
				if (IsPaused == true)
				{
					return;
				}

				switch (MyPlayState)
				{
					// Presses are ignored during the level-cleared slide, the crash animation and
					// the Get Ready slide-in.
					case 3: // Level-Cleared
					case 4: // Collide-Animation
					case 6: // NotMove
						return;
					case 1:
						MyTouchStatus = true;
						break;
					case 2: // Get-Ready-MoveOut
						// Slides the Get Ready logo off to the right in 0.5 s. Its callback then
						// starts play.
						ActionEaseBackIn action1 = new ActionEaseBackIn(new ActionMoveTo(TimeSpan.FromSeconds(0.5d), new Vector2((Director.Game.GraphicsDevice.Viewport.Width * 3 / 2), Director.Game.GraphicsDevice.Viewport.Height / 2)));
						ActionCallMethod action2 = new ActionCallMethod(delegate(object sender)
						{
							GetReadyMoveOutFinished(sender);
						});
						ActionSequence sequence = new ActionSequence(new Action[] { action1, action2 });
						MyGetReadyLogo.Actions.Add(sequence);
						return;
					case 5:
						// In game-completed state, presses wait until the fade layer has finished
						// its pending actions.
						if (MyFadeLayer.Actions.Count != 0)
						{
							return;
						}
						switch (GameState.GameData.LevelPack)
						{
							// Packs 1 and 2 pop the message box with an unlock notice for 3 s.
							// ChangePlayState then fades to the menu, while any other pack fades
							// out directly.
							case 1:
								MyPauseHeaderLabel.Text = "Unlocked!";
								MyPauseMessageLabel.Text = "\n\n   You have unlocked the\n new level pack,'Evolution'.";
								MyPauseMessageLabel.Visible = true;
								MyPauseMenu.Visible = false;

								ActionVisible action3 = new ActionVisible(true);
								ActionScaleTo action4 = new ActionScaleTo(TimeSpan.FromSeconds(0.1d), new Vector2(1f, 1f));
								ActionCallMethod action5 = new ActionCallMethod(delegate(object sender)
									{
									    ChangePlayState(sender);
									});
								ActionInterval action6 = new ActionInterval(TimeSpan.FromSeconds(3d));
								ActionSequence sequence2 = new ActionSequence(new Action[] { action3, new ActionEaseBackOut(action4), action6, action5 });
								MyMessageBoxLayer.Actions.Add(sequence2);
								break;
							case 2:
								MyPauseHeaderLabel.Text = "Unlocked!";
								MyPauseMessageLabel.Text = "\n\n    You have unlocked the\n new level pack,'Experience'.";
								MyPauseMessageLabel.Visible = true;
								MyPauseMenu.Visible = false;

								ActionVisible actionA = new ActionVisible(true);
								ActionScaleTo actionB = new ActionScaleTo(TimeSpan.FromSeconds(0.1d), new Vector2(1f, 1f));
								ActionCallMethod actionC = new ActionCallMethod(delegate(object sender)
								{
								    ChangePlayState(sender);
								});
								ActionInterval actionD = new ActionInterval(TimeSpan.FromSeconds(3d));
								ActionSequence sequence3 = new ActionSequence(new Action[] { actionA, new ActionEaseBackOut(actionB), actionD, actionC });
								MyMessageBoxLayer.Actions.Add(sequence3);
								break;
							default:
								FadeInGameFinished();
								break;
						}
						return;
					case 7:
						// On the trial-end screen, a press fades out and returns to the menu.
						FadeInGameFinished();
						return;
				}
			}
			else
			{
				// Releasing both buttons clears the jump request. This branch is not reached while
				// paused, so the last value stays until PauseMenuHideFinished.
				MyTouchStatus = false;
			}
		}

		/// <summary>
		/// Opacity 128 is how ShowPauseMenu marks the button unavailable when no tokens are left,
		/// so the click is then ignored.
		/// </summary>
		private void UseTokenTapped(object sender)
		{
			if (MyUseTokenButton.Opacity == 128)
			{
				return;
			}

			MyPauseHeaderLabel.Text = "Use Token Confirmation!";
			MyPauseMessageLabel.Text = "\nYou are going to use a token\n    to skip the current level.\n             Are you sure?";
			MyYesNoMenu.Visible = true;
			MyPauseMessageLabel.Visible = true;
			MyPauseMenu.Visible = false;
			// MyCurrentPauseItem 1 tells YesTapped and the Start button which confirmation is
			// open.
			MyCurrentPauseItem = 1;

			XBoxMenuManager.Clear();
			// Yes and No each name the other in their neighbour slots. No is registered as the
			// back item, and Yes starts focused.
			XBoxMenuManager.MenuItems.Add(MyYesButton, new XBoxMenuItem(MyYesButton, MyNoButton, MyNoButton, null, null));
			XBoxMenuManager.MenuItems.Add(MyNoButton, new XBoxMenuItem(MyNoButton, MyYesButton, MyYesButton, null, null));
			XBoxMenuManager.CurrentItem = XBoxMenuManager.MenuItems[MyYesButton];
			XBoxMenuManager.BackItem = XBoxMenuManager.MenuItems[MyNoButton];
		}

		private void ExitGameTapped(object sender)
		{
			MyPauseHeaderLabel.Text = "Exit Game Confirmation!";
			MyPauseMessageLabel.Text = "Are you sure you want to\n  exit the current game?";
			MyYesNoMenu.Visible = true;
			MyPauseMessageLabel.Visible = true;
			MyPauseMenu.Visible = false;
			// MyCurrentPauseItem 2 makes YesTapped take the exit path.
			MyCurrentPauseItem = 2;

			XBoxMenuManager.Clear();
			XBoxMenuManager.MenuItems.Add(MyYesButton, new XBoxMenuItem(MyYesButton, MyNoButton, MyNoButton, null, null));
			XBoxMenuManager.MenuItems.Add(MyNoButton, new XBoxMenuItem(MyNoButton, MyYesButton, MyYesButton, null, null));
			XBoxMenuManager.CurrentItem = XBoxMenuManager.MenuItems[MyYesButton];
			XBoxMenuManager.BackItem = XBoxMenuManager.MenuItems[MyNoButton];
		}

		/// <summary>
		/// Restores the main pause layout, then shrinks and hides the box. IsPaused clears only
		/// when PauseMenuHideFinished runs after the shrink, so the game stays frozen during it.
		/// </summary>
		private void BackTapped(object sender)
		{
			MyPauseHeaderLabel.Text = "Paused!";
			MyYesNoMenu.Visible = false;
			MyPauseMessageLabel.Visible = false;
			MyPauseMenu.Visible = true;

			ActionVisible action1 = new ActionVisible(false);
			ActionScaleTo action2 = new ActionScaleTo(TimeSpan.FromSeconds(0.1d), new Vector2(0, 0));
			ActionCallMethod action3 = new ActionCallMethod(PauseMenuHideFinished);
			ActionSequence seq = new ActionSequence(new Action[] { new ActionEaseBackIn(action2), action1, action3 });
			MyMessageBoxLayer.Actions.Add(seq);

			XBoxMenuManager.Clear();
		}

		/// <summary>
		/// Shows the exit-confirmation texts and yes/no menu, but leaves MyCurrentPauseItem and
		/// XBoxMenuManager as they are.
		/// </summary>
		private void PauseTapped(object sender)
		{
			MyPauseHeaderLabel.Text = "Exit Game Confirmation!";
			MyPauseMessageLabel.Text = "Are you sure you want to\n  exit the current game?";
			MyYesNoMenu.Visible = true;
			MyPauseMessageLabel.Visible = true;
			MyPauseMenu.Visible = false;
		}

		/// <summary>
		/// With a token, it closes the pause box, spends and saves the token, and completes the
		/// level at once. With exit, it fades to black and returns to the menu. Any other item does
		/// nothing.
		/// </summary>
		private void YesTapped(object sender)
		{
			switch (MyCurrentPauseItem)
			{
				case 1:
					BackTapped(null);
					GameState.GameData.TokenCount -= 1;
					GameState.SaveSettings();
				    // If the level has not started moving yet, the Get Ready logo would stay on
				    // screen, so it is hidden before the completion slide.
				    if (MyPlayState != 1)
				    {
				        MyGetReadyLogo.Visible = false;
				    }
					LevelCompleted();
					break;
				case 2:
					if (GameState.GameData.PlayMusic && MediaPlayer.GameHasControl)
					{
						MyFadeInMusicMethod = FadeInMusic;
						ScheduledMethods.Add(MyFadeInMusicMethod);
					}

					// Removing and re-adding moves the fade layer to the end of Children, after
					// the message box and logos.
					Children.Remove(MyFadeLayer);
					Children.Add(MyFadeLayer);

					MyFadeLayer.Visible = true;
					// Fades in for 0.5 s and holds black for 0.5 s before ExitGameFadeInFinished
					// switches scenes. The scheduled music fade runs at the same time.
					ActionFadeIn action1 = new ActionFadeIn(TimeSpan.FromSeconds(0.5d));
					ActionInterval action2 = new ActionInterval(TimeSpan.FromSeconds(0.5d));
					ActionCallMethod action3 = new ActionCallMethod(ExitGameFadeInFinished);
				    ActionSequence seq = new ActionSequence(new Action[] { action1, action2, action3 });
					MyFadeLayer.Actions.Add(seq);

					XBoxMenuManager.Clear();
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Returns from a confirmation to the main pause menu and links the three buttons in a
		/// wrap-around ring matching their vertical order, with Use Token focused and Back as the
		/// back item.
		/// </summary>
		private void NoTapped(object sender)
		{
			MyPauseHeaderLabel.Text = "Paused!";
			MyYesNoMenu.Visible = false;
			MyPauseMessageLabel.Visible = false;
			MyPauseMenu.Visible = true;
			MyCurrentPauseItem = 0;

			XBoxMenuManager.Clear();
			XBoxMenuManager.MenuItems.Add(MyUseTokenButton, new XBoxMenuItem(MyUseTokenButton, null, null, MyBackButton, MyExitGameButton));
			XBoxMenuManager.MenuItems.Add(MyExitGameButton, new XBoxMenuItem(MyExitGameButton, null, null, MyUseTokenButton, MyBackButton));
			XBoxMenuManager.MenuItems.Add(MyBackButton, new XBoxMenuItem(MyBackButton, null, null, MyExitGameButton, MyUseTokenButton));
			XBoxMenuManager.CurrentItem = XBoxMenuManager.MenuItems[MyUseTokenButton];
			XBoxMenuManager.BackItem = XBoxMenuManager.MenuItems[MyBackButton];
		}

		/// <summary>
		/// Clearing MyTouchStatus stops a button press left over from the menu from counting as a
		/// jump once play resumes.
		/// </summary>
		private void PauseMenuHideFinished(object sender)
		{
			MyTouchStatus = false;
			IsPaused = false;
		}

		/// <summary>
		/// Adapts the action callback signature to FadeInGameFinished.
		/// </summary>
		private void ChangePlayState(object sender)
		{
			FadeInGameFinished();
		}

		/// <summary>
		/// Removes the previous map and ball, loads the pack's level asset and scans it. The ball
		/// tile becomes a separate sprite, and stars and sign tiles are prepared. Then motion,
		/// score and labels are reset and the Get Ready sequence starts.
		/// </summary>
		private void PrepareAndStartLevel()
		{
			MyPlayState = 0;

            if (MyLevelMap != null)
            {
                Children.Remove(MyLevelMap);
                MyLevelMap = null;
            }
            if (MyBallSprite != null)
            {
                Children.Remove(MyBallSprite);
                MyBallSprite = null;
            }

			switch (GameState.GameData.LevelPack)
			{
				case 1:
					// Asset names are theme + "Level" + number for pack 1, and theme + "Level2-"
					// or "Level3-" + number for the other packs, each using its own level counter.
					MyLevelMap = new TmxMap(Director.Content.Load<string>(GameState.GameData.CurrentTheme + "Level" + GameState.GameData.CurrentLevel.ToString()));
					break;
				case 2:
					MyLevelMap = new TmxMap(Director.Content.Load<string>(GameState.GameData.CurrentTheme + "Level2-" + GameState.GameData.CurrentLevel2.ToString()));
					break;
				case 3:
					MyLevelMap = new TmxMap(Director.Content.Load<string>(GameState.GameData.CurrentTheme + "Level3-" + GameState.GameData.CurrentLevel3.ToString()));
					break;
			}
			MyBallMoveDirection = 0;

			if (MyLevelMap.Properties.ContainsKey("StartDirection") == true)
			{
				// The optional StartDirection map property uses the same codes as
				// MyBallMoveDirection: 0 for right, 1 for left.
				MyBallMoveDirection = Convert.ToInt32(MyLevelMap.Properties["StartDirection"]);
			}

			MyLevelLayer = MyLevelMap.Layers["Level"];

			// Copy Ball and Collect Star Informations
			for (int row = 0; row < MyLevelMap.Height; row++)
			{
				for (int col = 0; col < MyLevelMap.Width; col++)
				{
					int tileIndex = MyLevelLayer.GetTile(col, row);

					switch (tileIndex)
					{
						case 1: // Ball
								#region [ Ball ]

							// The ball image is the first tile-sized region of the first tileset's
							// texture. The collision scan also treats this region as the ball's
							// mask area.
							MyBallSprite = new Sprite((MyLevelMap.TileSets.ElementAt(0)).Value.Texture, new Rectangle(0, 0, MyLevelMap.TileWidth, MyLevelMap.TileHeight));

							if (MyBallMoveDirection == 0)
							{
								// The ball starts half a tile outside the map on its entry side,
								// on the centre of its row, so it rolls into the level.
								MyBallPosition = new Vector2(-MyLevelMap.TileWidth / 2, (row * MyLevelMap.TileHeight) + (MyLevelMap.TileHeight / 2));
								MyBallSprite.Position = new Vector2(-MyLevelMap.TileWidth / 2, 5.5f * MyLevelMap.TileHeight);
							}
							else
							{
								MyBallPosition = new Vector2((MyLevelMap.Width * MyLevelMap.TileWidth) + (MyLevelMap.TileWidth / 2), (row * MyLevelMap.TileHeight) + (MyLevelMap.TileHeight / 2));
								MyBallSprite.Position = new Vector2(Director.Game.GraphicsDevice.Viewport.Width + (MyLevelMap.TileWidth / 2), 5.5f * MyLevelMap.TileHeight);
							}

							// Clearing the start cell makes it read as empty in later tile checks.
							MyLevelLayer.SetTile(col, row, 0);
							// Inserted just ahead of the message box in Children.
							Children.Insert(Children.IndexOf(MyMessageBoxLayer), MyBallSprite);

							if (MyBallMoveDirection == 0)
							{
								// Places the ball's row so its centre is 5.5 tiles below the top
								// of the map view, matching the sprite's starting Y.
								MyLevelMap.Position = new Vector2(0f, (-row * MyLevelMap.TileHeight) + (5 * MyLevelMap.TileHeight));
							}
							else
							{
								MyLevelMap.Position = new Vector2((-MyLevelMap.TileWidth * MyLevelMap.Width) + Director.Game.GraphicsDevice.Viewport.Width, (-row * MyLevelMap.TileHeight) + (5 * MyLevelMap.TileHeight));
							}
							break;
						#endregion
						case 3: // Collect-Star
								#region [ Collect-Star ]

							Sprite starTile = MyLevelLayer.GetTileSprite(col, row);
							// Trims a 2-pixel border from the star's texture region. The Tag marks
							// it as not yet collected.
							starTile.TextureRectangle = new Rectangle(starTile.TextureRectangle.Value.Left + 2, starTile.TextureRectangle.Value.Top + 2, starTile.TextureRectangle.Value.Width - 4, starTile.TextureRectangle.Value.Height - 4);
							starTile.Tag = false;
							
							break;
							#endregion
						case 20: // Force Right
						case 21: // Force Left
						case 22: // Speed Down
						case 23: // Speed Up
							Sprite blockTile = MyLevelLayer.GetTileSprite(col, row);
							// Tiles 20 to 23 get the same 2-pixel trim. Their alternative IDs are
							// handled by Update but are not trimmed here.
							blockTile.TextureRectangle = new Rectangle(blockTile.TextureRectangle.Value.Left + 2, blockTile.TextureRectangle.Value.Top + 2, blockTile.TextureRectangle.Value.Width - 4, blockTile.TextureRectangle.Value.Height - 4);
							break;
						default:
							break;
					}
				}
			}

			MyBlockAnimationCounter = 0f;
			MyBallState = 0;
			MyBallJumpSinus = 0f;
			MyBallJumpOffset = 0f;
			MyBallFallCounter = 0f;
			MyBallSpeedMultiplier = 1f;
			MyBallSpeedRampState = 0;

			// The label shows the total from earlier levels, and CurrentScore restarts at 0 for
			// the level being played.
			MyLevelStartScore = GameState.GetScoreTillCurrentLevel();
			GameState.GameData.CurrentScore = 0f;
			MyScoreLabel.Text = "Score : " + Math.Round(MyLevelStartScore).ToString();
			switch (GameState.GameData.LevelPack)
			{
				case 1:
					MyLevelLabel.Text = "Level : " + GameState.GameData.CurrentLevel.ToString();
					break;
				case 2:
					MyLevelLabel.Text = "Level : " + GameState.GameData.CurrentLevel2.ToString();
					break;
				case 3:
					MyLevelLabel.Text = "Level : " + GameState.GameData.CurrentLevel3.ToString();
					break;
			}
			MyTokenLabel.Text = "Tokens : " + GameState.GameData.TokenCount.ToString();

			// Index 2 puts the map just after the two backgrounds and before the purchase text and
			// HUD labels.
			Children.Insert(2, MyLevelMap);

			switch (MyRandomBackground)
			{
				case 1:
					MyGameBackground1.Visible = true;
					MyGameBackground2.Visible = false;
					break;
				case 2:
					MyGameBackground1.Visible = false;
					MyGameBackground2.Visible = true;
					break;
				default:
					break;
			}

			MoveGetReadyIn();

			// Force-Reset Memory and Elapstime
			GC.Collect();
			// Resets the frame clock so the time spent loading does not arrive as one large step
			// on the next Update.
			Director.Game.ResetElapsedTime();
		}

		/// <summary>
		/// Runs each frame while scheduled. It lowers the volume by 2 per second, so from 1 it
		/// takes about half a second, then stops playback, resets the volume to 1 and unschedules
		/// itself.
		/// </summary>
		private void FadeInMusic(GameTime gameTime)
		{
			if (MediaPlayer.Volume > 2f * (float)gameTime.ElapsedGameTime.TotalSeconds)
			{
				MediaPlayer.Volume -= 2f * (float)gameTime.ElapsedGameTime.TotalSeconds;
			}
			else
			{
				MediaPlayer.Stop();
				MediaPlayer.Volume = 1f;

				ScheduledMethods.Remove(MyFadeInMusicMethod);
				MyFadeInMusicMethod = null;
			}
		}

		/// <summary>
		/// Stops the music if the game owns the player, then replaces this scene with the menu
		/// scene.
		/// </summary>
		private void ExitGameFadeInFinished(object sender)
		{
			if (GameState.GameData.PlayMusic && MediaPlayer.GameHasControl)
			{
				MediaPlayer.Stop();
			}

			Director.ReplaceScene(typeof(MenuScene));
		}

		/// <summary>
		/// Greys the Use Token button (opacity 128) when no tokens remain, which UseTokenTapped
		/// reads as disabled. Then it pops the box open and registers the three pause buttons with
		/// Use Token focused.
		/// </summary>
		private void ShowPauseMenu()
		{
			MyCurrentPauseItem = 0;

			if (GameState.GameData.TokenCount <= 0)
			{
				MyUseTokenButton.Opacity = 128;
			}
			else
			{
				MyUseTokenButton.Opacity = 255;
			}

			ActionVisible action1 = new ActionVisible(true);
			ActionScaleTo action2 = new ActionScaleTo(TimeSpan.FromSeconds(0.1d), new Vector2(1f, 1f));
			ActionSequence seq = new ActionSequence(new Action[] { action1, new ActionEaseBackOut(action2) });
			MyMessageBoxLayer.Actions.Add(seq);

			XBoxMenuManager.Clear();
			XBoxMenuManager.MenuItems.Add(MyUseTokenButton, new XBoxMenuItem(MyUseTokenButton, null, null, MyBackButton, MyExitGameButton));
			XBoxMenuManager.MenuItems.Add(MyExitGameButton, new XBoxMenuItem(MyExitGameButton, null, null, MyUseTokenButton, MyBackButton));
			XBoxMenuManager.MenuItems.Add(MyBackButton, new XBoxMenuItem(MyBackButton, null, null, MyExitGameButton, MyUseTokenButton));
			XBoxMenuManager.CurrentItem = XBoxMenuManager.MenuItems[MyUseTokenButton];
			XBoxMenuManager.BackItem = XBoxMenuManager.MenuItems[MyBackButton];
		}

		private void GetReadyMoveOutFinished(object sender)
		{
			// After the logo leaves, play state 1 lets Update move the ball.
			MyGetReadyLogo.Visible = false;
			MyFadeLayer.Visible = false;
			MyPlayState = 1;
		}

		private void GetReadyMovedIn(object sender)
		{
			MyPlayState = 2;
		}

		private void StarFadeFinished(object sender)
		{
			// The sender is the star sprite running the action. Its Tag stays true, so it is not
			// scored again.
			Sprite sprite = (Sprite)sender;
			sprite.Visible = false;
			sprite.Actions.Clear();
		}

		/// <summary>
		/// Fades to black over 0.5 s, holds for 0.5 s and returns to the menu, fading the music out
		/// at the same time if the game owns the player.
		/// </summary>
		private void FadeInGameFinished()
		{
			if (GameState.GameData.PlayMusic && MediaPlayer.GameHasControl)
			{
				MyFadeInMusicMethod = FadeInMusic;
				ScheduledMethods.Add(MyFadeInMusicMethod);
			}

			Children.Remove(MyFadeLayer);
			Children.Add(MyFadeLayer);

			MyFadeLayer.Visible = true;
			ActionFadeIn action1 = new ActionFadeIn(TimeSpan.FromSeconds(0.5d));
			ActionInterval action2 = new ActionInterval(TimeSpan.FromSeconds(0.5d));
			ActionCallMethod action3 = new ActionCallMethod(delegate(object sender)
			{
			    ExitGameFadeInFinished(sender);
			});
			ActionSequence seq = new ActionSequence(new Action[] { action1, action2, action3 });
			MyFadeLayer.Actions.Add(seq);
		}

		/// <summary>
		/// Compares the rounded total before and after adding, so the label text is rebuilt only
		/// when the whole-number score changes. Example: start 100 with 2.45 plus 0.1 gives 2.55,
		/// which rounds from 2 to 3, so the label becomes "Score : 103".
		/// </summary>
		private void AddToScore(float value)
		{
			int tempScore1 = Convert.ToInt32(Math.Round(GameState.GameData.CurrentScore) + MyLevelStartScore);
			GameState.GameData.CurrentScore += value;
			int tempScore2 = Convert.ToInt32(Math.Round(GameState.GameData.CurrentScore) + MyLevelStartScore);

			if (tempScore1 != tempScore2)
			{
				MyScoreLabel.Text = "Score : " + tempScore2.ToString();
			}
		}

		/// <summary>
		///   Ball-Collide-Animation
		/// </summary>
		private void RunCollideAnimation()
		{
			// State 4 stops ball movement and blocks input. The ball doubles in scale and fades
			// out over 0.5 s, then BallCollideFinished runs.
			MyPlayState = 4; // Collide-Animation
			// Clears the ball's running actions before the crash sequence is added.
			MyBallSprite.Actions.Clear();
			ActionScaleBy action1 = new ActionScaleBy(TimeSpan.FromSeconds(0.5d), new Vector2(2f, 2f));
			ActionFadeOut action2 = new ActionFadeOut(TimeSpan.FromSeconds(0.5d));
			ActionCallMethod action3 = new ActionCallMethod(delegate(object sender)
			{
			    BallCollideFinished(sender);
			});
			ActionSpawn spawn = new ActionSpawn(new Action[] { action1, action2 });
			ActionSequence seq = new ActionSequence(new Action[] { spawn, action3 });
			MyBallSprite.Actions.Add(seq);

			if (GameState.GameData.PlaySound == true)
			{
				MyBallCollideEffect.Play();
			}
		}

		/// <summary>
		/// The Failed logo enters from 1.5 screen widths to the centre, waits 0.5 s and exits to
		/// the left while the fade layer fades in. FailedMoveFinished then reloads the level.
		/// </summary>
		private void BallCollideFinished(object sender)
		{
			MyFailedLogo.Position = new Vector2((Director.Game.GraphicsDevice.Viewport.Width * 3 / 2), Director.Game.GraphicsDevice.Viewport.Height / 2);
			MyFailedLogo.Visible = true;
			MyFadeLayer.Visible = true;

			ActionEaseBackOut action1 = new ActionEaseBackOut(new ActionMoveTo(TimeSpan.FromSeconds(0.5d), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height / 2)));
			ActionInterval action2 = new ActionInterval(TimeSpan.FromSeconds(0.5d));
			ActionEaseBackIn action3 = new ActionEaseBackIn(new ActionMoveTo(TimeSpan.FromSeconds(0.5d), new Vector2(-Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height / 2)));
			ActionCallMethod action4 = new ActionCallMethod(FailedMoveFinished);
			ActionSequence seq1 = new ActionSequence(new Action[] { action1, action2, action3, action4 });
			ActionFadeIn action5 = new ActionFadeIn(TimeSpan.FromSeconds(0.5d));
			MyFailedLogo.Actions.Add(seq1);
			MyFadeLayer.Actions.Add(action5);
		}

		/// <summary>
		/// The level counters are untouched, so PrepareAndStartLevel reloads the same map.
		/// </summary>
		private void FailedMoveFinished(object sender)
		{
			GameState.GameData.CurrentScore = MyLevelStartScore;
			PrepareAndStartLevel();
		}

		private void LevelCompleted()
		{
			// State 3 blocks input and ball movement while the completion logo slides in, waits
			// and slides out.
			MyPlayState = 3; // Level-Cleared

			MyLevelCompletedLogo.Position = new Vector2((Director.Game.GraphicsDevice.Viewport.Width * 3 / 2), Director.Game.GraphicsDevice.Viewport.Height / 2);
			MyLevelCompletedLogo.Visible = true;
			MyFadeLayer.Visible = true;

			ActionEaseBackOut action1 = new ActionEaseBackOut(new ActionMoveTo(TimeSpan.FromSeconds(0.5d), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height / 2)));
			ActionInterval action2 = new ActionInterval(TimeSpan.FromSeconds(0.5d));
			ActionEaseBackIn action3 = new ActionEaseBackIn(new ActionMoveTo(TimeSpan.FromSeconds(0.5d), new Vector2(-Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height / 2)));
			ActionCallMethod action4 = new ActionCallMethod(delegate(object sender)
			{
			    LevelCompletedFinished(sender);
			});
			ActionSequence seq1 = new ActionSequence(new Action[] { action1, action2, action3, action4 });
			ActionFadeIn action5 = new ActionFadeIn(TimeSpan.FromSeconds(0.5d));
			MyLevelCompletedLogo.Actions.Add(seq1);
			MyFadeLayer.Actions.Add(action5);
		}

		/// <summary>
		/// For the active pack, it stores the level score, advances the level counter and saves.
		/// Then it shows the trial-end screen (pack 1 only), the game-completed screen, or the next
		/// level.
		/// </summary>
		private void LevelCompletedFinished(object sender)
		{
			switch (GameState.GameData.LevelPack)
			{
				case 1:
					GameState.SetCurrentLevelScore();
					GameState.GameData.CurrentLevel += 1;

					// A token is granted only the first time a level becomes the highest reached,
					// when the new counter minus 1 is a multiple of 5. For example, finishing
					// level 5 sets the counter to 6, and (6 − 1) % 5 = 0.
					if (GameState.GameData.HighestLevel < GameState.GameData.CurrentLevel)
					{
						GameState.GameData.HighestLevel = GameState.GameData.CurrentLevel;

						if (((GameState.GameData.CurrentLevel - 1) % 5) == 0)
						{
							GameState.GameData.TokenCount += 1;
						}
					}

					GameState.SaveSettings();

					MyRandomBackground = new Random().Next(2) + 1;

					if (GameState.GameData.CurrentLevel > 10 && Guide.IsTrialMode)
					{
						RunFreeVersionCompleted();
					}
					else if (GameState.GameData.CurrentLevel > GameState.GameData.TotalLevelCount)
					{
						RunGameCompleted();
					}
					else
					{
						PrepareAndStartLevel();
					}
					break;
				case 2:
					GameState.SetCurrentLevelScore();
					GameState.GameData.CurrentLevel2 += 1;

					if (GameState.GameData.HighestLevel2 < GameState.GameData.CurrentLevel2)
					{
						GameState.GameData.HighestLevel2 = GameState.GameData.CurrentLevel2;

						if (((GameState.GameData.CurrentLevel2 - 1) % 5) == 0)
						{
							GameState.GameData.TokenCount += 1;
						}
					}

					GameState.SaveSettings();

					MyRandomBackground = new Random().Next(2) + 1;

					if (GameState.GameData.CurrentLevel2 > GameState.GameData.TotalLevelCount2)
					{
						RunGameCompleted();
					}
					else
					{
						PrepareAndStartLevel();
					}
					break;
				case 3:
					GameState.SetCurrentLevelScore();
					GameState.GameData.CurrentLevel3 += 1;

					if (GameState.GameData.HighestLevel3 < GameState.GameData.CurrentLevel3)
					{
						GameState.GameData.HighestLevel3 = GameState.GameData.CurrentLevel3;

						if (((GameState.GameData.CurrentLevel3 - 1) % 5) == 0)
						{
							GameState.GameData.TokenCount += 1;
						}
					}

					GameState.SaveSettings();

					MyRandomBackground = new Random().Next(2) + 1;

					if (GameState.GameData.CurrentLevel3 > GameState.GameData.TotalLevelCount3)
					{
						RunGameCompleted();
					}
					else
					{
						PrepareAndStartLevel();
					}
					break;
			}
		}

		/// <summary>
		/// Called from the constructor before any level exists, hence the null checks. State 7
		/// makes Update return early and lets a press fade back to the menu.
		/// </summary>
		private void RunFreeVersionCompleted()
		{
			MyPlayState = 7;

			if (MyLevelMap != null)
			{
				MyLevelMap.Visible = false;
			}

			if (MyBallSprite != null)
			{
				MyBallSprite.Visible = false;
			}

			MyScoreLabel.Visible = false;
			MyTokenLabel.Visible = false;
			MyLevelLabel.Visible = false;
			MyFreeCompletedImage.Visible = true;

			ActionFadeOut action = new ActionFadeOut(TimeSpan.FromSeconds(0.5d));
			MyFadeLayer.Actions.Add(action);
		}

		/// <summary>
		/// Reached only after a level was loaded, so the map and ball exist. State 5 waits for the
		/// fade to finish, then handles the unlock message on a press.
		/// </summary>
		private void RunGameCompleted()
		{
			MyPlayState = 5;

			MyLevelMap.Visible = false;
			MyBallSprite.Visible = false;
			MyScoreLabel.Visible = false;
			MyTokenLabel.Visible = false;
			MyLevelLabel.Visible = false;
			MyGameCompletedImage.Visible = true;

			ActionFadeOut action = new ActionFadeOut(TimeSpan.FromSeconds(0.5d));
			MyFadeLayer.Actions.Add(action);
		}

		/// <summary>
		/// Scans (scanSize.X + 1) × (scanSize.Y + 1) cells and returns on the first one solid in
		/// both regions. Index = column + row × 160. For example, start points (0,0) and (40,3) at
		/// i = 2, j = 1 read cells 162 and 682.
		/// </summary>
		private bool CheckCollision(Point scanSize, Point startPoint1, Point startPoint2)
		{
			for (int i = 0; i <= scanSize.X; i++)
			{
				for (int j = 0; j <= scanSize.Y; j++)
				{
					int index1 = (i + startPoint1.X) + ((startPoint1.Y + j) * MyCollisionColumnCount);
					int index2 = (i + startPoint2.X) + ((startPoint2.Y + j) * MyCollisionColumnCount);

					if (MyCollisionData[index1] == '1' && MyCollisionData[index2] == '1')
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Tile IDs are rewritten in place. Update's collision switch groups 12 to 14 and 15 to 19
		/// together, so the swapped frames keep the same behaviour.
		/// </summary>
		private void UpdateBlockAnimations(int startX, int endX, int startY, int endY)
		{
			for (int i = startX; i <= endX; i++)
			{
				for (int j = startY; j <= endY; j++)
				{
					int tileIndex = MyLevelLayer.GetTile(i, j);

					switch (tileIndex)
					{
						case 3: // Collect-Star
							Sprite star = MyLevelLayer.GetTileSprite(i, j);
							star.Rotation = MyBlockAnimationCounter * 360f;
							break;
						case 12:
						case 13:
						case 14: // Long-Jump
							// Steps through 12, 13, 14 at five steps per second, with
							// Convert.ToInt32 rounding the step count.
							int tempIndex = (12 + (Convert.ToInt32(MyBlockAnimationCounter * 5f) % 3));
							MyLevelLayer.SetTile(i, j, tempIndex);
							break;
						case 15: // Death-Spike-Moving-Horizontal
						case 16: // Death-Spike-Moving-Vertical
						case 17: // Death-Spike-Metallic
						case 18: // Outside-Spike-Left
						case 19: // Outside-Spike-Right
							// The rounded value runs from 0 to 9, giving 15 to 24. Values above 19
							// fold back (20 → 19 … 24 → 15), so the frames swing 15 → 19 → 15.
							int tempIndex2 = 15 + Convert.ToInt32(Math.Round(MyBlockAnimationCounter * 5f % 9f));
							if (tempIndex2 > 19)
								tempIndex2 = 19 - (tempIndex2 - 20);

							MyLevelLayer.SetTile(i, j, tempIndex2);
							break;
						default:
							break;
					}
				}
			}
		}

		/// <summary>
		/// State 6 ignores presses while the logo slides from off the left edge to the centre in
		/// 0.5 s and the fade layer fades out. GetReadyMoveInFinished then sets state 2 to wait for
		/// a press.
		/// </summary>
		private void MoveGetReadyIn()
		{
			MyPlayState = 6;
			MyGetReadyLogo.Position = new Vector2(-Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height / 2);
			MyGetReadyLogo.Visible = true;

			ActionEaseBackOut action1 = new ActionEaseBackOut(new ActionMoveTo(TimeSpan.FromSeconds(0.5d), new Vector2(Director.Game.GraphicsDevice.Viewport.Width / 2, Director.Game.GraphicsDevice.Viewport.Height / 2)));
			ActionCallMethod action2 = new ActionCallMethod(delegate(object sender)
			{
			    GetReadyMoveInFinished(sender);
			});
			ActionSequence seq = new ActionSequence(new Action[] { action1, action2 });
			ActionFadeOut actionsFade = new ActionFadeOut(TimeSpan.FromSeconds(0.5d));
			MyGetReadyLogo.Actions.Add(seq);
			MyFadeLayer.Actions.Add(actionsFade);
		}

		private void GetReadyMoveInFinished(object sender)
		{
			MyPlayState = 2;
		}

		public override void Dispose()
		{
			// The effects were loaded only when sound is on, so they are disposed under the same
			// flag.
			if (GameState.GameData.PlaySound == true)
			{
				MyBallJumpEffect.Dispose();
				MyStarCollectEffect.Dispose();
				MyBallSpeedUpEffect.Dispose();
				MyBallSpeedDownEffect.Dispose();
				MyDirectionSignEffect.Dispose();
				MyBallCollideEffect.Dispose();
				MyBallLongJumpEffect.Dispose();
			}

			MyFadeInMusicMethod = null;
			
			// Stops and disposes the song still queued in the media player, but only when the game
			// controls the player.
			if (MediaPlayer.Queue.ActiveSong != null && MediaPlayer.GameHasControl)
			{
				Song song = MediaPlayer.Queue.ActiveSong;
				MediaPlayer.Stop();
				song.Dispose();
			}
			
			base.Dispose();
		}
	}
}
