// Stand-in for TiledCS, which NuGet here does not serve: a small reader of Tiled's TMX map and TSX
// tileset files (System.Xml), with the tile data stored as CSV. Paths may be written Windows-style.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace TiledCS
{
    public enum TiledLayerType { TileLayer, ObjectLayer }

    public class TiledObject
    {
        public string type;
        public float x;
        public float y;
        public float width;
        public float height;
    }

    public class TiledLayer
    {
        public TiledLayerType type;
        public int width;
        public int height;
        public int[] data;
        public TiledObject[] objects;
    }

    public class TiledMapTileset
    {
        public int firstgid;
        public string source;
    }

    public class TiledTileset
    {
        public string Name;
        public int TileWidth;
        public int TileHeight;
        public int Columns;
    }

    public class TiledSourceRect
    {
        public int x;
        public int y;
        public int width;
        public int height;
    }

    public class TiledMap
    {
        public int Width { get; }
        public int TileWidth { get; }
        public int TileHeight { get; }
        public TiledLayer[] Layers { get; }
        public TiledMapTileset[] Tilesets { get; }

        public TiledMap(string path)
        {
            var map = XDocument.Load(LocalPath(path)).Root;
            Width = (int)map.Attribute("width");
            TileWidth = (int)map.Attribute("tilewidth");
            TileHeight = (int)map.Attribute("tileheight");
            Tilesets = map.Elements("tileset")
                .Select(t => new TiledMapTileset { firstgid = (int)t.Attribute("firstgid"), source = (string)t.Attribute("source") })
                .ToArray();
            // Image layers and groups are skipped here; TiledCS also reads those.
            Layers = map.Elements().Where(e => e.Name == "layer" || e.Name == "objectgroup").Select(ReadLayer).ToArray();
        }

        private static TiledLayer ReadLayer(XElement layer)
        {
            if (layer.Name == "objectgroup")
                return new TiledLayer
                {
                    type = TiledLayerType.ObjectLayer,
                    objects = layer.Elements("object").Select(o => new TiledObject
                    {
                        type = (string)o.Attribute("type"),
                        x = (float)o.Attribute("x"),
                        y = (float)o.Attribute("y"),
                        width = (float?)o.Attribute("width") ?? 0,
                        height = (float?)o.Attribute("height") ?? 0,
                    }).ToArray(),
                };
            // Only CSV tile data is read here; TiledCS also decodes base64 data, compressed or
            // not.
            return new TiledLayer
            {
                type = TiledLayerType.TileLayer,
                width = (int)layer.Attribute("width"),
                height = (int)layer.Attribute("height"),
                data = layer.Element("data").Value
                    .Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                    .Select(int.Parse).ToArray(),
            };
        }

        /// <summary>The tilesets the map names, read from their .tsx files in folder, keyed by firstgid.</summary>
        public Dictionary<int, TiledTileset> GetTiledTilesets(string folder) =>
            Tilesets.ToDictionary(t => t.firstgid, t =>
            {
                var tileset = XDocument.Load(LocalPath(folder + t.source)).Root;
                return new TiledTileset
                {
                    Name = (string)tileset.Attribute("name"),
                    TileWidth = (int)tileset.Attribute("tilewidth"),
                    TileHeight = (int)tileset.Attribute("tileheight"),
                    Columns = (int)tileset.Attribute("columns"),
                };
            });

        /// <summary>The map's tileset that holds gid: the one with the largest firstgid not above it.</summary>
        public TiledMapTileset GetTiledMapTileset(int gid) => Tilesets.Where(t => t.firstgid <= gid).MaxBy(t => t.firstgid);

        /// <summary>The tile's rectangle in its tileset's image.</summary>
        public TiledSourceRect GetSourceRect(TiledMapTileset mapTileset, TiledTileset tileset, int gid)
        {
            int id = gid - mapTileset.firstgid;
            return new TiledSourceRect
            {
                x = id % tileset.Columns * tileset.TileWidth,
                y = id / tileset.Columns * tileset.TileHeight,
                width = tileset.TileWidth,
                height = tileset.TileHeight,
            };
        }

        private static string LocalPath(string path) => path.Replace('\\', Path.DirectorySeparatorChar);
    }
}
