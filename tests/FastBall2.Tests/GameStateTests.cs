/*
 * Exercises GameState on the live game shared by the "Game" test collection. One test writes
 * settings through player three's PlayerSaveDevice, clears them and reads them back. The other
 * fills per-level scores and checks the sums for level packs one and two.
 */
using System.IO;
using EasyStorage;
using FastBall2_XBox360;
using Microsoft.Xna.Framework;
using Xunit;

namespace FastBall2.Tests
{
    [Collection("Game")]
    public class GameStateTests
    {
        private readonly GameFixture Game;

        public GameStateTests(GameFixture game)
        {
            Game = game;
        }

        [Fact]
        public void SettingsAreSavedThroughThePlayersSaveDeviceAndLoadedBack()
        {
            Game.On(() =>
            {
                PlayerSaveDevice device = new PlayerSaveDevice(PlayerIndex.Three);
                GameState.SetSaveDevice(device);
                // The device is prompted before SaveSettings writes through it, and the file that
                // write leaves is checked at the end of the test.
                device.PromptForDevice();
                GameState.GameData = new GameData { CurrentTheme = "Futuristic", PlayMusic = false, GameDifficulty = 272f, HighestLevel = 7 };
                GameState.GameData.ScoreKeys.Add("ProgressiveLevel1Score");
                GameState.GameData.ScoreValues.Add(42f);
                GameState.SaveSettings();

                // A fresh GameData before LoadSettings means every asserted value can only have
                // come from the file.
                GameState.GameData = new GameData();
                GameState.LoadSettings();
                // Detaching the device keeps later tests on the shared game from using this
                // player's storage.
                GameState.SetSaveDevice(null);

                Assert.Equal("Futuristic", GameState.GameData.CurrentTheme);
                Assert.False(GameState.GameData.PlayMusic);
                Assert.Equal(272f, GameState.GameData.GameDifficulty);
                Assert.Equal(7, GameState.GameData.HighestLevel);
                Assert.Equal(new[] { 42f }, GameState.GameData.ScoreValues);
            });
            Assert.True(File.Exists(Path.Combine(GameFixture.UserDataFolder, "EasyStorage", "PlayerThree", "FastBall2Container", "Settings.sav")));
        }

        [Fact]
        public void LevelScoresAreSummedPerPack()
        {
            Game.On(() =>
            {
                // Starts from no save device and empty GameData, whatever an earlier test on the
                // shared game left behind.
                GameState.SetSaveDevice(null);
                GameState.GameData = new GameData();
                for (int level = 1; level <= GameState.GameData.TotalLevelCount; level++)
                {
                    GameState.GameData.CurrentLevel = level;
                    GameState.GameData.CurrentScore = level * 10;
                    GameState.SetCurrentLevelScore();
                }
                // Level 1 is scored a second time with 15; the total below shows it replaces the
                // earlier 10 instead of adding to it.
                GameState.GameData.CurrentLevel = 1;
                GameState.GameData.CurrentScore = 15;
                GameState.SetCurrentLevelScore();

                GameState.GameData.LevelPack = 2;
                GameState.GameData.CurrentLevel2 = 2;
                GameState.GameData.CurrentScore = 5;
                GameState.SetCurrentLevelScore();
                // Pack 2 sums only its own scores: its level 2 holds 5 and no level lies before
                // it, so the results are 0 and 5.
                Assert.Equal(0f, GameState.GetScoreTillCurrentLevel());
                Assert.Equal(5f, GameState.GetTotalScore());

                GameState.GameData.LevelPack = 1;
                GameState.GameData.CurrentLevel = 4;
                // Before level 4 of pack 1 come levels 1 to 3, so 15 + 20 + 30 = 65. The total 785
                // is 10 + 20 + ... + 120 = 780 with level 1's 10 replaced by 15, which matches
                // twelve levels in the loop.
                Assert.Equal(15f + 20 + 30, GameState.GetScoreTillCurrentLevel());
                Assert.Equal(785f, GameState.GetTotalScore());
            });
        }
    }
}
