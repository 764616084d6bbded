using Microsoft.Xna.Framework.Graphics;

namespace Draterio.Xna.Framework.Tmx
{
    /// <summary>
    /// A tile set of a TMX map: its first global tile id, its tile size and its image.
    /// </summary>
    public class TmxTileSet
    {
        public string Name { get; set; }
        public int FirstGId { get; set; }
        public int TileWidth { get; set; }
        public int TileHeight { get; set; }
        public Texture2D Texture { get; set; }
    }
}
