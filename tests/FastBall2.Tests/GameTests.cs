/*
 * Drives GameScene through the shared test game with simulated controller input, reading the
 * scene's named private fields to check the ball, the play state and the labels. OpenLevel
 * installs player one's save device and the given GameData before replacing the scene. StartLevel
 * adds the get-ready step: play state 2 with its logo, then A, then play state 1 with the ball
 * rolling. The tests cover collecting, jumping, failing and restarting, signs and pads, completion
 * with tokens and stored scores, the pause box, the trial limit and unlocking the next pack.
 */
using System;
using System.IO;
using Draterio.Xna.Framework;
using Draterio.Xna.Framework.Menu;
using Draterio.Xna.Framework.Tmx;
using EasyStorage;
using FastBall2_XBox360;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static FastBall2.Tests.GameFixture;

namespace FastBall2.Tests
{
    [Collection("Game")]
    public class GameTests
    {
        private readonly GameFixture Game;

        public GameTests(GameFixture game)
        {
            Game = game;
        }

        /// <summary>
        /// The tests below tie the values to what is shown: 2 while the get-ready logo is up, 1
        /// once the ball rolls, 3 with the level-completed logo, 4 when the ball fails, and 5 and 7
        /// with the game-completed and free-completed images.
        /// </summary>
        private int PlayState
        {
            get { return Game.On(() => SceneField<int>("MyPlayState")); }
        }

        private Vector2 Ball
        {
            get { return Game.On(() => SceneField<Vector2>("MyBallPosition")); }
        }

        private bool Visible(string name)
        {
            return Game.On(() => SceneField<Node>(name).Visible);
        }

        /// <summary>
        /// Opens the game scene on the level the data names, saving through player one's device.
        /// </summary>
        private void OpenLevel(GameData data)
        {
            // Releasing all buttons first keeps a button held by an earlier test from acting on
            // the new scene.
            Game.Hold(0);
            Game.On(() =>
            {
                PlayerSaveDevice device = new PlayerSaveDevice(PlayerIndex.One);
                GameState.SetSaveDevice(device);
                device.PromptForDevice();
                GameState.GameData = data;
                Director.ReplaceScene(typeof(GameScene));
            });
            Game.Until(() => Director.CurrentScene is GameScene);
        }

        private void StartLevel(GameData data)
        {
            OpenLevel(data);
            // A is pressed only once the scene reaches get ready, and the helper returns only
            // after the ball is rolling.
            Game.Until(() => SceneField<int>("MyPlayState") == 2);
            Game.Press(Buttons.A);
            Game.Until(() => SceneField<int>("MyPlayState") == 1);
        }

        [Fact]
        public void ARollsTheBallAfterGetReadyAStarAddsTwentyFiveAndTheViewFollows()
        {
            OpenLevel(new GameData { TokenCount = 2 });
            Game.Until(() => SceneField<int>("MyPlayState") == 2);
            Assert.True(Visible("MyGetReadyLogo"));
            Assert.Equal(new Vector2(640, 360), Game.On(() => SceneField<Sprite>("MyGetReadyLogo").Position));
            Game.Frames(10);
            // During get ready the ball stays at its start of -40 for ten frames.
            Assert.Equal(-40, Ball.X);

            Game.Press(Buttons.A);
            Game.Until(() => SceneField<int>("MyPlayState") == 1);
            Assert.False(Visible("MyGetReadyLogo"));
            Assert.Equal("Level : 1", Game.On(() => SceneField<Label>("MyLevelLabel").Text));
            Assert.Equal("Tokens : 2", Game.On(() => SceneField<Label>("MyTokenLabel").Text));

            // The tile sprite at (4, 5) of the first level's layer is the star the ball rolls
            // over; its Tag turns true once collected.
            Sprite star = Game.On(() => SceneField<TmxLayer>("MyLevelLayer").GetTileSprite(4, 5));
            float before = 0, gain = 0;
            // Each frame records the score until the star's Tag turns true; the difference across
            // that one frame is the star's gain.
            Game.Until(() =>
            {
                float now = GameState.GameData.CurrentScore;
                if ((bool)star.Tag)
                {
                    gain = now - before;
                    return true;
                }
                before = now;
                return false;
            });
            // The range allows 25 for the star plus up to 2 more that the score may gain in the
            // same frame.
            Assert.InRange(gain, 25, 27);
            Game.Until(() => !star.Visible);

            // Once the ball passes x 900, the map has scrolled left beyond -500 and the ball
            // sprite stays near 320 on screen, so the view follows the ball.
            Game.Until(() => SceneField<Vector2>("MyBallPosition").X > 900);
            Assert.Equal(1, PlayState);
            Assert.True(Game.On(() => SceneField<TmxMap>("MyLevelMap").Position.X) < -500);
            Assert.InRange(Game.On(() => SceneField<Sprite>("MyBallSprite").Position.X), 318, 322);
            // Label and score are read in one call so both come from the same frame; the label
            // shows the rounded score.
            Assert.True(Game.On(() => SceneField<Label>("MyScoreLabel").Text == "Score : " + Math.Round(GameState.GameData.CurrentScore)));
        }

        [Fact]
        public void XJumpsOverAWall()
        {
            StartLevel(new GameData { CurrentLevel = 2 });
            // X is held once the ball passes 80 * 10 - 140 = 660, and ball state 1 must follow at
            // once.
            Game.Until(() => SceneField<Vector2>("MyBallPosition").X > 80 * 10 - 140);
            Game.Hold(Buttons.X);
            Assert.Equal(1, Game.On(() => SceneField<int>("MyBallState")));
            Game.Hold(0);
            // The wait also ends if the play state leaves 1, so a crash into the wall fails the
            // next assertion instead of waiting for a position the ball never reaches.
            Game.Until(() => SceneField<Vector2>("MyBallPosition").X > 80 * 12 || SceneField<int>("MyPlayState") != 1);
            Assert.Equal(1, PlayState);
        }

        [Fact]
        public void TheBallFailsOnEveryKindOfBlockOnSpikesAndInAGapAndTheLevelStartsAgain()
        {
            // Tile ids 4 to 11 are each placed at (6, 5) in a freshly started default level, and
            // every one must stop the ball in play state 4 before it passes 80 * 8.
            for (int block = 4; block <= 11; block++)
            {
                StartLevel(new GameData());
                Game.On(() => SceneField<TmxLayer>("MyLevelLayer").SetTile(6, 5, block));
                Game.Until(() => SceneField<int>("MyPlayState") != 1 || SceneField<Vector2>("MyBallPosition").X > 80 * 8);
                Assert.Equal(4, PlayState);
                // the block's own mask stops the ball within a frame of it overlapping the block by more than TileWidth / 8
                Assert.InRange(Ball.X, 80 * 6 - 40 + 10, 80 * 6 - 40 + 25);
            }

            // Levels 3 and 4 fail on their own. The saved scores 100, 20 and 3 for levels 1 to 3
            // make the label after the restart 100 + 20 = 120 before level 3 and 100 + 20 + 3 =
            // 123 before level 4.
            foreach (int level in new[] { 3, 4 })
            {
                GameData data = new GameData { CurrentLevel = level };
                data.ScoreKeys.AddRange(new[] { "ProgressiveLevel1Score", "ProgressiveLevel2Score", "ProgressiveLevel3Score" });
                data.ScoreValues.AddRange(new[] { 100f, 20f, 3f });
                StartLevel(data);
                float startScore = level == 3 ? 120 : 123;
                Game.Until(() => SceneField<int>("MyPlayState") == 4);
                Game.Frames(10);
                // Ten frames into the failure the ball sprite has grown and begun to fade.
                Assert.True(Game.On(() => SceneField<Sprite>("MyBallSprite").Scale.X) > 1);
                Assert.True(Game.On(() => SceneField<Sprite>("MyBallSprite").Opacity) < 255);
                Game.Until(() => SceneField<Sprite>("MyFailedLogo").Visible);
                Game.Until(() => SceneField<int>("MyPlayState") == 2);
                // After the failed logo the same level starts again at get ready, with the current
                // score back at 0 and the ball at -40.
                Assert.Equal(level, GameState.GameData.CurrentLevel);
                Assert.Equal(0f, GameState.GameData.CurrentScore);
                Assert.Equal("Score : " + startScore, Game.On(() => SceneField<Label>("MyScoreLabel").Text));
                Assert.Equal(-40, Ball.X);
            }
        }

        [Fact]
        public void SignsAndPadsDoWhatTheirCaseSays()
        {
            StartLevel(new GameData { CurrentLevel = 6 });
            // Level 6 ramps the speed multiplier to exactly 2 in ramp state 1 and back to exactly
            // 1 in ramp state 2; these waits compare floats exactly.
            Game.Until(() => SceneField<int>("MyBallSpeedRampState") == 1);
            Game.Until(() => SceneField<float>("MyBallSpeedMultiplier") == 2f);
            Game.Until(() => SceneField<int>("MyBallSpeedRampState") == 2);
            Game.Until(() => SceneField<float>("MyBallSpeedMultiplier") == 1f);

            StartLevel(new GameData { CurrentLevel = 7 });
            // On level 7 the direction turns to 1 between x 1200 and 1360, and the level completes
            // after the ball has rolled back past its start.
            Game.Until(() => SceneField<int>("MyBallMoveDirection") == 1);
            Assert.InRange(Ball.X, 80 * 15, 80 * 17);
            Game.Until(() => SceneField<int>("MyPlayState") == 3);
            Assert.True(Ball.X < -40);

            StartLevel(new GameData { CurrentLevel = 8 });
            // Level 8 starts with direction 1 already, turns to 0 between x 160 and 400, and
            // completes beyond 1600.
            Assert.Equal(1, Game.On(() => SceneField<int>("MyBallMoveDirection")));
            Game.Until(() => SceneField<int>("MyBallMoveDirection") == 0);
            Assert.InRange(Ball.X, 80 * 2, 80 * 5);
            Game.Until(() => SceneField<int>("MyPlayState") == 3);
            Assert.True(Ball.X > 80 * 20);
        }

        [Fact]
        public void CompletingALevelAfterALongJumpStoresItsScoreAndMovesOnWithATokenEveryFifthLevel()
        {
            GameData data = new GameData { CurrentLevel = 5, HighestLevel = 5, TokenCount = 0 };
            StartLevel(data);
            // Ball state 2 is reached between x 480 and 640 on level 5; the score at completion is
            // kept to compare with the stored one.
            Game.Until(() => SceneField<int>("MyBallState") == 2);
            Assert.InRange(Ball.X, 80 * 6, 80 * 8);
            Game.Until(() => SceneField<int>("MyPlayState") == 3);
            float score = GameState.GameData.CurrentScore;
            Assert.True(Visible("MyLevelCompletedLogo"));

            // Completing level 5 raises HighestLevel to 6 and TokenCount from 0 to 1. The score
            // lands in ScoreValues at the index of its key in ScoreKeys, since the two lists are
            // kept in parallel.
            Game.Until(() => GameState.GameData.CurrentLevel == 6 && SceneField<int>("MyPlayState") == 2);
            Assert.Equal(6, GameState.GameData.HighestLevel);
            Assert.Equal(1, GameState.GameData.TokenCount);
            Assert.Equal(score, GameState.GameData.ScoreValues[GameState.GameData.ScoreKeys.IndexOf("ProgressiveLevel5Score")]);
            Assert.Equal("Level : 6", Game.On(() => SceneField<Label>("MyLevelLabel").Text));
            Assert.Equal("Tokens : 1", Game.On(() => SceneField<Label>("MyTokenLabel").Text));
            // The settings are saved as XML, so the new HighestLevel and the score key appear as
            // elements in the file.
            string saved = File.ReadAllText(SaveFile);
            Assert.Contains("<HighestLevel>6</HighestLevel>", saved);
            Assert.Contains("<string>ProgressiveLevel5Score</string>", saved);
        }

        [Fact]
        public void StartPausesAndThePauseBoxGoesBackSpendsATokenOrExits()
        {
            StartLevel(new GameData { TokenCount = 1 });
            // Start pauses at once; after the box has grown to full scale, ten frames leave the
            // ball where it was.
            Game.Press(Buttons.Start);
            Assert.True(Game.On(() => SceneField<bool>("IsPaused")));
            Game.Until(() => SceneField<Sprite>("MyMessageBoxLayer").Scale == Vector2.One);
            float x = Ball.X;
            Game.Frames(10);
            Assert.Equal(x, Ball.X);

            // A second Start resumes and hides the box, and five frames later the ball has moved
            // on; B below also resumes.
            Game.Press(Buttons.Start);
            Game.Until(() => !SceneField<bool>("IsPaused"));
            Assert.False(Visible("MyMessageBoxLayer"));
            Game.Frames(5);
            Assert.True(Ball.X > x);

            Game.Press(Buttons.Start);
            Game.Until(() => SceneField<Sprite>("MyMessageBoxLayer").Scale == Vector2.One);
            Game.Press(Buttons.B);
            Game.Until(() => !SceneField<bool>("IsPaused"));

            Game.Press(Buttons.Start);
            Game.Until(() => SceneField<Sprite>("MyMessageBoxLayer").Scale == Vector2.One);
            // A on the first item opens the yes/no menu, and B backs out to the pause menu with
            // the token untouched. A twice then confirms, spending the token and moving to level
            // 2, saved with TokenCount 0.
            Game.Press(Buttons.A);
            Assert.True(Visible("MyYesNoMenu"));
            Game.Press(Buttons.B);
            Assert.False(Visible("MyYesNoMenu"));
            Assert.True(Visible("MyPauseMenu"));
            Assert.Equal(1, GameState.GameData.TokenCount);
            Game.Press(Buttons.A);
            Game.Press(Buttons.A);
            Assert.Equal(0, GameState.GameData.TokenCount);
            Game.Until(() => GameState.GameData.CurrentLevel == 2 && SceneField<int>("MyPlayState") == 2);
            Assert.Contains("<TokenCount>0</TokenCount>", File.ReadAllText(SaveFile));

            Game.Press(Buttons.Start);
            Game.Until(() => SceneField<Sprite>("MyMessageBoxLayer").Scale == Vector2.One);
            // With no tokens left, the use-token item is dimmed to 128 and A on it opens nothing.
            // The item below opens the yes/no menu, whose A leaves for the menu scene.
            Assert.Equal(128, Game.On(() => SceneField<MenuItem>("MyUseTokenButton").Opacity));
            Game.Press(Buttons.A);
            Assert.False(Visible("MyYesNoMenu"));
            Game.Press(Buttons.DPadDown);
            Game.Press(Buttons.A);
            Assert.True(Visible("MyYesNoMenu"));
            Game.Press(Buttons.A);
            Game.Until(() => Director.CurrentScene is MenuScene);
        }

        [Fact]
        public void TheTrialShowsThePurchaseHintAndStopsAfterLevelTen()
        {
            // The shared game starts in trial mode, and this test relies on it.
            Assert.True(Guide.IsTrialMode);
            StartLevel(new GameData { CurrentLevel = 10, HighestLevel = 10 });
            Assert.True(Visible("MyPurchaseText"));
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            // Console output is captured around the Y press and restored in finally so later
            // output still reaches the console; the press writes a message and leaves trial mode
            // on.
            Console.SetOut(output);
            try
            {
                Game.Press(Buttons.Y);
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("stand-in", output.ToString());
            Assert.True(Guide.IsTrialMode);

            // Level 10 is the last the trial plays: finishing it reaches play state 7 with the
            // free-completed image and HighestLevel 11.
            Game.Until(() => SceneField<int>("MyPlayState") == 7);
            Assert.True(Visible("MyFreeCompletedImage"));
            Assert.Equal(11, GameState.GameData.HighestLevel);
            Game.Press(Buttons.A);
            Game.Until(() => Director.CurrentScene is MenuScene);

            // Opening level 11 directly goes to state 7 within five frames instead of getting
            // ready.
            OpenLevel(new GameData { CurrentLevel = 11, HighestLevel = 11 });
            Game.Frames(5);
            Assert.Equal(7, PlayState);
            Assert.True(Visible("MyFreeCompletedImage"));
        }

        [Fact]
        public void FinishingAPacksLastLevelAsAPaidPlayerUnlocksTheNextPack()
        {
            // Trial mode is switched off here and restored in finally, since the other tests share
            // the game and expect it on.
            Guide.IsTrialMode = false;
            try
            {
                // Level 3 is pack 2's last, as the menu's level screen also stops at 3. The stored
                // 10 and 20 for its levels 1 and 2 make the total 30 plus the current score.
                GameData data = new GameData { LevelPack = 2, HighestLevel = 13, CurrentLevel2 = 3, HighestLevel2 = 3 };
                data.ScoreKeys.AddRange(new[] { "ProgressiveLevel1Score2", "ProgressiveLevel2Score2" });
                data.ScoreValues.AddRange(new[] { 10f, 20f });
                StartLevel(data);
                Assert.False(Visible("MyPurchaseText"));
                Game.Until(() => SceneField<int>("MyPlayState") == 5);
                Assert.True(Visible("MyGameCompletedImage"));
                Assert.True(GameState.IsExperienceUnlocked());
                Assert.Equal(30 + GameState.GameData.CurrentScore, GameState.GetTotalScore());

                // A waits until the fade layer has no actions left. The message it then shows
                // names 'Experience' before the game returns to the menu.
                Game.Until(() => SceneField<LayerColor>("MyFadeLayer").Actions.Count == 0);
                Game.Press(Buttons.A);
                Assert.True(Visible("MyMessageBoxLayer"));
                Assert.Contains("'Experience'", Game.On(() => SceneField<Label>("MyPauseMessageLabel").Text));
                Game.Until(() => Director.CurrentScene is MenuScene, 10);

                // Through the menu: start, Play, then two steps up to the now fully opaque
                // Experience item open GameScene on pack 3 at level 1.
                Game.PressStart();
                Game.Until(() => SceneField<Layer>("MyMainMenuLayer").Actions.Count == 0);
                Game.Press(Buttons.A);
                Game.Until(() => SceneField<Layer>("MyLevelPackLayer").Actions.Count == 0);
                Assert.Equal(255, Game.On(() => SceneField<MenuItem>("MyExperienceButton").Opacity));
                Game.Press(Buttons.DPadUp);
                Game.Press(Buttons.DPadUp);
                Game.Press(Buttons.A);
                Game.Until(() => Director.CurrentScene is GameScene, 10);
                Assert.Equal(3, GameState.GameData.LevelPack);
                Assert.Equal("Level : 1", Game.On(() => SceneField<Label>("MyLevelLabel").Text));
            }
            finally
            {
                Guide.IsTrialMode = true;
            }
        }
    }
}
