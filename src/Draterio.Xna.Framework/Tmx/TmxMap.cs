/*
 * Parses a Tiled map's XML into the map's size and tile size, its properties, its tile sets with
 * their textures, and its layers. Tile sets are read before layers, because each layer's LoadData
 * cuts its sprites from the first tile set and places them by the map's tile size. Each layer is
 * also added as a child, so it draws with the map.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace Draterio.Xna.Framework.Tmx
{
    /// <summary>
    /// A Tiled (TMX) map with CSV layer data. Its layers are its children, so the Director draws them.
    /// </summary>
    public class TmxMap : Layer
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public int TileWidth { get; set; }
        public int TileHeight { get; set; }
        public Dictionary<string, string> Properties { get; private set; }
        public Dictionary<string, TmxTileSet> TileSets { get; private set; }
        public Dictionary<string, TmxLayer> Layers { get; private set; }

        public TmxMap(string tmxXml)
        {
            XElement map = XDocument.Parse(tmxXml).Root;
            // Casting a missing attribute to int throws, so width, height, tilewidth and
            // tileheight are required.
            Width = (int)map.Attribute("width");
            Height = (int)map.Attribute("height");
            TileWidth = (int)map.Attribute("tilewidth");
            TileHeight = (int)map.Attribute("tileheight");

            Properties = new Dictionary<string, string>();
            foreach (XElement property in map.Elements("properties").Elements("property"))
            {
                // A repeated property name keeps the last value.
                Properties[(string)property.Attribute("name")] = (string)property.Attribute("value");
            }

            TileSets = new Dictionary<string, TmxTileSet>();
            foreach (XElement tileSet in map.Elements("tileset"))
            {
                TmxTileSet set = new TmxTileSet();
                set.Name = (string)tileSet.Attribute("name");
                set.FirstGId = (int)tileSet.Attribute("firstgid");
                set.TileWidth = (int)tileSet.Attribute("tilewidth");
                set.TileHeight = (int)tileSet.Attribute("tileheight");
                // A tile set without an image element fails here.
                string image = (string)tileSet.Element("image").Attribute("source");
                // The content name is the image file's name without folder or extension, so
                // "tiles/ground.png" loads "ground".
                set.Texture = Director.Content.Load<Texture2D>(Path.GetFileNameWithoutExtension(image));
                // A repeated tile set name replaces the earlier entry.
                TileSets[set.Name] = set;
            }

            Layers = new Dictionary<string, TmxLayer>();
            foreach (XElement layer in map.Elements("layer"))
            {
                TmxLayer tmxLayer = new TmxLayer((string)layer.Attribute("name"), (int)layer.Attribute("width"), (int)layer.Attribute("height"));
                // A tile id's top three bits are its flip flags; the tile is drawn unflipped.
                int[] data = layer.Element("data").Value.Split(new[] { ',', '\n', '\r', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(gid => (int)(uint.Parse(gid) & 0x1FFFFFFF)).ToArray();
                tmxLayer.LoadData(data, this);
                // A repeated layer name replaces the dictionary entry, but both layers stay
                // children and are drawn.
                Layers[tmxLayer.Name] = tmxLayer;
                Children.Add(tmxLayer);
            }
        }
    }
}
