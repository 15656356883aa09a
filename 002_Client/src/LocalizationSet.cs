/*
 * Holds the string table and sprites for the language chosen in Client.Main.Instance.PrefsManager,
 * loaded from asset bundles under Localization/<language>. SetChange reloads both, then tells
 * every GameUI under the UI root, inactive ones included, so they can refresh their text and
 * images.
 */
using System.Collections.Generic;
using UnityEngine;


class LocalizationSet
{
    private const string ImagePath = "Localization/{0}/Image/{1}";
    private const string LocalizationRootPath = "Localization/{0}/Image";
    private const string TextablePath = "Localization/{0}/Textable";

    private StringTable m_stringTable;

    private Dictionary<string, Sprite> m_allSprite = new Dictionary<string, Sprite>();
     

    public LocalizationSet()
    {
        ReloadLocalizationSet();
    }

    public void ReloadLocalizationSet()
    {
        // Both loads share one AssetParameter, which the using block disposes once loading is
        // done.
        using (var lazy = new AssetParameter())
        {
            m_allSprite = new Dictionary<string, Sprite>();
            m_stringTable = Client.AssetBundleHelper.LoadStringTable(string.Format(TextablePath, Client.Main.Instance.PrefsManager.Language.ToString()), lazy);
            var sprites = AssetBundleManager.LoadAssets<Sprite>(string.Format(LocalizationRootPath, Client.Main.Instance.PrefsManager.Language.ToString()), lazy);
            foreach (var item in sprites)
            {
                // Keyed by sprite name; two sprites with the same name make Add throw.
                m_allSprite.Add(item.name, item);
            }
        }
    }

    public Sprite GetLocalizationSprite(string spriteName)
    {
        return m_allSprite[spriteName];
    }

    public void SetChange()
    {
        // The reload must come first so the notified components read the new language.
        ReloadLocalizationSet();
        var uiLocalization = Client.Main.Instance.UIRoot.GetComponentsInChildren<Client.GameUI>(true);
        foreach (var ui in uiLocalization)
        {
            ui.LocalizationSetChanged();  
        }
    }

    public StringTable StringTable { get { return m_stringTable; } }

    public interface ihander
    {
        void OnSetChanged();
    }
}
