// Stand-in for the Unity engine's math: Vector3, Quaternion (z alone), Color, Mathf and Random.
using System;

namespace UnityEngine
{
    public record struct Vector3(float x, float y, float z = 0)
    {
        public static readonly Vector3 zero = new Vector3(0, 0);
        public static readonly Vector3 one = new Vector3(1, 1, 1);
        public static readonly Vector3 right = new Vector3(1, 0);
        public static readonly Vector3 up = new Vector3(0, 1);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1;
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static float Distance(Vector3 a, Vector3 b) => (float)Math.Sqrt(Dot(a - b, a - b));
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);

        // Degrees between the two, from 0 to 180.
        public static float Angle(Vector3 from, Vector3 to)
        {
            double lengths = Math.Sqrt(Dot(from, from) * Dot(to, to));
            return lengths == 0 ? 0 : (float)(Math.Acos(Math.Clamp(Dot(from, to) / lengths, -1, 1)) * 180 / Math.PI);
        }
    }

    public struct Quaternion
    {
        private float z;

        public Vector3 eulerAngles => new Vector3(0, 0, ((z % 360) + 360) % 360);

        /// <summary>
        /// Euler keeps only z and drops x and y, and eulerAngles gives x and y as 0; Unity's
        /// Quaternion holds a full rotation built from all three angles.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z) => new Quaternion { z = z };
    }

    public record struct Color(float r, float g, float b)
    {
        // Clamped, and exactly the end colour at t = 1.
        public static Color Lerp(Color from, Color to, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(from.r * (1 - t) + to.r * t, from.g * (1 - t) + to.g * t, from.b * (1 - t) + to.b * t);
        }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;

        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Sign(float f) => f >= 0 ? 1 : -1;
        public static float Clamp01(float value) => Math.Clamp(value, 0, 1);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    }

    public static class Random
    {
        private static System.Random random = new System.Random();

        /// <summary>
        /// Max is never returned here, whereas Unity's float Range can return it.
        /// </summary>
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);

        // The upper bound is excluded.
        public static int Range(int min, int max) => random.Next(min, max);
    }
}
