using System;

namespace DevCommon.Common.Lib
{
    /// <summary>
    /// Float math and random numbers for the shared battle code (angles in degrees where named so).
    /// </summary>
    public static class FMathf
    {
        private static readonly Random s_random = new Random();

        public static float Abs(float f) { return Math.Abs(f); }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }
        public static uint Min(uint a, uint b) { return a < b ? a : b; }
        public static uint Max(uint a, uint b) { return a > b ? a : b; }

        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        /// <summary>An int in [min, max): max itself is never returned.</summary>
        public static int Range(int min, int max)
        {
            lock (s_random) return max <= min ? min : s_random.Next(min, max);
        }

        /// <summary>A uint in [min, max).</summary>
        public static uint Range(uint min, uint max)
        {
            return max <= min ? min : min + (uint)Range(0, (int)(max - min));
        }

        /// <summary>A float in [min, max].</summary>
        public static float Range(float min, float max)
        {
            double d;
            lock (s_random) d = s_random.NextDouble();
            return min + (float)d * (max - min);
        }

        /// <summary>A random unit vector.</summary>
        public static FVector2 RangeFVector2()
        {
            float angle = Range(0f, 6.283186f);
            return new FVector2(Cos(angle), Sin(angle));
        }

        /// <summary>Rotates dir by angle degrees (counter-clockwise).</summary>
        public static FVector2 RoNewFVector2(float angle, FVector2 dir)
        {
            float rad = angle * 0.01745329f;
            float cos = Cos(rad), sin = Sin(rad);
            return new FVector2(dir.X * cos - dir.Y * sin, dir.X * sin + dir.Y * cos);
        }

        /// <summary>Moves current towards target by at most maxDelta degrees, the short way round.</summary>
        public static float MoveTowardsAngle(float current, float target, float maxDelta)
        {
            float delta = (target - current) % 360f;
            if (delta > 180f) delta -= 360f;
            else if (delta < -180f) delta += 360f;
            if (Abs(delta) <= maxDelta) return current + delta;
            return current + Math.Sign(delta) * maxDelta;
        }
    }
}
