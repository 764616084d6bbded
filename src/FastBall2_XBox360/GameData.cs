using System.Collections.Generic;

namespace FastBall2_XBox360
{
    /// <summary>
    /// The player's settings and progress; GameState saves and loads it as XML.
    /// </summary>
    public class GameData
    {
        public string CurrentTheme = "Cartoon"; // "Cartoon" or "Futuristic"
        public bool PlayMusic = true;
        public bool PlaySound = true;
        public float GameDifficulty = 240f; // 208 : Easy / 240 : Normal / 272 : Hard
        public int LevelPack = 1;
        public int CurrentLevel = 1;
        public int CurrentLevel2 = 1;
        public int CurrentLevel3 = 1;
        public int HighestLevel = 1;
        public int HighestLevel2 = 1;
        public int HighestLevel3 = 1;
        public int TotalLevelCount = 12;
        public int TotalLevelCount2 = 3;
        public int TotalLevelCount3 = 3;
        public int TokenCount = 1;
        public float CurrentScore = 0f;
        public List<string> ScoreKeys = new List<string>();
        public List<float> ScoreValues = new List<float>();
    }
}
