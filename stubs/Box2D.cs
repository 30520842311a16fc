// Stand-in for Box2D.NetStandard, which NuGet here does not serve. It is not the physics engine:
// every shape is an axis-aligned box and rotation is ignored. A step moves each dynamic body by
// gravity, its forces and its velocity, then pushes it out of the static boxes it overlaps.
using System;
using System.Collections.Generic;
using System.Numerics;
using Box2D.NetStandard.Collision.Shapes;
using Box2D.NetStandard.Dynamics.Fixtures;

namespace Box2D.NetStandard.Collision.Shapes
{
    public class PolygonShape
    {
        internal Vector2 halfExtents;

        /// <summary>A box centred on its body.</summary>
        public void SetAsBox(float halfWidth, float halfHeight) => halfExtents = new Vector2(halfWidth, halfHeight);
    }
}

namespace Box2D.NetStandard.Dynamics.Fixtures
{
    public class FixtureDef
    {
        public PolygonShape shape;
        public float density;
        public float friction;
    }
}

namespace Box2D.NetStandard.Dynamics.Bodies
{
    public enum BodyType { Static, Dynamic }

    public class BodyDef
    {
        public BodyType type;
        public bool fixedRotation;
        public Vector2 position;
    }

    public class Body
    {
        internal readonly BodyType type;
        internal Vector2 position;
        internal Vector2 velocity;
        internal Vector2 force;
        internal Vector2 halfExtents;
        internal float mass;
        internal float friction;

        internal Body(BodyDef def)
        {
            type = def.type;
            position = def.position;
        }

        public Vector2 Position => position;

        /// <summary>The body takes the fixture's box; its mass is density times the box's area.</summary>
        public void CreateFixture(in FixtureDef def)
        {
            halfExtents = def.shape.halfExtents;
            mass = def.density * 4 * halfExtents.X * halfExtents.Y;
            friction = def.friction;
        }

        public Vector2 GetLinearVelocity() => velocity;
        public void SetLinearVelocity(Vector2 v) => velocity = v;
        public void SetTransform(Vector2 position, float angle) => this.position = position;
        public void ApplyLinearImpulseToCenter(Vector2 impulse, bool wake) => velocity += impulse / mass;
        public void ApplyForceToCenter(Vector2 force, bool wake) => this.force += force;

        /// <summary>
        /// Pushes this body out of a static box along the axis it overlaps least and drops its
        /// speed into the box. Friction slows the slide along the surface by at most the mixed
        /// friction times the speed dropped. With verticalOnly, side contacts wait for the next
        /// pass, so a body walking across two boxes that touch does not snag on their seam.
        /// </summary>
        internal void PushOutOf(Body box, bool verticalOnly)
        {
            var overlap = halfExtents + box.halfExtents - Vector2.Abs(position - box.position);
            if (overlap.X <= 0 || overlap.Y <= 0 || (verticalOnly && overlap.X < overlap.Y))
                return;
            int axis = overlap.Y <= overlap.X ? 1 : 0;
            float side = MathF.Sign(position[axis] - box.position[axis]);
            position[axis] += side * overlap[axis];
            float into = -side * velocity[axis];
            if (into <= 0)
                return;
            velocity[axis] = 0;
            float slowing = MathF.Sqrt(friction * box.friction) * into;
            velocity[1 - axis] = MathF.Sign(velocity[1 - axis]) * MathF.Max(0, MathF.Abs(velocity[1 - axis]) - slowing);
        }
    }
}

namespace Box2D.NetStandard.Dynamics.World
{
    using Box2D.NetStandard.Dynamics.Bodies;

    public class World
    {
        private readonly Vector2 gravity;
        private readonly List<Body> bodies = new();

        public World(Vector2 gravity)
        {
            this.gravity = gravity;
        }

        public Body CreateBody(BodyDef def)
        {
            var body = new Body(def);
            bodies.Add(body);
            return body;
        }

        /// <summary>The iteration counts are not used: every contact is solved once a step.</summary>
        public void Step(float timeStep, int velocityIterations, int positionIterations)
        {
            foreach (var body in bodies)
            {
                if (body.type != BodyType.Dynamic)
                    continue;
                body.velocity += timeStep * (gravity + body.force / body.mass);
                body.force = Vector2.Zero;
                body.position += timeStep * body.velocity;
                foreach (bool verticalOnly in new[] { true, false })
                    foreach (var box in bodies)
                        if (box.type == BodyType.Static)
                            body.PushOutOf(box, verticalOnly);
            }
        }
    }
}
