/*
 * Shows a sliding strip of tip images for the game mode of an active id. Reset picks the mode's
 * GameModeTips entry from the inspector array. If the entry exists and the per-user PlayerPrefs
 * flag allows it, Reset adds TipsNum image children, loads each sprite by mode name and index, and
 * moves to the first image. Otherwise it calls OnBack at once. Next and Last change m_index by
 * one, and MoveImage slides the strip and shows only the arrows that have a page to reach.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DevCommon.Snake.Config;

internal class TipsPanel : Client.GameUIPanel, UIBackgroundImage.IHandler
{
    [System.Serializable]
    public class GameModeTips
    {
        public DevCommon.Snake.Config.Snake.GameModeTemplate.GameMode ModeType;
        public int TipsNum;
    }

    private uint m_index;
    private GameModeTips m_gameModeTips;
    private IHandler m_handler;
    [SerializeField]
    private GameModeTips[] m_gameModeTipss;
    [SerializeField]
    private Transform m_tipsImages;
    [SerializeField]
    private GameObject m_leftBtn;
    [SerializeField]
    private GameObject m_rightBtn;
    [SerializeField]
    private GameObject m_okBtn;
    [SerializeField]
    private Toggle m_toggleBtn;

    public static TipsPanel Creat(AssetParameter assetParameter)
    {
        var window = AssetBundleManager.LoadAsset<GameObject>("UI/Prefabs/TipsPanel/TipsPanel", assetParameter);
        var gameUIPanel = Instantiate(window.GetComponent<TipsPanel>());
        gameUIPanel.Initialize();
        return gameUIPanel;
    }

    public void Initialize(IHandler handler)
    {
        m_handler = handler;
    }

    public void Reset(uint ActiveId)
    {
        m_okBtn.SetActive(false);
        m_index = 0;
        var activeTemplate = DataConfig.Instance.ActiveTemplate[ActiveId];
        m_gameModeTips = m_gameModeTipss.FirstOrDefault(g => g.ModeType == activeTemplate.GameMode);
        // The key has the form "BattleTips.<user id>.<mode>". It defaults to 1, so tips are shown
        // until OnToggleChange stores 0.
        if (m_gameModeTips != null && PlayerPrefs.GetInt(string.Format("BattleTips.{0}.{1}", Client.Main.Instance.PrefsManager.LoginUserId, m_gameModeTips.ModeType.ToString()), 1) == 1)
        {
            TransformHelper.AddChild(m_tipsImages, m_gameModeTips.TipsNum);
            for (int i = 0; i < m_tipsImages.childCount; i++)
            {
                // Sprite names are the mode name followed by the child index, starting at 0.
                m_tipsImages.GetChild(i).GetComponent<Image>().overrideSprite = AssetBundleManager.LoadAsset<Sprite>(string.Format("UI/Image/Tips/{0}{1}", m_gameModeTips.ModeType.ToString(), i), ((Client.TipsProcess)m_handler).AssetParameter);
            }
            MoveImage();
        }
        else
        {
            m_handler.OnBack();
        }
    }

    private void Initialize()
    {
        InitializePanel(null);
    }

    public void Back()
    {
        m_tipsImages.localPosition = new Vector2(-310,0);
        m_handler.OnBack();
    }

    public void Next()
    {
        m_index++;
        // With TipsNum 3 the pages are 0–2, so OK appears when m_index reaches 2. Only Reset hides
        // it again, so it stays visible after going back with Last.
        if (m_index >= m_gameModeTips.TipsNum - 1)
        {
            m_okBtn.SetActive(true);
        }
        MoveImage();
    }

    public void Last()
    {
        m_index--;
        MoveImage();
    }

    public void MoveImage()
    {
        // Each page is 638 px wide, measured from −310. Index 2 tweens x to −1586 over 0.3 s.
        m_tipsImages.DOLocalMoveX(-310 - 638 * m_index, 0.3f);
        m_leftBtn.SetActive(m_index != 0);
        m_rightBtn.SetActive(m_index < m_gameModeTips.TipsNum - 1);
    }

    /// <summary>
    /// Empty, so a click on the background leaves the tips open.
    /// </summary>
    public override void OnClickBackground()
    {

    }

    public void OnToggleChange(bool value)
    {
        // A checked toggle stores 0, which makes Reset skip this mode's tips from then on.
        PlayerPrefs.SetInt(string.Format("BattleTips.{0}.{1}", Client.Main.Instance.PrefsManager.LoginUserId, m_gameModeTips.ModeType.ToString()), m_toggleBtn.isOn ? 0 : 1);
    }

    public interface IHandler
    {
        void OnBack();
    }
}
