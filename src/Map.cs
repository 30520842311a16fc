/*
 * Loads a Tiled map, draws its tile layers at twice their pixel size and turns its object layer
 * entries into Box2D colliders and static lists of areas. Ground, wall and platform objects become
 * Box2D bodies, while spikes, respawn points, the finish area and ropes are only recorded as
 * rectangles or positions for other classes to read. All stored positions use the doubled screen
 * scale, so they match where the tiles are drawn.
 */
using Box2D.NetStandard.Collision.Shapes;
using Box2D.NetStandard.Dynamics.Bodies;
using Box2D.NetStandard.Dynamics.Fixtures;
using SFML.Graphics;
using SFML.System;
using System.Collections.Generic;
using System.Linq;
using TiledCS;

namespace QuateRo
{
    class Map : GameObject
    {
        /// <summary>
        /// Static and only appended to, so each Map that is built adds its objects again.
        /// </summary>
        public static List<IntRect> groundRects = new();
        public static List<IntRect> NoIceGroundRects = new();
        public static List<IntRect> spikeRects = new();
        public static List<Vector2f> respawnPoints = new();
        public static List<StiffRope> stiffRopes = new();
        /// <summary>
        /// Width in unscaled map pixels (tiles times tile width); the drawn map is twice this wide.
        /// </summary>
        public float mapWidth { get; private set; }

        private Texture tileTexture;
        private Sprite tileSprite;

        BodyDef groundBodyDef;
        Body groundBody;
        PolygonShape groundBox;
        FixtureDef groundFixtureDef;
        public static IntRect finishRect;

        Body prevBody;

        TiledMap map;
        Dictionary<int, TiledTileset> tilesets;
        IEnumerable<TiledLayer> tileLayers;
        IEnumerable<TiledLayer> objectLayers;

        private bool physicsDone = false;

        public Map()
        {
            Initialize();
        }

        public override void Draw(RenderWindow window)
        {
                DrawMap(window);
        }

        public override void Initialize()
        {
            map = new TiledMap(".\\Assets\\Tiled\\map.tmx");
            mapWidth = map.Width * map.TileWidth;
            tilesets = map.GetTiledTilesets(".\\Assets\\Tiled\\");
            // Where is deferred, so these layer filters are evaluated again each time DrawMap or
            // InitCollider enumerates them.
            tileLayers = map.Layers.Where(x => x.type == TiledLayerType.TileLayer);
            objectLayers = map.Layers.Where(x => x.type == TiledLayerType.ObjectLayer);

            // The keys must equal the tileset names in the map, since DrawMap fetches textures by
            // tileset.Name.
            AssetManager.LoadTexture("BackgroundTiles", ".\\Assets\\Platformer Tileset - Pixelart Snow Mountain\\Textures\\Tiles\\BackgroundTiles.png");
            AssetManager.LoadTexture("IceDecor", ".\\Assets\\Platformer Tileset - Pixelart Snow Mountain\\Textures\\Decor\\IceDecor.png");
            AssetManager.LoadTexture("IceTiles", ".\\Assets\\Platformer Tileset - Pixelart Snow Mountain\\Textures\\Tiles\\IceTiles.png");
            AssetManager.LoadTexture("PlatformTiles", ".\\Assets\\Platformer Tileset - Pixelart Snow Mountain\\Textures\\Tiles\\PlatformTiles.png");
            AssetManager.LoadTexture("RockDecor", ".\\Assets\\Platformer Tileset - Pixelart Snow Mountain\\Textures\\Decor\\RockDecor.png");
            AssetManager.LoadTexture("RockTiles", ".\\Assets\\Platformer Tileset - Pixelart Snow Mountain\\Textures\\Tiles\\RockTiles.png");
            AssetManager.LoadTexture("SignsDecor", ".\\Assets\\Platformer Tileset - Pixelart Snow Mountain\\Textures\\Decor\\SignsDecor.png");
            AssetManager.LoadTexture("SpikeTiles", ".\\Assets\\Platformer Tileset - Pixelart Snow Mountain\\Textures\\Tiles\\SpikeTiles.png");
            AssetManager.LoadTexture("ClimberDecor", ".\\Assets\\Platformer Tileset - Pixelart Snow Mountain\\Textures\\Decor\\ClimberDecor.png");

            // Needs Game.world to exist already, since colliders are created in it.
            InitCollider();
        }

        public override void Update(float deltaTime)
        {

        }

        private void DrawMap(RenderWindow window)
        {
            foreach (var layer in tileLayers)
            {
                for (var j = 0; j < layer.height; j++)
                {
                    for (var i = 0; i < layer.width; i++)
                    {
                        // Layer data is stored row by row: in a layer 100 tiles wide, column 3 of
                        // row 2 is entry 203.
                        var id = j * layer.width + i;
                        var tileGid = layer.data[id];
                        var posX = i * map.TileWidth;
                        var posY = j * map.TileHeight;

                        // In Tiled a gid of 0 marks an empty cell, which has no tileset to look
                        // up.
                        if (tileGid == 0)
                        {
                            continue;
                        }

                        var mapTileset = map.GetTiledMapTileset(tileGid);
                        // The tilesets dictionary is keyed by each tileset's first gid, which the
                        // map tileset supplies.
                        var tileset = tilesets[mapTileset.firstgid];
                        var rect = map.GetSourceRect(mapTileset, tileset, tileGid);

                        tileSprite = new Sprite(AssetManager.Textures[tileset.Name]);
                        tileSprite.TextureRect = new IntRect(rect.x, rect.y, rect.width, rect.height);
                        // Position and scale are both doubled: with 16-pixel tiles, column 3 is
                        // drawn at x 96 and covers 32 pixels.
                        tileSprite.Position = new Vector2f((posX * 2), (posY * 2));
                        tileSprite.Scale = new Vector2f(2,2);
                        window.Draw(tileSprite);
                        
                    }
                }
            }
        }

        private void InitCollider()
        {
            foreach (var layer in objectLayers)
            {
                foreach (var obj in layer.objects)
                {
                    // These types become Box2D bodies; the body type is not set, so the Box2D
                    // default (static) applies and density has no effect.
                    if (obj.type == "wall" || obj.type == "ground" || obj.type == "StoneGround" || obj.type == "PlatformGround" )
                    {
                        groundBodyDef = new Box2D.NetStandard.Dynamics.Bodies.BodyDef();
                        // Box2D places a body by its centre: the object spans obj.x*2 to obj.x*2 +
                        // 2*width on screen, so its centre is obj.x*2 + width; x 100, width 64
                        // gives pixel 264, or 8.25 world units.
                        groundBodyDef.position = new System.Numerics.Vector2((obj.x*2 + obj.width) / Game.worldScale, (obj.y*2 + obj.height) / Game.worldScale);
                        groundBody = Game.world.CreateBody(groundBodyDef);
                        groundBox = new PolygonShape();
                        // SetAsBox takes half extents, and half of the doubled size is the raw
                        // width and height; width 64 gives 2 units, a box 4 units (128 pixels)
                        // wide.
                        groundBox.SetAsBox((obj.width / Game.worldScale), (obj.height / Game.worldScale));
                        prevBody = groundBody;
                        groundFixtureDef = new Box2D.NetStandard.Dynamics.Fixtures.FixtureDef();
                        groundFixtureDef.shape = groundBox;
                        groundFixtureDef.density = 1.0f;
                        // Low friction, so bodies slide easily along these surfaces.
                        groundFixtureDef.friction = 0.05f;
                        groundBody.CreateFixture(ref groundFixtureDef);
                    }
                    // "wall" gets a collider but no ground rectangle; the three ground types get
                    // both.
                    if(obj.type == "ground" || obj.type == "StoneGround" || obj.type == "PlatformGround")                 
                        groundRects.Add(new IntRect(new Vector2i((int)obj.x * 2, (int)obj.y * 2), new Vector2i((int)obj.width * 2, (int)obj.height * 2)));
                    // Plain "ground" is the one ground type left out of this list.
                    if (obj.type == "StoneGround" || obj.type == "PlatformGround")
                        NoIceGroundRects.Add(new IntRect(new Vector2i((int)obj.x * 2, (int)obj.y * 2), new Vector2i((int)obj.width * 2, (int)obj.height * 2)));
                    if(obj.type == "spike")
                        spikeRects.Add(new IntRect(new Vector2i((int)obj.x * 2, (int)obj.y * 2), new Vector2i((int)obj.width * 2, (int)obj.height * 2)));
                    // Only the top-left corner of a respawn object is kept.
                    if(obj.type == "respawn")
                        respawnPoints.Add(new Vector2f(obj.x * 2, obj.y * 2));
                    // A single rectangle, so with several finish objects the last one read wins.
                    if(obj.type == "finish")
                        finishRect = new IntRect(new Vector2i((int)obj.x * 2, (int)obj.y * 2), new Vector2i((int)obj.width * 2, (int)obj.height * 2));
                    // Ropes are made here at their doubled position; Game adds them to its object
                    // list after the Map is built.
                    if(obj.type == "rope")
                        stiffRopes.Add(new StiffRope (new Vector2f(obj.x * 2, obj.y * 2)));
                }
            }
        }
    }
}
