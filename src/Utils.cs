using SFML.System;
using System;

namespace QuateRo
{
    static class Utils
    {
        /// <summary>
        /// Rotates the vector about the origin; positive radians turn clockwise on screen.
        /// </summary>
        public static Vector2f RotateVector(Vector2f vector, float radians)
        {
            float cos = MathF.Cos(radians);
            float sin = MathF.Sin(radians);
            return new Vector2f(vector.X * cos - vector.Y * sin, vector.X * sin + vector.Y * cos);
        }

        public static float ToRadians(float degrees)
        {
            return degrees * MathF.PI / 180f;
        }
    }
}
