/*
 * Two-component float vector value type with component-wise arithmetic, distance, length, in-place
 * normalization and heading angle. Square roots and arctangents go through FMathf.
 */
namespace DevCommon.Common.Lib
{
    public struct FVector2
    {
        private float m_x;
        private float m_y;

        public static FVector2 Zero { get { return new FVector2(0, 0); } }

        /// <summary>
        /// 两点距离
        /// </summary>
        public static float Distance(FVector2 a, FVector2 b)
        {
            return FMathf.Sqrt((a.m_x - b.m_x) * (a.m_x - b.m_x) + (a.m_y - b.m_y) * (a.m_y - b.m_y));
        }

        public static FVector2 operator +(FVector2 a, FVector2 b)
        {
            return new FVector2(a.m_x + b.m_x, a.m_y + b.m_y);
        }

        public static FVector2 operator -(FVector2 a, FVector2 b)
        {
            return new FVector2(a.m_x - b.m_x, a.m_y - b.m_y);
        }

        public static FVector2 operator -(FVector2 a)
        {
            return new FVector2(-a.m_x, -a.m_y);
        }

        public static FVector2 operator *(FVector2 a, float d)
        {
            return new FVector2(a.m_x * d, a.m_y * d);
        }

        public static FVector2 operator *(float d, FVector2 a)
        {
            return new FVector2(a.m_x * d, a.m_y * d);
        }

        /// <summary>
        /// Plain float division, so a zero divisor yields infinities or NaN rather than an
        /// exception.
        /// </summary>
        public static FVector2 operator /(FVector2 a, float d)
        {
            return new FVector2(a.m_x / d, a.m_y / d);
        }

        public FVector2(float x, float y)
        {
            m_x = x;
            m_y = y;
        }

        public override string ToString()
        {
            return string.Format("x: {0}  y: {1}", X, Y);
        }

        public FVector2 DeepClone()
        {
            return new FVector2(m_x, m_y);
        }

        /// <summary>
        /// 转化成向量方向
        /// </summary>
        public void Normalize()
        {
            // Mutates this value in place, so calling it on a copy, such as one read from a
            // property, leaves the source unchanged. Lengths at or below 1E-05 collapse to zero
            // instead of being divided by a near-zero magnitude; (3, 4) becomes (0.6, 0.8).
            float m = Magnitude;
            if (m > 1E-05f)
            {
                m_x /= m;
                m_y /= m;
            }
            else
            {
                m_x = 0;
                m_y = 0;
            }
        }

        /// <summary>
        /// 获取 (x, y) <--> (0, 0) 的角度
        /// </summary>
        public float GetAngleByDir()
        {
            // 57.29578 equals 180/π, converting a radian angle to degrees; for example, (1, 0)
            // gives 0.
            return FMathf.Atan2(m_y, m_x) * 57.29578f;
        }

        public float Magnitude { get { return FMathf.Sqrt(m_x * m_x + m_y * m_y); } }

        public float X { get { return m_x; } }

        public float Y { get { return m_y; } }

        /// <summary>
        /// Skips the square root, so comparing squared lengths is cheaper than comparing Magnitude.
        /// </summary>
        public float SqrMagnitude { get { return m_x * m_x + m_y * m_y; } }
    }
}
