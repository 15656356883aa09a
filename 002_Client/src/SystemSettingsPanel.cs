/*
 * Settings panel that forwards register, quit and back actions to its handler and keeps the music
 * toggles in step with the audio manager's AudioOpen flag. Creat only prepares the panel, so
 * Initialize(handler) must be called before any button event.
 */
using Client;
using UnityEngine;
using UnityEngine.UI;
internal class SystemSettingsPanel : GameUIPanel
{
    public interface IHandler
    {
        void OnRegist();
        void OnQuit();
        void OnBack();
    }
    private IHandler m_handler;
    [SerializeField]
    private Button m_registBtn;
    [SerializeField]
    private Toggle m_musicOpenBtn;
    [SerializeField]
    private Toggle m_musicCloseBtn;
    [SerializeField]
    private Text m_registText;

    public static SystemSettingsPanel Creat(AssetParameter assetParameter)
    {
        GameObject prefab = AssetBundleManager.LoadAsset<GameObject>("UI/Prefabs/SystemSettingsPanel/SystemSettingsPanel", assetParameter);

        SystemSettingsPanel systemSettingsPanel = Instantiate(prefab.GetComponent<SystemSettingsPanel>());
        systemSettingsPanel.Initialize();

        return systemSettingsPanel;
    }

    public void Initialize(IHandler handler)
    {
        m_handler = handler;
    }

    /// <summary>
    /// Listeners are removed while isOn is set, so restoring the stored value does not write it
    /// back through OnToggleChange; only the open toggle listens, and its value becomes AudioOpen.
    /// The register button shows only in tourist mode.
    /// </summary>
    public void Reset(bool touristsMode)
    {
        var value = Main.Instance.AudioManager.AudioOpen;
        m_musicOpenBtn.onValueChanged.RemoveAllListeners();
        m_musicCloseBtn.isOn = !value;
        m_musicOpenBtn.isOn = value;
        m_musicOpenBtn.onValueChanged.AddListener(OnToggleChange);
        m_registText.text = touristsMode ? Main.Instance.LocalizationSet.StringTable["SystemSettingsPanel.Text.UnRegist"] : Main.Instance.LocalizationSet.StringTable["SystemSettingsPanel.Text.Registed"];
        m_registBtn.gameObject.SetActive(touristsMode);
    }
    private void Initialize()
    {
        InitializePanel(null);
    }

    public void RegistEvent()
    {
        m_handler.OnRegist();
    }

    public void QuitEvent()
    {
        m_handler.OnQuit();
    }

    public void Back()
    {
        m_handler.OnBack();
    }

    /// <summary>
    /// Clicking outside the panel backs out the same way as the back button.
    /// </summary>
    public override void OnClickBackground()
    {
        m_handler.OnBack();
    }

    public void OnToggleChange(bool value)
    {
        Main.Instance.AudioManager.AudioOpen = value;
    }
}
