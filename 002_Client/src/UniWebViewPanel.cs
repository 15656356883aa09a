/*
 * Opens a URL and tells its handler when the page has closed. On Android it passes QuitEvent to
 * Main.OpenUrl as a callback; elsewhere it uses Application.OpenURL and registers no callback, so
 * OnQuit is reached only through QuitEvent.
 */
using UnityEngine;
using Client;
using UnityEngine.UI;

internal class UniWebViewPanel : GameUIPanel
{
    public interface IHandler
    {
        void OnQuit();
    }

    private IHandler m_handler;

    public static UniWebViewPanel Creat(AssetParameter assetParameter)
    {
        GameObject prefab = AssetBundleManager.LoadAsset<GameObject>("UI/Prefabs/UniWebViewPanel/UniWebViewPanel", assetParameter);
        UniWebViewPanel panel = Instantiate(prefab.GetComponent<UniWebViewPanel>());
        // The private Initialize only sets up the panel; the handler comes later through the
        // public Initialize overload.
        panel.Initialize();
        return panel;
    }

    public void Initialize(IHandler handler)
    {
        m_handler = handler;
    }

    public void Reset(string url)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            Main.OpenUrl(url, () => QuitEvent());
        }
        else
        {
            Application.OpenURL(url);
        }

    }

    private void Initialize()
    {
        InitializePanel(null);
    }

    public void QuitEvent()
    {
        // Initialize(handler) must have been called before this runs, since m_handler is used
        // without a check.
        m_handler.OnQuit();
    }
}
