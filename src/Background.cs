/*
 * Loads the backdrop texture through AssetManager into one sprite at the world origin and draws
 * it; the constructor calls Initialize so the sprite exists before Draw, and Update does nothing.
 */
using SFML.Graphics;
using SFML.System;

namespace QuateRo
{
    /// <summary>
    /// The level's backdrop, drawn first at the world origin.
    /// </summary>
    internal class Background : GameObject
    {
        private Sprite backgroundSprite;

        public Background()
        {
            Initialize();
        }

        public override void Initialize()
        {
            // An existing "background" entry is kept, so later instances share that texture.
            AssetManager.LoadTexture("background", ".\\Assets\\Background.png");
            backgroundSprite = new Sprite(AssetManager.Textures["background"]);
            backgroundSprite.Position = new Vector2f(0, 0);
        }

        public override void Update(float deltaTime)
        {

        }

        public override void Draw(RenderWindow window)
        {
            window.Draw(backgroundSprite);
        }
    }
}
