// A stand-in for the Unity engine, written for these scripts: 向量、旋转、颜色与随机数。
namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero => new Vector2(0f, 0f);
        public static Vector2 up => new Vector2(0f, 1f);
        public float magnitude => (float)System.Math.Sqrt(x * x + y * y);
        public Vector2 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

        // 两向量的夹角，不分正负，单位为度
        public static float Angle(Vector2 from, Vector2 to) {
            float d = from.magnitude * to.magnitude;
            if (d < 1e-15f) {
                return 0f;
            }
            double cos = System.Math.Clamp((from.x * to.x + from.y * to.y) / d, -1f, 1f);
            return (float)(System.Math.Acos(cos) * 180.0 / System.Math.PI);
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public float magnitude => (float)System.Math.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 1e-5f ? new Vector3(x / magnitude, y / magnitude, z / magnitude) : zero;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public override string ToString() => System.FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public static Quaternion identity => new Quaternion { w = 1f };

        // 先绕 z，再绕 x，最后绕 y 旋转，单位为度
        public static Quaternion Euler(float x, float y, float z) {
            double r = System.Math.PI / 360.0;
            double cx = System.Math.Cos(x * r), sx = System.Math.Sin(x * r);
            double cy = System.Math.Cos(y * r), sy = System.Math.Sin(y * r);
            double cz = System.Math.Cos(z * r), sz = System.Math.Sin(z * r);
            return new Quaternion {
                x = (float)(cy * sx * cz + sy * cx * sz),
                y = (float)(sy * cx * cz - cy * sx * sz),
                z = (float)(cy * cx * sz - sy * sx * cz),
                w = (float)(cy * cx * cz + sy * sx * sz)
            };
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public static class Mathf
    {
        public static float Sin(float f) => (float)System.Math.Sin(f);
        public static float Pow(float f, float p) => (float)System.Math.Pow(f, p);
        public static float Log(float f, float p) => (float)System.Math.Log(f, p);
    }

    public static class Random
    {
        private static System.Random random = new System.Random();

        /// <summary>
        /// This seeds System.Random, so a given seed yields different numbers than Unity's
        /// generator gives for the same seed.
        /// </summary>
        public static void InitState(int seed) {
            random = new System.Random(seed);
        }

        // 两端都包含
        public static float Range(float minInclusive, float maxInclusive) {
            return minInclusive + (maxInclusive - minInclusive) * random.Next(0x1000001) / 0x1000000;
        }

        // 不含最大值
        public static int Range(int minInclusive, int maxExclusive) {
            return random.Next(minInclusive, maxExclusive);
        }
    }
}
