/*
 * Holds one TMX layer as a grid of tile ids and a matching grid of sprites cut from the map's
 * first tile set. LoadData fills both grids from the row-major id list the map parses, and SetTile
 * keeps them in step afterwards. Draw works out which cells the viewport can show from the
 * transformation's offset and draws only their sprites, shifted by the layer's own top-left
 * corner.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Draterio.Xna.Framework.Tmx
{
    public class TmxLayer : Layer
    {
        public string Name { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        /// <summary>
        /// Indexed [column, row]; each id that has a sprite has it at the same index in
        /// MySpriteList, and the entry is null where the cell is empty.
        /// </summary>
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
            // Set here, so LoadData must run before SetTile or Draw.
            MyTmxMap = tmxMap;
            // Every tile of the layer is cut from the first tile set the dictionary yields.
            MyTileSet = tmxMap.TileSets.Values.ElementAt(0);
            int i = 0, j = 0;
            // Ids run row by row: with Width 3, k = 4 lands on column 1 of row 1.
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

        /// <summary>
        /// Counts tileNo from 1 along the texture's rows. A 256-pixel-wide texture of 32-pixel
        /// tiles has 8 per row, so 10 becomes column 2 of row 2, the rectangle (32, 32, 32, 32),
        /// while 8 stays the last tile of row 1.
        /// </summary>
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
            // Ids below the set's first id, such as 0 for an empty cell, get no sprite.
            if (tileNo < MyTileSet.FirstGId)
            {
                if (MySpriteList[x, y] != null)
                    MySpriteList[x, y] = null;
                return;
            }
            Sprite tileSprite = null;
            if (MySpriteList[x, y] != null)
            {
                // An existing sprite is only given its new rectangle and keeps its position.
                tileSprite = MySpriteList[x, y];
                tileSprite.TextureRectangle = GetTileRectangle(tileNo, MyTileSet);
            }
            else
            {
                tileSprite = new Sprite(MyTileSet.Texture, GetTileRectangle(tileNo, MyTileSet));
                // The cell's pixel corner plus the origin's share of the tile, which Sprite.Draw
                // subtracts again, so the tile's top-left lands on (x * TileWidth, y * TileHeight)
                // of the map's grid.
                tileSprite.Position = new Vector2(x * MyTmxMap.TileWidth + tileSprite.TextureRectangle.Value.Width * tileSprite.Origin.X, y * MyTmxMap.TileHeight + tileSprite.TextureRectangle.Value.Height * tileSprite.Origin.Y);
                MySpriteList[x, y] = tileSprite;
            }
        }

        public override void Draw(GameTime gameTime, Transformation transform)
        {
            // The visible range has one tile of margin and is rounded to nearest. With transform X
            // = -100, 32-pixel tiles and an 800-pixel viewport, columns run from 68/32 → 2 up to,
            // but not including, 932/32 → 29.
            int minWidth = Convert.ToInt32((-transform.Position.X - MyTmxMap.TileWidth) / MyTmxMap.TileWidth);
            int maxWidth = Convert.ToInt32((Director.Game.GraphicsDevice.Viewport.Width + (-transform.Position.X + MyTmxMap.TileWidth)) / MyTmxMap.TileWidth);
            int minHeight = Convert.ToInt32((-transform.Position.Y - MyTmxMap.TileHeight) / MyTmxMap.TileHeight);
            int maxHeight = Convert.ToInt32((Director.Game.GraphicsDevice.Viewport.Height + (-transform.Position.Y + MyTmxMap.TileHeight)) / MyTmxMap.TileHeight);

            // Clamped to the grid, so scrolling past an edge never indexes outside the arrays.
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

        /// <summary>
        /// The node's top-left corner in its parent's space: the offset plus its position minus the
        /// origin's share of its size.
        /// </summary>
        private Transformation TransformationForNode(Node node, Transformation transform)
        {
            Vector2 pos = Vector2.Add(transform.Position, node.Position - node.Size * node.Origin);
            return new Transformation(pos);
        }
    }
}
