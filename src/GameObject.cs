/*
 * Abstract drawable base for scene objects: setup, per-frame update and drawing.
 */
using Box2D.NetStandard.Dynamics.Bodies;
using SFML.Audio;
using SFML.Graphics;
using TiledCS;

namespace QuateRo
{
    abstract class GameObject : Transformable
    {
        abstract public void Initialize();
        abstract public void Update(float deltaTime);
        abstract public void Draw(RenderWindow window);
    }
}
