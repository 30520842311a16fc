/*
 * Rigid rope drawn as a scaled sprite hanging from its top-centre point; Player writes rotation
 * and ropeHandleCollider while attached, and Update copies rotation onto the sprite.
 */
using SFML.Graphics;
using SFML.System;
using SFML.Window;

namespace QuateRo
{
    internal class StiffRope : GameObject
    {
        /// <summary>
        /// Pixel rectangle over the lower rope, starting ropeLength pixels below the pivot; Player
        /// rebuilds it as the rope swings and on respawn.
        /// </summary>
        public IntRect ropeHandleCollider { get; set; }
        public Sprite ropeSprite { get; set; }
        public float rotation { get; set; }
        public int ropeLength { get; private set; }
        public float ropeRotationSpeed { get; private set; }

        private const float ropeScale = 0.2f;

        public override void Draw(RenderWindow window)
        {
            window.Draw(ropeSprite);
        }

        public override void Initialize()
        {
            AssetManager.LoadTexture("rope", ".\\Assets\\rope.png");

            ropeSprite = new Sprite(AssetManager.Textures["rope"]);
            ropeSprite.Scale = new Vector2f(ropeScale, ropeScale);
            ropeSprite.TextureRect = new IntRect(
                ropeSprite.TextureRect.Left,
                ropeSprite.TextureRect.Top,
                ropeSprite.TextureRect.Width,
                ropeSprite.TextureRect.Height);
            // A top-centre origin makes rotation pivot around the hanging point.
            ropeSprite.Origin = new Vector2f(ropeSprite.TextureRect.Width / 2f, 0);
            ropeLength = 180;
            // Player converts between its horizontal speed and rope angle with this factor:
            // rotation = -vx * 30.
            ropeRotationSpeed = 30f;
        }

        public override void Update(float deltaTime)
        {
            ropeSprite.Rotation = rotation;
        }

        public StiffRope(Vector2f pos)
        {
            // Initialize creates the sprite, so it must run before the position is assigned.
            Initialize();
            ropeSprite.Position = pos;
            // Collider spans the scaled rope width centred on X and runs from ropeLength below the
            // top to the sprite's scaled bottom.
            ropeHandleCollider = new IntRect(new Vector2i((int)ropeSprite.Position.X - (int)(ropeSprite.TextureRect.Width * ropeSprite.Scale.X / 2), (int)ropeSprite.Position.Y + ropeLength), new Vector2i((int)(ropeSprite.TextureRect.Width * ropeSprite.Scale.X), (int)(ropeSprite.TextureRect.Height * ropeSprite.Scale.Y) - ropeLength));
        }
    }
}
