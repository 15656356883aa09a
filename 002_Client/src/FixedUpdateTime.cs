using System;

/// <summary>
/// 自定义更新时间。可调速
/// </summary>
public class FixedUpdateTime {
    private const uint DeltaTime = 15;
    private uint m_passTime;
    private uint m_localTime;
    private uint m_fixedDeltaTime;
    
    public FixedUpdateTime(uint baseSteps) {
        m_fixedDeltaTime = DeltaTime * baseSteps;
    }

    public void Update(uint delta, Action<uint> update) {
        m_localTime += delta;
        m_passTime += delta;
        while (m_passTime >= m_fixedDeltaTime) {
            update(m_fixedDeltaTime);
            m_passTime -= m_fixedDeltaTime;
        }
    }
}
