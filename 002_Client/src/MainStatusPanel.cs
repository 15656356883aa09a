/*
 * Runs the lobby status panel, kept as one shared instance that is built on the first Creat.
 * Initialize subscribes to the user entry's change events so that gold, diamond, ticket, name,
 * level and exp displays update when those values change. It also enables only the mode buttons
 * whose names parse to a mode listed in the config. Reset binds the handler, which must be a
 * MainStatusProcess because its AssetParameter is read, and fills every field from the current
 * user entry. Most click methods just forward to the handler. The mail and achievement badge
 * setters also write their flag back to the user's client data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client;
using DG.Tweening;
using DevCommon.Snake.User;
using DevCommon.Snake.Config;
using UnityEngine;
using UnityEngine.UI;

class MainStatusPanel : GameUIPanel, ChangeSnakeSkinItem.IHandler
{
    #region handler

    public interface IHandler
    {
        void OnSwitchSnakeSkin();
        void OnSign();
        void OnAchi();
        void OnChat();
        void OnBattle(uint activeId);
        void OnOfflineBattle(uint activeId);
        void OnMail();
        void OnFriend();
        void OnSeePlayerInfo();
        void OnWatchBattle();
        void OnDiamondAddition();
        void OnGoldAddition();
        void OnRank();
        void OnActivity();
        void OnSystemSettings();
        void OnPointsExchange();
    }

    #endregion

    #region properties

    /// <summary>
    /// Later Creat calls return this instance and ignore their assetParameter.
    /// </summary>
    static MainStatusPanel s_instance = null;

    public static MainStatusPanel Instance
    {
        get { return MainStatusPanel.s_instance; }
    }

    [SerializeField]
    Text m_palyerText;
    [SerializeField]
    Text m_playerLevel;
    [SerializeField]
    Slider m_playerExp;
    [SerializeField]
    RawImage m_playerIcon;
    [SerializeField]
    Text m_goldText;
    [SerializeField]
    Text m_diamondText;
    [SerializeField]
    Text m_ticketText;
    [SerializeField]
    Transform m_typeBtns;
    [SerializeField]
    Button m_achiBtn;
    [SerializeField]
    Button m_shopBtn;
    [SerializeField]
    Button m_friendBtn;
    [SerializeField]
    Button m_mailBtn;
    [SerializeField]
    Transform m_openBtnArrow;
    [SerializeField]
    ChatMainMessageItem m_chatMainMessageItem;

    MainStatusPanel.IHandler m_handler;

    /// <summary>
    /// True while the side buttons are shown; OnClickOpenBtn flips it after each slide.
    /// </summary>
    bool m_isOpen = true;

    #endregion

    #region mothod

    public static MainStatusPanel Creat(AssetParameter assetParameter)
    {
        if (s_instance == null)
        {
            GameObject pro = AssetBundleManager.LoadAsset<GameObject>("UI/Prefabs/MainStatusPanel/MainStatusPanel", assetParameter);

            s_instance = (MainStatusPanel)GameObject.Instantiate(pro.GetComponent<MainStatusPanel>());
            s_instance.Initialize();
        }
        return s_instance;
    }

    void Initialize()
    {
        InitializePanel(null);
        Main.Instance.User.Entry.OnChangeGold += OnChangeGold;
        Main.Instance.User.Entry.OnChangeDiamond += OnChangeDiamond;
        Main.Instance.User.Entry.OnChangePlayerData += OnChangePlayerData;
        Main.Instance.User.Entry.OnChangeExp += OnChangeExp;
        Main.Instance.User.Entry.OnChangeLevel += OnChangeLevel;
        Main.Instance.User.Entry.OnChangeTicket += OnChangeTicket;
        Button[] btns = m_typeBtns.GetComponentsInChildren<Button>();
        List<DataConfig.ModeType> modes = DataConfig.Instance.ModeTypes.ToList();
        for (var i = 0; i < btns.Length; i++)
        {
            var name = btns[i].name;
            // Each button's name must be a ModeType member name, otherwise Enum.Parse throws
            // ArgumentException.
            var has = modes.Contains((DataConfig.ModeType)Enum.Parse(typeof(DataConfig.ModeType), name));
            btns[i].interactable = has;
            // Clicks on parts of the button image with alpha below 0.1 do not hit the button.
            btns[i].GetComponent<Image>().alphaHitTestMinimumThreshold = 0.1f;
            // Every mode button must have a "Suo" child, which is shown when the mode is
            // unavailable.
            btns[i].transform.FindChild("Suo").gameObject.SetActive(!has);
            //默认模式不显示开启标志
            var open = btns[i].transform.FindChild("Open");
            // Buttons without an "Open" child are skipped.
            if (open != null)
            {
                open.gameObject.SetActive(!has);
            }
        }
    }

    void OnChangeTicket(uint ticket)
    {
        m_ticketText.text = "x" + ticket;
    }

    void OnChangePlayerData(string name, uint sex)
    {
        m_palyerText.text = name;
    }

    public void Reset(MainStatusPanel.IHandler handler)
    {
        m_handler = handler;
        // If handler is not a MainStatusProcess, the as cast yields null and the AssetParameter
        // read throws NullReferenceException.
        m_chatMainMessageItem.Initialize((handler as MainStatusProcess).AssetParameter);
        m_palyerText.text = Main.Instance.User.Entry.PlayerName;
        m_goldText.text = Main.Instance.User.Entry.GoldAmount.ToString();
        m_diamondText.text = Main.Instance.User.Entry.DiamondAmount.ToString();
        m_ticketText.text = "x" + Main.Instance.User.Entry.Tickets;
        m_playerLevel.text = Main.Instance.User.Entry.Level.ToString();
        m_playerExp.value = Main.Instance.User.Entry.Progress;

        IconDownloader.Create(m_playerIcon,Main.Instance.User.Entry.UserId,"avatar");

        Show = true;
        Main.Instance.UIRoot.DelayAcitveBtn(1f);
        // Must come after m_handler is set, because SetMailBtnState reads the handler's
        // AssetParameter.
        SetMailBtnState(Main.Instance.User.Entry.OwnedClientData.UnreadEmail);
        SetAchiBtnState(Main.Instance.User.Entry.OwnedClientData.IsAchieveReward);
    }

    public void ResetPlayerIcon(Texture2D texture)
    {
        // A player with no image yet has no loader (IconDownloader.Create with no url).
        var downloader = m_playerIcon.GetComponent<IconDownloader>();
        if (downloader != null && downloader.TextureLoader != null) downloader.TextureLoader.Texture = texture;
        m_playerIcon.texture = texture;
    }

    /// <summary>
    /// 设置邮件按钮状态
    /// </summary>
    /// <param name="hasNew">是否有新邮件</param>
    void SetMailBtnState(bool hasNew)
    {
        var url = hasNew ? "UI/Image/MainStatus/mainMail" : "UI/Image/MainStatus/mainMailEmpty";
        // The sprite path depends on hasNew, and the first child of the button acts as the
        // new-mail badge.
        m_mailBtn.GetComponent<Image>().overrideSprite = AssetBundleManager.LoadAsset<Sprite>(url, (m_handler as MainStatusProcess).AssetParameter);
        m_mailBtn.transform.GetChild(0).gameObject.SetActive(hasNew);

        // The flag is written only when it differs, which keeps the UI and the stored client data
        // in step.
        if (Main.Instance.User.Entry.OwnedClientData.UnreadEmail != hasNew)
            Main.Instance.User.Entry.OwnedClientData.UnreadEmail = hasNew;
    }

    /// <summary>
    /// 设置成就按钮状态
    /// </summary>
    /// <param name="hasNew">是否可领取</param>
    public void SetAchiBtnState(bool hasNew)
    {
        m_achiBtn.transform.GetChild(0).gameObject.SetActive(hasNew);
        if (Main.Instance.User.Entry.OwnedClientData.IsAchieveReward != hasNew)
            Main.Instance.User.Entry.OwnedClientData.IsAchieveReward = hasNew;
    }

    public void BattleEvent()
    {
        // Fixed active id 1; OnGameModeSelectClickEvent passes a chosen one instead.
        m_handler.OnBattle(1);
    }

    public void OfflineBattleEvent()
    {
        m_handler.OnOfflineBattle(1);
    }

    public void WatchEvent()
    {
        m_handler.OnWatchBattle();
    }
    #endregion

    //金币改变
    internal void OnChangeGold(uint amount)
    {
        m_goldText.text = amount.ToString();
    }

    //钻石改变
    internal void OnChangeDiamond(uint amount)
    {
        m_diamondText.text = amount.ToString();
    }
    //经验改变
    internal void OnChangeExp(uint exp)
    {
        // The exp argument is not used; the slider reads the entry's Progress.
        m_playerExp.value = Main.Instance.User.Entry.Progress;
    }

    internal void OnChangeLevel(uint level)
    {
        m_playerLevel.text = level.ToString();
    }

    public void SettingEvent()
    {
        m_handler.OnSystemSettings();
    }

    public void ChangeSnakeSkinShowState()
    {
        m_handler.OnSwitchSnakeSkin();
    }

    public void OnClickSignBtn()
    {
        m_handler.OnSign();
    }

    public void OnClickChatBtn()
    {
        m_handler.OnChat();
    }

    public void OnClickAchiBtn()
    {
        m_handler.OnAchi();
    }

    public void OnClickMailBtn()
    {
        // Clears the badge and the stored unread flag before the mail screen opens.
        SetMailBtnState(false);
        m_handler.OnMail();
    }

    public void OnClickFriendBtn()
    {
        m_handler.OnFriend();
    }

    public void OnClickActivityBtn()
    {
        m_handler.OnActivity();
    }

    public void OnClickRankBtn()
    {
        m_handler.OnRank();
    }

    public void OnClickPointsExchange()
    {
        m_handler.OnPointsExchange();
    }

    public void OnClickOpenBtn()
    {
        // When open, all three buttons slide to x = 424 with staggered durations of 0.3, 0.2 and
        // 0.1 s, and the arrow turns to -180°. The next click slides them back to -9, 135.65 and
        // 279.85 and resets the arrow.
        m_achiBtn.transform.DOLocalMoveX(m_isOpen ? 424f : -9f, 0.3f);
        m_shopBtn.transform.DOLocalMoveX(m_isOpen ? 424f : 135.65f, 0.2f);
        m_friendBtn.transform.DOLocalMoveX(m_isOpen ? 424f : 279.85f, 0.1f);
        m_openBtnArrow.localEulerAngles = !m_isOpen ? Vector3.zero : new Vector3(0, 0, -180);
        m_isOpen = !m_isOpen;
    }

    void ChangeSnakeSkinItem.IHandler.OnSkinButtonClick(string id)
    {

    }

    public void OnGameModeSelectClickEvent(int activeId)
    {
        // The int is cast to uint, so a negative id wraps, e.g. -1 becomes 4294967295.
        m_handler.OnBattle((uint)activeId);
    }
    public void OnPlayerHeadClickEvent()
    {
        m_handler.OnSeePlayerInfo();
    }

    public void OnDiamondAdditionEvent()
    {
        m_handler.OnDiamondAddition();
    }

    public void OnGoldAdditionEvent()
    {
        m_handler.OnGoldAddition();
    }

    /// <summary>
    /// Exposes the chat item that Reset initializes with the process's AssetParameter.
    /// </summary>
    public ChatMainMessageItem ChatMainMessageItem { get { return m_chatMainMessageItem; } }

}
