/*
 * Drives the in-battle HUD. Creat builds it, InitPanel sets it up for the game mode, and an
 * IHandler receives its input callbacks and supplies its data. Each frame, Update reads the
 * joystick, advances the countdown texts, and refreshes the wait, elapsed-time and speed-up tip
 * displays. A one-second InvokeRepeating rebuilds the ranking list, and a coroutine refreshes the
 * ping readout. Outside code pushes energy, kills, skill, mode counters and timers in through the
 * Set methods. Update, OnSkinButtonClick's siblings and the ranking refresh call m_handler without
 * a null check, so it must be assigned before the first frame, as Creat does.
 */
using DevCommon.Snake.Config;
using DevCommon.Snake.Config.Snake;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Client;

internal class BattlePanel : Client.GameUIPanel
{
    /// <summary>
    /// Callbacks from the panel to the battle logic, plus queries the panel polls: ranking rows
    /// every second, batting state and speed-up permission every frame.
    /// </summary>
    public interface IHandler
    {
        void OnSpeedup(bool speedup);

        void OnAddEnergy();

        void OnSubEnergy();

        void OnJoyStickCallback(Vector2 dir);

        /// <summary>
        /// Returns the rows in standing order; myRank is read as zero-based, since the panel
        /// displays it plus one.
        /// </summary>
        BattlePanelRankingItem.Content[] OnGetRankingDatas(out int myRank);

        void OnUseItem();

        void OnWatchButton(bool next);

        void OnSnakeQuit();

        GameModeTemplate OnGetGameMode();

        bool OnBatting();

        bool CanSpeedup();
    }

    private const float MaxPingValue = 300f;
    /// <summary>
    /// Pressed state of the speed-up button, set by the pointer handlers and exposed through
    /// Speedup.
    /// </summary>
    private bool m_speedup;
    /// <summary>
    /// Pooled ranking rows, grown by ResetOrderData and never shrunk; surplus rows are hidden
    /// instead.
    /// </summary>
    private List<BattlePanelRankingItem> m_battlePanelRankingItems = new List<BattlePanelRankingItem>();
    private BattlePanel.IHandler m_handler;

    [SerializeField]
    private Transform m_speedupButton;

    [SerializeField]
    private UGUIJoystick m_uGUIJoystick;

    [SerializeField]
    private RectTransform m_smailMap;

    [SerializeField]
    private Text m_startTimeText;

    [SerializeField]
    private LetterSpacingText m_endTimeText;

    [SerializeField]
    private Text m_energyText;

    [SerializeField]
    private GameObject m_energyTextObject;

    [SerializeField]
    private Text m_killNumText;

    [SerializeField]
    private Transform m_playerInfoParent;

    [SerializeField]
    private GameObject m_playerInfoPrefab;

    [SerializeField]
    private GameObject m_quitButton;

    [SerializeField]
    private GameObject m_watch;

    [SerializeField]
    private Transform m_rankContent;

    [SerializeField]
    private BattlePanelRankingItem m_myRankContent;

    [SerializeField]
    private Image m_skillIcon;

    [SerializeField]
    private LetterSpacingText m_skillNum;

    [SerializeField]
    private LetterSpacingText m_playerNum;

    [SerializeField]
    private LetterSpacingText m_waitTime;

    [SerializeField]
    private GameObject m_assaultObject;

    [SerializeField]
    private GameObject m_injectObject;

    [SerializeField]
    private GameObject m_rankObject;

    [SerializeField]
    private GameObject m_vipObject;

    [SerializeField]
    private GameObject m_survivorObject;

    [SerializeField]
    private LetterSpacingText m_survivorNumText;

    [SerializeField]
    private LetterSpacingText m_survivorText;

    [SerializeField]
    private LetterSpacingText m_survivorCountTime;

    [SerializeField]
    private Image m_survivorHpIcon;

    [SerializeField]
    private Image m_survivorNullHpIcon;

    [SerializeField]
    private LetterSpacingText m_vipText;

    [SerializeField]
    private LetterSpacingText m_infectedText;

    [SerializeField]
    private GameObject m_control;

    [SerializeField]
    private Image m_wifiImage;

    [SerializeField]
    private Text m_pingNum;

    [SerializeField]
    private Text m_quitBtnTip;

    [SerializeField]
    private Text m_speedUpBtnTip;

    /// <summary>
    /// Non-null only while the quit confirmation tip is counting down; its completion callback
    /// clears it, so a second tap quits only inside that window.
    /// </summary>
    private TimeHelper.CountdownTimeText<Text> m_quitBtnTipTime;
    /// <summary>
    /// Active countdowns, advanced each frame by Update and dropped once their OnUpdate returns
    /// false.
    /// </summary>
    private List<TimeHelper.CountdownTimeText<Text>> m_countdownTimeTexts = new List<TimeHelper.CountdownTimeText<Text>>();
    private GameObject m_speedupEffect;
    private bool m_useJoystick;
    /// <summary>
    /// Item whose count SetSkillNum may show; it is chosen by SetSkillIcon.
    /// </summary>
    private uint m_itemId;
    /// <summary>
    /// Last direction read from the input, zero included. It is compared each frame so the handler
    /// hears only changes.
    /// </summary>
    private Vector2 m_lastMoveDir;
    /// <summary>
    /// Start point of the wait-for-battle count-up, parsed in Start from the stored start time.
    /// </summary>
    private DateTime m_waitForBattleTime;
    /// <summary>
    /// Start point of the elapsed-time count-up, reset by InitPanel.
    /// </summary>
    private DateTime m_countForBattleTime;

    /// <summary>
    /// The handler is assigned before LoadEffect and InitializePanel, so both the setup and the
    /// first Update already see it. The shared background image is switched off while the panel
    /// exists.
    /// </summary>
    public static BattlePanel Creat(BattlePanel.IHandler handler, AssetParameter assetParameter)
    {
        GameObject prefab = AssetBundleManager.LoadAsset<GameObject>("UI/Prefabs/BattlePanel/BattlePanel", assetParameter);
        BattlePanel component = UnityEngine.Object.Instantiate(prefab).GetComponent<BattlePanel>();
        component.m_handler = handler;
        component.LoadEffect(assetParameter);
        component.InitializePanel();
        Client.Main.Instance.UIRoot.DoAcitveBackgroundImage(false);
        return component;
    }

    public void InitPanel()
    {
        GameModeTemplate gameModeTemplate = m_handler.OnGetGameMode();
        // The ranking block is shown only in Tradition, Item and Vip modes, and only then is the
        // periodic ranking refresh started below.
        m_rankObject.SetActive(gameModeTemplate.Mode == GameModeTemplate.GameMode.Tradition || gameModeTemplate.Mode == GameModeTemplate.GameMode.Item || gameModeTemplate.Mode == GameModeTemplate.GameMode.Vip);
        m_vipObject.SetActive(gameModeTemplate.Mode == GameModeTemplate.GameMode.Vip);
        m_injectObject.SetActive(gameModeTemplate.Mode == GameModeTemplate.GameMode.Infect);
        m_energyTextObject.SetActive(gameModeTemplate.Mode != GameModeTemplate.GameMode.Infect);
        bool isSurvival = gameModeTemplate.Mode == GameModeTemplate.GameMode.Survival;
        m_survivorObject.SetActive(isSurvival);
        m_assaultObject.SetActive(value: false);
        // The survival HP bar spans one sprite width per HP point. For example, a 20-px sprite
        // with PerHp 3 gives a 60-px bar. The filled icon is shifted left by half that width and
        // pivoted on its left edge, so SetSurvivorHp shrinks it from the right while its left end
        // stays put.
        if (isSurvival)
        {
            uint perHp = ((SurvivalGameModeTemplate)gameModeTemplate).PerHp;
            float hpBarWidth = m_survivorHpIcon.sprite.rect.size.x * perHp;
            m_survivorNullHpIcon.rectTransform.sizeDelta = new Vector2(hpBarWidth, m_survivorHpIcon.sprite.rect.size.y);
            m_survivorHpIcon.rectTransform.sizeDelta = new Vector2(hpBarWidth, m_survivorHpIcon.sprite.rect.size.y);
            m_survivorHpIcon.rectTransform.localPosition = new Vector3((0f - hpBarWidth) / 2f, m_survivorHpIcon.rectTransform.localPosition.y);
            m_survivorHpIcon.rectTransform.pivot = new Vector2(0f, 0.5f);
        }
        if (m_rankObject.activeSelf)
        {
            // The first refresh runs immediately and then once a second, until a CancelInvoke call
            // stops it.
            InvokeRepeating("ResetOrderData", 0f, 1f);
        }
        m_countForBattleTime = DateTime.Now;
    }

    private void Start()
    {
        // The ping coroutine needs a logged-in user, because it reads that user's PingLogic every
        // second.
        if (Client.Main.Instance.User != null)
        {
            StartCoroutine(GetPing());
        }
        m_waitForBattleTime = Convert.ToDateTime(Client.Main.Instance.PrefsManager.StartBattleTime);
    }

    /// <summary>
    /// Runs for the panel's lifetime. Each second it shows the delay and tints the text and wifi
    /// icon: above 300 is red, above 100 is yellow, otherwise green. A delay of 150 therefore shows
    /// yellow.
    /// </summary>
    private IEnumerator GetPing()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);
            uint netDelayTime = Client.Main.Instance.User.PingLogic.NetDelayTime;
            m_pingNum.text = netDelayTime + "ms";
            Color color = Color.green;
            if (netDelayTime > 300)
            {
                color = Color.red;
            }
            else if (netDelayTime > 100)
            {
                color = Color.yellow;
            }
            m_pingNum.color = color;
            m_wifiImage.color = color;
        }
    }

    public PlayerInfoItem CreatPlayerInfo(PlayerInfoItem.Content content, PlayerInfoItem.IHandler handler)
    {
        // A new row is cloned from the prefab under the player-info parent for each call; the
        // caller keeps the returned item.
        PlayerInfoItem component = TransformHelper.AddChild(m_playerInfoParent, m_playerInfoPrefab.transform).GetComponent<PlayerInfoItem>();
        component.Reset(content, handler);
        return component;
    }

    private void LoadEffect(AssetParameter assetParameter)
    {
        // The speed-up effect is parented to the speed-up button, reset to its local origin,
        // pushed forward on z, and hidden until SetSpeedupEffect shows it.
        m_speedupEffect = UnityEngine.Object.Instantiate(AssetBundleManager.LoadAsset<GameObject>("Effects/Prefabs/efb_003", assetParameter), m_speedupButton);
        TransformHelper.Reset(m_speedupEffect.transform);
        m_speedupEffect.transform.localPosition = new Vector3(0f, 0f, 1f);
        m_speedupEffect.SetActive(value: false);
    }

    /// <summary>
    /// Forwards the movement direction to the handler only when it changes and is non-zero. A zero
    /// direction still replaces m_lastMoveDir. So releasing the stick and pushing the same way
    /// again re-sends that direction.
    /// </summary>
    private void ApplyWASD()
    {
        m_useJoystick = true;
        Vector2 moveDir = m_uGUIJoystick.Dir;
        if (!m_useJoystick)
        {
            float horizontal = Input.GetAxisRaw("Horizontal");
            float vertical = Input.GetAxisRaw("Vertical");
            moveDir = new Vector2(horizontal, vertical).normalized;
        }
        if (m_lastMoveDir != moveDir)
        {
            if (Vector2.zero != moveDir && m_handler != null)
            {
                m_handler.OnJoyStickCallback(moveDir);
            }
            m_lastMoveDir = moveDir;
        }
    }

    private void Update()
    {
        ApplyWASD();
        // Each countdown ticks by the frame time, and RemoveAll discards those that report they
        // are finished.
        m_countdownTimeTexts.RemoveAll((TimeHelper.CountdownTimeText<Text> c) => !c.OnUpdate(Time.deltaTime));
        if (m_quitBtnTipTime != null)
        {
            m_quitBtnTipTime.OnUpdate(Time.deltaTime);
        }
        // The wait-time count-up is refreshed only before the battle starts; afterwards it keeps
        // its last text.
        if (!m_handler.OnBatting())
        {
            m_waitTime.text = string.Format(Client.Main.Instance.LocalizationSet.StringTable["BattlePanel.Text.WaitTime"], TimeHelper.ToString(DateTime.Now - m_waitForBattleTime, "mm:ss"));
        }
        m_survivorCountTime.text = string.Format(Client.Main.Instance.LocalizationSet.StringTable["BattlePanel.Text.CountTime"], TimeHelper.ToString(DateTime.Now - m_countForBattleTime, "mm:ss"));
        // The tip appears while the button is held but the handler reports that speed-up is not
        // possible.
        SetSpeedUpTip(Speedup && !m_handler.CanSpeedup());
    }

    /// <summary>
    /// Adds copies of the own-rank row only when fewer than rankingDatas.Length exist, then fills
    /// the first rankingDatas.Length items with ranks 1..n in array order and hides the rest. The
    /// incoming order is taken to be the standing.
    /// </summary>
    private void ResetOrderData()
    {
        int myRank = 0;
        // myRank is filled by the handler through the out parameter; the initial 0 is only a
        // default.
        BattlePanelRankingItem.Content[] rankingDatas = m_handler.OnGetRankingDatas(out myRank);
        BattlePanelRankingItem[] newRankingItems = new BattlePanelRankingItem[0];
        if (rankingDatas.Length > m_battlePanelRankingItems.Count)
        {
            // Only the shortfall is cloned. For example, with 5 pooled rows and 8 entries, 3
            // copies of the own-rank row are added.
            newRankingItems = TransformHelper.AddChild<BattlePanelRankingItem>(m_rankContent, m_myRankContent.transform, rankingDatas.Length - m_battlePanelRankingItems.Count);
        }
        m_battlePanelRankingItems.AddRange(newRankingItems);
        // The zero-based rank from the handler is shown one-based, so 0 displays as 1.
        m_myRankContent.ResetRank(myRank + 1);
        for (int i = 0; i < rankingDatas.Length; i++)
        {
            // This writes the position into the handler's Content objects themselves, so the row
            // later reads the assigned rank.
            rankingDatas[i].Rank = i + 1;
            m_battlePanelRankingItems[i].gameObject.SetActive(value: true);
            m_battlePanelRankingItems[i].Reset(rankingDatas[i]);
        }
        for (int k = rankingDatas.Length; k < m_battlePanelRankingItems.Count; k++)
        {
            m_battlePanelRankingItems[k].gameObject.SetActive(value: false);
        }
        // Colour and top image are applied only to rows created in this call, using the ranks just
        // assigned. The cast requires the handler to be a BattlingProcess whenever rows are added.
        for (int j = 0; j < newRankingItems.Length; j++)
        {
            newRankingItems[j].SetColorAndTopImage(((BattlingProcess)m_handler).AssetParameter);
        }
    }

    public void OnSkinButtonClick(string name)
    {
        // Names containing "efa_" are stored as the slip skin; all others become the default skin.
        // Either way, the process stack is cleared and a fresh battle process is pushed.
        if (!name.Contains("efa_"))
        {
            DataConfig.Instance.DefaultSkinName = name;
        }
        else
        {
            DataConfig.Instance.DefaultSlipSkinName = name;
        }
        Client.Main.Instance.ProcessMgr.Clear();
        Client.Main.Instance.ProcessMgr.Push(new BattleProcess(new BattleProcess.BattleParam
        {
            ScenePath = "Scene/Battle",
            ActiveId = 2u
        }));
    }

    public void OnUseItemClick()
    {
        m_handler.OnUseItem();
    }

    public void SetSkillNum(uint itemId, uint num)
    {
        // The count is ignored unless it belongs to the item last set by SetSkillIcon. Before any
        // icon is set, m_itemId is 0.
        if (m_itemId == itemId)
        {
            m_skillNum.text = num.ToString();
        }
    }

    public void SetSkillIcon(uint itemId, Sprite sprite)
    {
        // Setting an icon always reveals the skill slot. A null sprite keeps the previous sprite
        // but still switches the tracked item.
        m_skillIcon.transform.parent.gameObject.SetActive(value: true);
        m_itemId = itemId;
        if ((UnityEngine.Object)sprite != (UnityEngine.Object)null)
        {
            m_skillIcon.sprite = sprite;
        }
    }

    public void SetPlayerData(int playerNum, int maxPlayerNum)
    {
        if (m_assaultObject.activeSelf)
        {
            m_assaultObject.SetActive(value: true);
        }
        m_playerNum.text = string.Format(Client.Main.Instance.LocalizationSet.StringTable["BattlePanel.Text.WaitPlayer"], playerNum, maxPlayerNum);
    }

    public void SetInjectData(int injectNum, int survivorNum)
    {
        m_survivorText.text = string.Format(Client.Main.Instance.LocalizationSet.StringTable["BattlePanel.Text.Survivor"], survivorNum);
        m_infectedText.text = string.Format(Client.Main.Instance.LocalizationSet.StringTable["BattlePanel.Text.Infected"], injectNum);
    }

    public void SetVipData(string vipName)
    {
        // A null or empty name hides the VIP text. The format is still applied to it.
        bool hasVip = !string.IsNullOrEmpty(vipName);
        if (m_vipText.gameObject.activeSelf != hasVip)
        {
            m_vipText.gameObject.SetActive(hasVip);
        }
        m_vipText.text = string.Format(Client.Main.Instance.LocalizationSet.StringTable["BattlePanel.Text.VIP"], vipName);
    }

    public void SetSurvivorHp(uint HpNum)
    {
        // Width is HP points times the sprite width. For example, 2 HP with a 20-px sprite gives
        // 40 px, measured from the left pivot set in InitPanel.
        m_survivorHpIcon.rectTransform.sizeDelta = new Vector2(HpNum * m_survivorHpIcon.sprite.rect.size.x, m_survivorHpIcon.sprite.rect.size.y);
    }

    public void SetSurvivorNum(int survivorNum)
    {
        m_survivorNumText.text = string.Format(Client.Main.Instance.LocalizationSet.StringTable["BattlePanel.Text.Survivor1"], survivorNum);
    }

    public void OnSpeeupPointerUp()
    {
        m_speedup = false;
        m_handler.OnSpeedup(m_speedup);
    }

    public void OnSpeeupPointerDown()
    {
        m_speedup = true;
        m_handler.OnSpeedup(m_speedup);
    }

    /// <summary>
    /// Dragging off the button releases speed-up, just as lifting the pointer does.
    /// </summary>
    public void OnSpeeupPointerExit()
    {
        m_speedup = false;
        m_handler.OnSpeedup(m_speedup);
    }

    public void OnAddButtonClick()
    {
        m_handler.OnAddEnergy();
    }

    public void OnSubButtonClick()
    {
        m_handler.OnSubEnergy();
    }

    public void OnQuitButtonClick()
    {
        m_handler.OnSnakeQuit();
    }

    /// <summary>
    /// Two-tap quit: the first tap starts a 3000-long countdown on the tip text, ticked by Update.
    /// A second tap before it ends calls OnSnakeQuit.
    /// </summary>
    public void OnQuitButton1Click()
    {
        if (m_quitBtnTipTime != null)
        {
            m_handler.OnSnakeQuit();
            return;
        }
        m_quitBtnTipTime = new TimeHelper.CountdownTimeText<Text>(3000u, m_quitBtnTip, null, true, delegate
        {
            m_quitBtnTipTime = null;
        });
    }

    public void OnWatchNextButtonClick()
    {
        // CancelInvoke with no arguments stops every pending Invoke on this component. That
        // includes the ranking refresh and the auto-switch scheduled by SetWatchActive.
        CancelInvoke();
        m_handler.OnWatchButton(next: true);
    }

    public void OnWatchLastButtonClick()
    {
        CancelInvoke();
        m_handler.OnWatchButton(next: false);
    }

    public void SetMyRankData(BattlePanelRankingItem.Content rankData)
    {
        m_myRankContent.Reset(rankData);
    }

    public void SetQuitButtonActive(bool active)
    {
        m_quitButton.SetActive(active);
    }

    /// <summary>
    /// Watch mode swaps the control area for the watch buttons. A switch to the next target is
    /// scheduled after 2 seconds whatever the flag's value.
    /// </summary>
    public void SetWatchActive(bool active)
    {
        m_speedUpBtnTip.gameObject.SetActive(!active);
        m_watch.SetActive(active);
        m_control.SetActive(!active);
        Invoke("OnWatchNextButtonClick", 2f);
    }

    public void SetVipActiveTime(uint activeTime)
    {
        // Remaining time is shown as whole seconds; the "0" format rounds the fraction.
        m_countdownTimeTexts.Add(new TimeHelper.CountdownTimeText<Text>(activeTime, m_vipText, delegate(Text stext, TimeSpan timep)
        {
            stext.text = string.Format(Client.Main.Instance.LocalizationSet.StringTable["BattlePanel.Text.VIPActive"], timep.TotalSeconds.ToString("0"));
        }));
    }

    public void SetStartTime(uint startTime)
    {
        m_assaultObject.SetActive(value: false);
        m_startTimeText.gameObject.SetActive(value: true);
        // The countdown is started 1000 above the given time.
        m_countdownTimeTexts.Add(new TimeHelper.CountdownTimeText<Text>(startTime + 1000u, m_startTimeText));
    }

    public void SetEndTime(uint endTime)
    {
        m_countdownTimeTexts.Add(new TimeHelper.CountdownTimeText<Text>(endTime, m_endTimeText, delegate(Text stext, TimeSpan timep)
        {
            stext.text = TimeHelper.ToString(timep, "mmss");
        }));
    }

    public void SetEnergyValue(uint energy)
    {
        m_energyText.text = string.Format(Client.Main.Instance.LocalizationSet.StringTable["BattlePanel.Text.Energy"], energy);
        // The own-rank row mirrors the same energy value.
        m_myRankContent.ResetEnergy(energy);
    }

    public void SetKillNumValue(uint num)
    {
        m_killNumText.text = string.Format(Client.Main.Instance.LocalizationSet.StringTable["BattlePanel.Text.KilledNum"], num);
    }

    /// <summary>
    /// The effect is toggled only when the requested state differs from its current state.
    /// </summary>
    public void SetSpeedupEffect(bool show)
    {
        if (show != m_speedupEffect.activeSelf)
        {
            m_speedupEffect.SetActive(show);
        }
    }

    public void SetSpeedUpTip(bool show)
    {
        if (show != m_speedUpBtnTip.gameObject.activeSelf)
        {
            m_speedUpBtnTip.gameObject.SetActive(show);
        }
    }

    public RectTransform SmailMapRoot => m_smailMap;

    public bool Speedup => m_speedup;

    public Vector2 Dir => m_lastMoveDir;
}
