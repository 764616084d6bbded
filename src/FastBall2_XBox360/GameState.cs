/*
 * Holds the game's single GameData instance and saves or loads it as XML through an EasyStorage
 * save device, keeping per-level scores in it as parallel key and value lists. SetSaveDevice swaps
 * which device is registered as a game component and which device's events are handled.
 * SaveSettings and LoadSettings do nothing until a device is set and ready. The score helpers
 * build keys from the active level pack and a level number, store the current score under the
 * current level's key and then save, and sum stored scores over earlier or all levels. The unlock
 * checks compare the highest level reached with a pack's level count.
 */
using Draterio.Xna;
using Draterio.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Draterio.Xna.Framework.Tmx;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using EasyStorage;
using System.Xml.Serialization;

namespace FastBall2_XBox360
{
    public static class GameState
    {
        /// <summary>
        /// LoadSettings replaces this whole object, so a reference cached elsewhere goes stale
        /// after a load.
        /// </summary>
        public static GameData GameData = new GameData();
        public static PlayerSaveDevice SaveDevice = null;

        /// <summary>
        /// The old device is unhooked before the new one is stored, so no device stays registered
        /// or handled twice; passing null leaves saving and loading disabled.
        /// </summary>
        public static void SetSaveDevice(PlayerSaveDevice saveDevice)
        {
            if (SaveDevice != null)
            {
                Director.Game.Components.Remove(SaveDevice);
                SaveDevice.DeviceSelectorCanceled -= SaveDevice_DeviceSelectorCanceled;
                SaveDevice.DeviceDisconnected -= SaveDevice_DeviceDisconnected;
            }

            SaveDevice = saveDevice;

            if (saveDevice != null)
            {
                Director.Game.Components.Add(SaveDevice);
                SaveDevice.DeviceSelectorCanceled += SaveDevice_DeviceSelectorCanceled;
                SaveDevice.DeviceDisconnected += SaveDevice_DeviceDisconnected;
            }

        }

        /// <summary>
        /// A cancelled device selection is answered with the Force response instead of being left
        /// at its default.
        /// </summary>
        private static void SaveDevice_DeviceSelectorCanceled(object sender, SaveDeviceEventArgs e)
        {
            e.Response = SaveDeviceEventResponse.Force;
        }

        private static void SaveDevice_DeviceDisconnected(object sender, SaveDeviceEventArgs e)
        {
            // The device is detached first, so SaveDevice is null and later saves and loads are
            // skipped until a new device is set.
            SetSaveDevice(null);
            e.Response = SaveDeviceEventResponse.Force;
        }

        public static void SaveSettings()
        {
            if (SaveDevice != null)
            {
                if (SaveDevice.IsReady)
                {
                    try
                    {

                        XmlSerializer mySerializer = new XmlSerializer(typeof(GameData));
                        // The container and file names must match those in LoadSettings, or a load
                        // reads a different file from the one that was saved.
                        SaveDevice.Save("FastBall2Container", "Settings.sav", stream =>
                        {
                            mySerializer.Serialize(stream, GameData);
                        });
                    }
                    catch
                    {
                        // Any save exception is swallowed and the in-memory GameData stays as it
                        // was.
                        Director.Game.ResetElapsedTime();
                    }
                }
                    
            }
            
        }

        public static void LoadSettings()
        {
            if (SaveDevice != null)
            {
                if (SaveDevice.IsReady )
                {
                    try
                    {

                        XmlSerializer mySerializer = new XmlSerializer(typeof(GameData));

                        SaveDevice.Load("FastBall2Container", "Settings.sav", stream =>
                        {

                            // The deserialized object replaces GameData outright rather than
                            // merging into it.
                            GameData = (GameData)mySerializer.Deserialize(stream);

                        });

                    }
                    catch
                    {
                        // Any exception from loading or deserializing resets every setting and
                        // score to a fresh GameData.
                        GameData= new GameData();
                    }
                }
            }
            
        }

        /// <summary>
        /// ScoreValues[i] belongs to ScoreKeys[i], and only the first matching key counts. A key
        /// that is not found gives 0, so unplayed levels add nothing to the sums.
        /// </summary>
        private static float GetScoreValue(string scoreKey)
        {
            float result = 0;
            for (int i = 0; i < GameData.ScoreKeys.Count; i++)
            {
                if (GameData.ScoreKeys[i] == scoreKey)
                {
                    result = GameData.ScoreValues[i];
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// The first matching entry is overwritten. Otherwise key and value are appended together,
        /// which keeps both lists the same length.
        /// </summary>
        private static void SetScoreValue(string scoreKey, float scoreValue)
        {
            bool isFound = false;
            for (int i = 0; i < GameData.ScoreKeys.Count; i++)
            {
                if (GameData.ScoreKeys[i] == scoreKey)
                {
                    GameData.ScoreValues[i] = scoreValue;
                    isFound = true;
                    break;
                }
            }
            if (!isFound)
            {
                GameData.ScoreKeys.Add(scoreKey);
                GameData.ScoreValues.Add(scoreValue);
            }

        }

        /// <summary>
        /// Sums only the levels before the current one in the active pack. For example, with pack 2
        /// and CurrentLevel2 = 4, it adds ProgressiveLevel1Score2 through ProgressiveLevel3Score2.
        /// Level 1, or a pack outside 1 to 3, gives 0.
        /// </summary>
        public static float GetScoreTillCurrentLevel()
        {
            float result = 0;

            switch (GameData.LevelPack)
            {
                case 1:
                    for (int i = 1; i < GameData.CurrentLevel; i++)
                    {
                        result += GetScoreValue("ProgressiveLevel" + i.ToString() + "Score");
                    }
                    break;
                case 2:
                    for (int i = 1; i < GameData.CurrentLevel2; i++)
                    {
                        result += GetScoreValue("ProgressiveLevel" + i.ToString() + "Score2");
                    }
                    break;
                case 3:
                    for (int i = 1; i < GameData.CurrentLevel3; i++)
                    {
                        result += GetScoreValue("ProgressiveLevel" + i.ToString() + "Score3");
                    }
                    break;
                default:
                    break;
            }
            
            return result;
        }

        /// <summary>
        /// Uses the same keys but runs up to and including the pack's total level count, so it
        /// counts every level whether played or not.
        /// </summary>
        public static float GetTotalScore()
        {
            float result = 0;
            switch(GameData.LevelPack)
            {
                case 1:
                    for (int i = 1; i<=GameData.TotalLevelCount; i++)
                {
                    result += GetScoreValue("ProgressiveLevel" + i.ToString() + "Score");
                }
                    break;
                case 2:
                    for (int i = 1; i <= GameData.TotalLevelCount2; i++)
                    {
                        result += GetScoreValue("ProgressiveLevel" + i.ToString() + "Score2");
                    }
                    break;
                case 3:
                    for (int i = 1; i <= GameData.TotalLevelCount3; i++)
                    {
                        result += GetScoreValue("ProgressiveLevel" + i.ToString() + "Score3");
                    }
                    break;
                default:
                    break;
            }
            
            return result;
        }

        /// <summary>
        /// The key comes from the active pack's current level, and every call ends with a save
        /// attempt.
        /// </summary>
        public static void SetCurrentLevelScore()
        {

            switch (GameData.LevelPack)
            {
                case 1:
                    SetScoreValue("ProgressiveLevel" + GameData.CurrentLevel.ToString() + "Score", GameData.CurrentScore);
                    break;
                case 2:
                    SetScoreValue("ProgressiveLevel" + GameData.CurrentLevel2.ToString() + "Score2", GameData.CurrentScore);
                    break;
                case 3:
                    SetScoreValue("ProgressiveLevel" + GameData.CurrentLevel3.ToString() + "Score3", GameData.CurrentScore);
                    break;
                default:
                    break;
            }
            
            SaveSettings();
        }

        /// <summary>
        /// This is true only when HighestLevel is strictly greater than TotalLevelCount. For
        /// example, with 20 levels, HighestLevel 21 unlocks it and 20 does not.
        /// </summary>
        public static bool IsEvolutionUnlocked()
        {
            if (GameData.HighestLevel > GameData.TotalLevelCount)
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// This applies the same strict test to the pack 2 fields, HighestLevel2 and
        /// TotalLevelCount2.
        /// </summary>
        public static bool IsExperienceUnlocked()
        {
            if (GameData.HighestLevel2 > GameData.TotalLevelCount2)
            {
                return true;
            }
            else
            {
                return false;
            }

        }

    }

}
