/*
 * Shows a countdown. When it runs out, the background group fades to transparent over
 * m_tweeningTime seconds and then the handler's OnOver is called. Update ticks the countdown with
 * the frame delta in seconds. The countdown is cleared on expiry, so ticking stops during the
 * fade.
 */
using DG.Tweening;
using Client;

internal class IndulgePanel : Client.GameUIPanel
{
    public interface IHandler
    {
        void OnOver();
    }

    [UnityEngine.SerializeField]
    private UnityEngine.CanvasGroup m_bg;

    [UnityEngine.SerializeField]
    private float m_tweeningTime = 2f;

    private uint m_time;

    private TimeHelper.CountdownTimeText<IndulgePanel> m_countdownTime;

    private IndulgePanel.IHandler m_handler;

    public static IndulgePanel Creat(uint time, IndulgePanel.IHandler handler)
    {
        // Loaded from Resources rather than from an asset bundle.
        IndulgePanel prefab = UnityEngine.Resources.Load<IndulgePanel>("UI/Prefab/IndulgePanel");
        IndulgePanel indulgePanel = UnityEngine.Object.Instantiate<IndulgePanel>(prefab);
        indulgePanel.Initialize(time, handler);
        return indulgePanel;
    }

    private void Update()
    {
        if (this.m_countdownTime != null)
        {
            this.m_countdownTime.OnUpdate(UnityEngine.Time.deltaTime);
        }
    }

    private void Initialize(uint time, IndulgePanel.IHandler handler)
    {
        this.m_time = time;
        this.m_handler = handler;
        this.InitializePanel(null);
        this.m_countdownTime = new TimeHelper.CountdownTimeText<IndulgePanel>(this.m_time, this, null, false, delegate (IndulgePanel i)
        {
            this.m_countdownTime = null;
            this.m_bg.DOFade(0f, this.m_tweeningTime).OnComplete(delegate
            {
                this.m_handler.OnOver();
            });
        });
    }
}
