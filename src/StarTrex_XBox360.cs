using System;
using System.Linq;
using Draterio.Xna;
using Draterio.Xna.Framework;
using Microsoft.Xna.Framework;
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
        public static GameData GameData = new GameData();
        public static PlayerSaveDevice SaveDevice = null;

        public static void SetSaveDevice(PlayerSaveDevice saveDevice)
        {
            if (SaveDevice != null)
            {
                Director.Game.Components.Remove(SaveDevice);
                SaveDevice.DeviceSelectorCanceled -= (s, e) => { e.Response = SaveDeviceEventResponse.Force; };
                SaveDevice.DeviceDisconnected -= (s, e) =>
                {
                    SetSaveDevice(null);
                    e.Response = SaveDeviceEventResponse.Force;
                };
            }

            SaveDevice = saveDevice;

            if (saveDevice != null)
            {
                Director.Game.Components.Add(SaveDevice);
                SaveDevice.DeviceSelectorCanceled += (s, e) =>
                {
                    e.Response = SaveDeviceEventResponse.Force;
                };
                SaveDevice.DeviceDisconnected += (s, e) =>
                {
                    SetSaveDevice(null);
                    e.Response = SaveDeviceEventResponse.Force;
                };
            }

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
                        SaveDevice.Save("FastBall2Container", "Settings.sav", stream =>
                        {
                            mySerializer.Serialize(stream, GameData);
                        });
                    }
                    catch
                    {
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

                            GameData = (GameData)mySerializer.Deserialize(stream);

                        });

                    }
                    catch
                    {
                        GameData= new GameData();
                    }
                }
            }
            
        }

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

namespace Draterio.Xna.Framework.Tmx
{
    public class TmxLayer : Layer
    {
        public string Name { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        int[,] MyTileList;
        Sprite[,] MySpriteList;
        TmxMap MyTmxMap;
        TmxTileSet MyTileSet;

        public TmxLayer(string name, int width, int height)
        {
            Name = name;
            Width = width;
            Height = height;
            MyTileList = new int[Width, Height];
            MySpriteList = new Sprite[Width, Height];
        }

        public void LoadData(int[] layerData, TmxMap tmxMap)
        {
            MyTmxMap = tmxMap;
            MyTileSet = tmxMap.TileSets.Values.ElementAt(0);
            int i = 0, j = 0;
            for (int k = 0; k < layerData.Length; k++)
            {
                MyTileList[i, j] = layerData[k];
                UpdateTileSprite(layerData[k], i, j);
                i++;
                if (i == this.Width)
                {
                    j++;
                    i = 0;
                }
            }
        }

        public int GetTile(int x, int y)
        {
            return MyTileList[x, y];
        }

        public void SetTile(int x, int y, int tileNo)
        {
            MyTileList[x, y] = tileNo;
            UpdateTileSprite(tileNo, x, y);
        }

        public Sprite GetTileSprite(int x, int y)
        {
            return MySpriteList[x, y];
        }

        private Rectangle GetTileRectangle(int tileNo, TmxTileSet tileSet)
        {
            int i = 1, j = 1;
            int rowCount = tileSet.Texture.Width / tileSet.TileWidth;
            while (tileNo > rowCount)
            {
                tileNo -= rowCount;
                j++;
            }
            i = tileNo;
            return new Rectangle((i - 1) * tileSet.TileWidth, (j - 1) * tileSet.TileHeight, tileSet.TileWidth, tileSet.TileHeight);
        }

        private void UpdateTileSprite(int tileNo, int x, int y)
        {
            if (tileNo < MyTileSet.FirstGId)
            {
                if (MySpriteList[x, y] != null)
                    MySpriteList[x, y] = null;
                return;
            }
            Sprite tileSprite = null;
            if (MySpriteList[x, y] != null)
            {
                tileSprite = MySpriteList[x, y];
                tileSprite.TextureRectangle = GetTileRectangle(tileNo, MyTileSet);
            }
            else
            {
                tileSprite = new Sprite(MyTileSet.Texture, GetTileRectangle(tileNo, MyTileSet));
                tileSprite.Position = new Vector2(x * MyTmxMap.TileWidth + tileSprite.TextureRectangle.Value.Width * tileSprite.Origin.X, y * MyTmxMap.TileHeight + tileSprite.TextureRectangle.Value.Height * tileSprite.Origin.Y);
                MySpriteList[x, y] = tileSprite;
            }
        }

        public override void Draw(GameTime gameTime, Transformation transform)
        {
            int minWidth = Convert.ToInt32((-transform.Position.X - MyTmxMap.TileWidth) / MyTmxMap.TileWidth);
            int maxWidth = Convert.ToInt32((Director.Game.GraphicsDevice.Viewport.Width + (-transform.Position.X + MyTmxMap.TileWidth)) / MyTmxMap.TileWidth);
            int minHeight = Convert.ToInt32((-transform.Position.Y - MyTmxMap.TileHeight) / MyTmxMap.TileHeight);
            int maxHeight = Convert.ToInt32((Director.Game.GraphicsDevice.Viewport.Height + (-transform.Position.Y + MyTmxMap.TileHeight)) / MyTmxMap.TileHeight);

            if (minWidth < 0)
                minWidth = 0;
            if (maxWidth > this.Width)
                maxWidth = this.Width;
            if (minHeight < 0)
                minHeight = 0;
            if (maxHeight > this.Height)
                maxHeight = this.Height;

            if (minWidth <= maxWidth && minHeight <= maxHeight)
            {
                for (int j = minHeight; j < maxHeight; j++)
                {
                    for (int i = minWidth; i < maxWidth; i++)
                    {
                        Sprite tileSprite = MySpriteList[i, j];
                        if (tileSprite != null)
                            tileSprite.Draw(gameTime, TransformationForNode(this, transform));
                    }
                }
            }            
            base.Draw(gameTime, transform);
        }

        private Transformation TransformationForNode(Node node, Transformation transform)
        {
            Vector2 pos = Vector2.Add(transform.Position, node.Position - node.Size * node.Origin);
            return new Transformation(pos);
        }
    }
}
