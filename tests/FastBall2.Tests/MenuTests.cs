/*
 * Drives MenuScene through the shared test game with simulated controller input, checking
 * visibility, focus and GameData after each step. OpenMenu recreates a fresh program start: no
 * signed-in gamer, no save device and a save file holding only the given data, then waits for the
 * start screen. PressStart and Press follow each input with WaitForMoves, so assertions run only
 * after the menu's transitions have settled. The tests cover the splash, signing in and loading
 * settings, focus and clicking, the settings, credits, statistics and help screens, and choosing a
 * pack and level.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Draterio.Xna.Framework;
using Draterio.Xna.Framework.Menu;
using Draterio.Xna.Framework.Scenes;
using EasyStorage;
using FastBall2_XBox360;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;
using static FastBall2.Tests.GameFixture;

namespace FastBall2.Tests
{
    [Collection("Game")]
    public class MenuTests
    {
        private readonly GameFixture Game;

        public MenuTests(GameFixture game)
        {
            Game = game;
        }

        private MenuScene Scene
        {
            get { return (MenuScene)Director.CurrentScene; }
        }

        /// <summary>
        /// A new start of the menu, as after a start of the program: nobody signed in, no save device,
        /// the save file holding the given data (none when null).
        /// </summary>
        private void OpenMenu(GameData saved)
        {
            Game.Hold(0);
            Game.On(() =>
            {
                // Emptying this named field of Gamer.SignedInGamers signs everybody out, so the
                // start screen's sign-in is checked from scratch.
                Field<Dictionary<PlayerIndex, SignedInGamer>>(Gamer.SignedInGamers, "MyGamers").Clear();
                GameState.SetSaveDevice(null);
                // The file is deleted even when no data is given, so nothing from an earlier test
                // can be loaded.
                if (File.Exists(SaveFile))
                {
                    File.Delete(SaveFile);
                }
                if (saved != null)
                {
                    PlayerSaveDevice device = new PlayerSaveDevice(PlayerIndex.One);
                    GameState.SetSaveDevice(device);
                    device.PromptForDevice();
                    GameState.GameData = saved;
                    GameState.SaveSettings();
                    // The data is written through player one's device and the device dropped
                    // again. GameData is then reset, so the menu sees the saved values only by
                    // loading them.
                    GameState.SetSaveDevice(null);
                }
                GameState.GameData = new GameData();
                Director.ReplaceScene(typeof(MenuScene));
            });
            Game.Until(() => Director.CurrentScene is MenuScene && Field<bool>(Director.CurrentScene, "IsStartShowing"));
        }

        /// <summary>
        /// Presses A on the start screen and waits for the main menu to be in place.
        /// </summary>
        private void PressStart()
        {
            Game.PressStart();
            WaitForMoves();
        }

        private void WaitForMoves()
        {
            // Repeat-forever actions never finish, so the menu counts as settled once only those
            // are left; two more frames follow.
            Game.Until(() => Draterio.Xna.Framework.Actions.ActionManager.Actions.TrueForAll(action => action is Draterio.Xna.Framework.Actions.ActionRepeatForever));
            Game.Frames(2);
        }

        private void Press(Buttons buttons, Vector2 stick = default(Vector2))
        {
            Game.Press(buttons, stick);
            WaitForMoves();
        }

        private MenuItem Focused
        {
            // The focused item is the menu manager's current item, which the D-pad and the stick
            // move.
            get { return Game.On(() => XBoxMenuManager.CurrentItem.MenuItem); }
        }

        private bool Visible(string name)
        {
            return Game.On(() => SceneField<Node>(name).Visible);
        }

        [Fact]
        public void StartShowsTheSplashThenTheMenuWithTheBallRollingIn()
        {
            // The viewport is 1280 by 720, the size the screen positions in these tests build on.
            Assert.Equal(new Point(1280, 720), Game.On(() => new Point(Director.Game.GraphicsDevice.Viewport.Width, Director.Game.GraphicsDevice.Viewport.Height)));
            Game.On(() => Director.ReplaceScene(typeof(SplashScene)));
            Game.Until(() => Director.CurrentScene is SplashScene);
            Game.Until(() => Director.CurrentScene is MenuScene, 10);
            Assert.True(Game.On(() => SceneField<Sprite>("MyMenuBall").Position.X < 0));
            // The menu ball rolls in from left of the screen and stops exactly at 1280 * 5.5 / 8 =
            // 880.
            Game.Until(() => SceneField<Sprite>("MyMenuBall").Position.X == 1280 * 5.5f / 8, 10);
            Assert.True(Visible("MyStartText"));
            Assert.False(Visible("MySelectText"));
        }

        [Fact]
        public void AOnTheStartScreenSignsInLoadsTheSettingsAndMovesTheMainMenuIn()
        {
            GameData saved = new GameData { HighestLevel = 4, TokenCount = 3 };
            OpenMenu(saved);
            // Before the start press nobody is signed in. The press signs player one in, readies
            // the save device and loads HighestLevel 4 and TokenCount 3 from the file.
            Assert.Null(Gamer.SignedInGamers[PlayerIndex.One]);

            PressStart();
            Assert.NotNull(Gamer.SignedInGamers[PlayerIndex.One]);
            Assert.True(GameState.SaveDevice.IsReady);
            Assert.Equal(4, GameState.GameData.HighestLevel);
            Assert.Equal(3, GameState.GameData.TokenCount);
            // Once moved in, the main menu layer sits at the origin and the start text is gone.
            Assert.Equal(Vector2.Zero, Game.On(() => SceneField<Layer>("MyMainMenuLayer").Position));
            Assert.False(Visible("MyStartText"));
            Assert.True(Visible("MyPurchaseText"));

            // the released A clicked nothing: Play shows its normal image and the level pack screen stays away
            Game.Frames(30);
            Assert.Same(SceneField<MenuItem>("MyPlayButton"), Focused);
            Assert.False(SceneField<MenuItem>("MyPlayButton").Selected);
            Assert.False(Visible("MyLevelPackLayer"));
        }

        [Fact]
        public void FocusMovesWithTheDPadAndTheStickAndButtonsClick()
        {
            OpenMenu(null);
            PressStart();
            Assert.Same(SceneField<MenuItem>("MyPlayButton"), Focused);

            // From Play, up moves to Options and the stick pushed right moves to Help. Ten frames
            // later Help's scale differs from one, so the focused item is animated.
            Press(Buttons.DPadUp);
            Assert.Same(SceneField<MenuItem>("MyOptionsButton"), Focused);
            Press(0, new Vector2(1, 0));
            MenuItem help = SceneField<MenuItem>("MyHelpButton");
            Assert.Same(help, Focused);
            Game.Frames(10);
            Assert.NotEqual(Vector2.One, Game.On(() => help.Scale));

            // Holding A only marks Help selected. The click comes on release, which hides the main
            // menu and shows the help menu.
            Game.Hold(Buttons.A);
            Assert.True(help.Selected);
            Game.Hold(0);
            WaitForMoves();
            Assert.False(help.Selected);
            Assert.True(Visible("MyHelpMenu"));
            Assert.False(Visible("MyMainMenuLayer"));

            // B goes back, and focus returns to the item that opened the screen.
            Press(Buttons.B);
            Assert.False(Visible("MyHelpMenu"));
            Assert.True(Visible("MyMainMenuLayer"));
            Assert.Same(help, Focused);
        }

        [Fact]
        public void SettingsChangeAndSaveGameDataAndANewThemeRebuildsTheMenu()
        {
            OpenMenu(null);
            PressStart();
            // Up, A and A open Options and then its settings screen, where focus starts on the
            // back item.
            Press(Buttons.DPadUp);
            Press(Buttons.A);
            Press(Buttons.A);
            Assert.True(Visible("MySettingsLayer"));
            Assert.Same(SceneField<MenuItem>("MySettingsBackButton"), Focused);

            Press(Buttons.DPadDown);
            // Each A on the music toggle flips PlayMusic, saves it at once and stops or starts the
            // media player with it.
            Press(Buttons.A);
            Assert.False(GameState.GameData.PlayMusic);
            Assert.Contains("<PlayMusic>false</PlayMusic>", File.ReadAllText(SaveFile));
            Assert.NotEqual(MediaState.Playing, Game.On(() => MediaPlayer.State));
            Press(Buttons.A);
            Assert.True(GameState.GameData.PlayMusic);
            Assert.Equal(MediaState.Playing, Game.On(() => MediaPlayer.State));

            Press(Buttons.DPadLeft);
            Assert.Same(SceneField<MenuItem>("MyDifficultyToggle"), Focused);
            // Each A on the difficulty toggle steps GameDifficulty, here to 272 and then 208, and
            // saves it.
            Press(Buttons.A);
            Assert.Equal(272f, GameState.GameData.GameDifficulty);
            Press(Buttons.A);
            Assert.Equal(208f, GameState.GameData.GameDifficulty);
            Assert.Contains("<GameDifficulty>208</GameDifficulty>", File.ReadAllText(SaveFile));

            Press(Buttons.DPadDown);
            Press(Buttons.A);
            Assert.Equal("Futuristic", GameState.GameData.CurrentTheme);
            // After the theme changes, B leaves settings and a new MenuScene replaces the old one,
            // so the wait compares against the scene kept here. The new scene uses the Futuristic
            // background and theme toggle index 1.
            MenuScene before = Scene;
            Press(Buttons.B);
            Game.Until(() => Director.CurrentScene != before);
            Assert.Equal("FuturisticMenuBackground", Game.On(() => Field<Texture2D>(SceneField<Sprite>("MyMenuBackground"), "MyTexture2D").Name));
            Assert.Equal(1, Game.On(() => SceneField<MenuItemToggle>("MyThemeToggle").SelectedIndex));
        }

        [Fact]
        public void CreditsAndStatisticsShowAndReturnToOptions()
        {
            GameData saved = new GameData();
            // Keys without a suffix count toward Beginning and keys ending in Score2 toward
            // Evolution. The statistics therefore show 100 + 250 = 350, then 70, and 0 for
            // Experience, which has no keys.
            saved.ScoreKeys.AddRange(new[] { "ProgressiveLevel1Score", "ProgressiveLevel12Score", "ProgressiveLevel3Score2" });
            saved.ScoreValues.AddRange(new[] { 100f, 250f, 70f });
            OpenMenu(saved);
            PressStart();
            Press(Buttons.DPadUp);
            Press(Buttons.A);

            // In Options, one step down and A open the credits; A closes them with focus back on
            // the credits item.
            Press(Buttons.DPadDown);
            Press(Buttons.A);
            Assert.True(Visible("MyCreditsText"));
            Assert.False(Visible("MyOptionsMenu"));
            Press(Buttons.A);
            Assert.False(Visible("MyCreditsText"));
            Assert.True(Visible("MyOptionsMenu"));
            Assert.Same(SceneField<MenuItem>("MyCreditsButton"), Focused);

            // The next item down opens the statistics, which B closes.
            Press(Buttons.DPadDown);
            Press(Buttons.A);
            Assert.True(Visible("MyStatisticsText"));
            string statistics = Game.On(() => SceneField<Label>("MyStatisticsText").Text);
            Assert.Contains("Beginning Hi Score : 350", statistics);
            Assert.Contains("Evolution Hi Score : 70", statistics);
            Assert.Contains("Experience Hi Score : 0", statistics);
            Press(Buttons.B);
            Assert.False(Visible("MyStatisticsText"));
            Assert.True(Visible("MyOptionsMenu"));
        }

        [Fact]
        public void HelpShowsTheInstructionsAndTheMoreGamesMessage()
        {
            OpenMenu(null);
            PressStart();
            // Right from Play reaches Help; A opens it and A again shows the instructions image.
            Press(Buttons.DPadRight);
            Press(Buttons.A);
            Press(Buttons.A);
            Assert.True(Visible("MyInstructionsImage"));
            Press(Buttons.B);
            Assert.False(Visible("MyInstructionsImage"));
            Assert.True(Visible("MyHelpMenu"));

            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            // Console output is redirected around the more-games press and restored in finally, so
            // the message it writes can be checked and later output still reaches the console.
            Console.SetOut(output);
            try
            {
                Press(Buttons.DPadDown);
                Press(Buttons.A);
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("Coming Soon!", output.ToString());
        }

        [Fact]
        public void PlayOnAFirstRunFadesStraightIntoTheGame()
        {
            // With no saved data, a single Play press leads to GameScene at level 1.
            OpenMenu(null);
            PressStart();
            Press(Buttons.A);
            Game.Until(() => Director.CurrentScene is GameScene, 10);
            Assert.Equal(1, GameState.GameData.CurrentLevel);
        }

        [Fact]
        public void PlayOffersTheUnlockedPacksAndTheLevelsReached()
        {
            // HighestLevel 3 leaves Evolution and Experience dimmed to 128 on the pack screen.
            OpenMenu(new GameData { HighestLevel = 3 });
            PressStart();
            Press(Buttons.A);
            Assert.True(Visible("MyLevelPackLayer"));
            Assert.Equal(128, SceneField<MenuItem>("MyEvolutionButton").Opacity);
            Assert.Equal(128, SceneField<MenuItem>("MyExperienceButton").Opacity);

            // Choosing this pack sets LevelPack 1 while the pack screen stays up. The next
            // selection up opens the level screen at "01" with decrease dimmed.
            Press(Buttons.DPadDown);
            Press(Buttons.A);
            Assert.Equal(1, GameState.GameData.LevelPack);
            Assert.True(Visible("MyLevelPackLayer"));
            Assert.False(Visible("MyPlayLayer"));

            Press(Buttons.DPadUp);
            Press(Buttons.A);
            Assert.True(Visible("MyPlayLayer"));
            Label levelNumber = SceneField<Label>("MyLevelNoLabel");
            Assert.Equal("01", levelNumber.Text);
            Assert.Equal(128, SceneField<MenuItem>("MyDecreaseButton").Opacity);

            Press(Buttons.DPadUp);
            Press(Buttons.DPadRight);
            // Increase stops at HighestLevel: three presses reach only "03" and dim it. Three
            // decreases return to "01", where CurrentLevel reads 1.
            for (int i = 0; i < 3; i++)
            {
                Press(Buttons.A);
            }
            Assert.Equal("03", levelNumber.Text);
            Assert.Equal(128, SceneField<MenuItem>("MyIncreaseButton").Opacity);
            Press(Buttons.DPadLeft);
            for (int i = 0; i < 3; i++)
            {
                Press(Buttons.A);
            }
            Assert.Equal("01", levelNumber.Text);
            Assert.Equal(1, GameState.GameData.CurrentLevel);
            Press(Buttons.DPadRight);
            Press(Buttons.A);

            // Playing from "02" sets CurrentLevel 2 and saves it before GameScene opens.
            Press(Buttons.DPadDown);
            Press(Buttons.A);
            Game.Until(() => Director.CurrentScene is GameScene, 10);
            Assert.Equal(2, GameState.GameData.CurrentLevel);
            Assert.Contains("<CurrentLevel>2</CurrentLevel>", File.ReadAllText(SaveFile));
        }

        [Fact]
        public void TheLevelScreenStopsAtThePacksLevelCount()
        {
            // HighestLevel 13 unlocks Evolution. Pack 2 opens at CurrentLevel2 "02" and stops at
            // "03" though HighestLevel2 is 5, so the pack's own level count caps the screen.
            OpenMenu(new GameData { HighestLevel = 13, HighestLevel2 = 5, CurrentLevel2 = 2 });
            PressStart();
            Press(Buttons.A);
            Assert.Equal(255, SceneField<MenuItem>("MyEvolutionButton").Opacity);
            Press(Buttons.DPadDown);
            Press(Buttons.A);
            Assert.Equal(2, GameState.GameData.LevelPack);
            Assert.Equal("02", SceneField<Label>("MyLevelNoLabel").Text);
            Press(Buttons.DPadUp);
            Press(Buttons.DPadRight);
            Press(Buttons.A);
            Press(Buttons.A);
            Assert.Equal("03", SceneField<Label>("MyLevelNoLabel").Text);
            Assert.Equal(128, SceneField<MenuItem>("MyIncreaseButton").Opacity);
        }

        [Fact]
        public void SavedSettingsAndTheLevelReachedShowAfterARestart()
        {
            // Theme, music and difficulty saved beforehand come back on the start press: the
            // Futuristic background, music toggle index 1 with the player not playing, and
            // difficulty 272 at index 2.
            OpenMenu(new GameData { CurrentTheme = "Futuristic", PlayMusic = false, GameDifficulty = 272f, HighestLevel = 4, CurrentLevel = 4 });
            PressStart();
            Assert.Equal("FuturisticMenuBackground", Game.On(() => Field<Texture2D>(SceneField<Sprite>("MyMenuBackground"), "MyTexture2D").Name));
            Assert.Equal(1, Game.On(() => SceneField<MenuItemToggle>("MyMusicYesNoToggle").SelectedIndex));
            Assert.Equal(2, Game.On(() => SceneField<MenuItemToggle>("MyDifficultyToggle").SelectedIndex));
            Assert.NotEqual(MediaState.Playing, Game.On(() => MediaPlayer.State));

            // Two A presses later the level label shows the saved CurrentLevel as "04".
            Press(Buttons.A);
            Press(Buttons.A);
            Assert.Equal("04", SceneField<Label>("MyLevelNoLabel").Text);
        }
    }
}
