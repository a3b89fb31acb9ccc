// Stand-in for the Unity engine, not the engine itself: vectors, a plain rotation, and the math and
// random helpers that the game's scripts call.
namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 right => new Vector3(1, 0, 0);

        public float sqrMagnitude => x * x + y * y + z * z;

        public Vector3 normalized
        {
            get
            {
                float length = (float)System.Math.Sqrt(sqrMagnitude);
                return length > 0 ? this / length : new Vector3();
            }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        // t is clamped to 0..1.
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * System.Math.Clamp(t, 0, 1);
    }

    // Plain: it holds the Euler angles, in degrees.
    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x, y, z) };

        // Turns v about the vertical axis alone: only yaw is turned in this game.
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            // Pitch and roll in q are ignored, whereas Unity's operator applies the full rotation
            // about all three axes.
            double yaw = q.eulerAngles.y * System.Math.PI / 180;
            return new Vector3((float)(v.x * System.Math.Cos(yaw) + v.z * System.Math.Sin(yaw)), v.y, (float)(v.z * System.Math.Cos(yaw) - v.x * System.Math.Sin(yaw)));
        }
    }

    public static class Mathf
    {
        public static int RoundToInt(float f) => (int)System.Math.Round(f);

        public static float Min(float a, float b) => System.Math.Min(a, b);
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        /// <summary>
        /// Ranges from 0 up to but not including 1, while Unity's Random.value can also return 1.
        /// </summary>
        public static float value => (float)random.NextDouble();

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 v;
                do
                {
                    v = new Vector3(value * 2 - 1, value * 2 - 1, value * 2 - 1);
                } while (v.sqrMagnitude > 1);
                return v;
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                Vector3 v;
                do
                {
                    v = insideUnitSphere;
                } while (v.sqrMagnitude < 0.0001f);
                return v.normalized;
            }
        }
    }
}
