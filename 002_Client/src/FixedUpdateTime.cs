using System;

/// <summary>
/// 自定义更新时间。可调速
/// </summary>
public class FixedUpdateTime {
    private const uint DeltaTime = 15;
    private uint m_passTime;
    private uint m_localTime;
    private uint m_fixedDeltaTime;
    private float m_remainderMs;
    
    public FixedUpdateTime(uint baseSteps) {
        // The step is in milliseconds. For example, baseSteps 2 gives 30 ms per update. baseSteps
        // must be at least 1, since with a step of 0 the loop below never ends.
        m_fixedDeltaTime = DeltaTime * baseSteps;
    }

    public void Update(uint delta, Action<uint> update) {
        m_localTime += delta;
        m_passTime += delta;
        // A frame may run several steps or none. Leftover time carries to the next call.
        while (m_passTime >= m_fixedDeltaTime) {
            update(m_fixedDeltaTime);
            m_passTime -= m_fixedDeltaTime;
        }
    }

    /// <summary>
    /// Frame time in seconds, stepped in whole milliseconds; the fraction carries over to the
    /// next frame, so the steps keep up with real time.
    /// </summary>
    public void Update(float deltaSeconds, Action<uint> update) {
        float frameMs = deltaSeconds * 1000 + m_remainderMs;
        uint wholeMs = (uint)frameMs;
        m_remainderMs = frameMs - wholeMs;
        Update(wholeMs, update);
    }
}
