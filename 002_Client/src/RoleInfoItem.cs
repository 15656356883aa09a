/*
 * Fills the profile panel for either the local player or another player, depending on whether
 * OtherPlayerData.PlayerId has a value. For another player it uses the passed name, sex, level and
 * id, and lists the skins whose drop item's SkinId is in the server's OwnedSkinIds. For the local
 * player it reads Main.Instance.User.Entry and lists the skins whose drop item id is a key of
 * OwnedDropItemData. Both paths then fill in fan and follow counts, one image per skin and eight
 * stats. The name and icon buttons forward to the handler, and UpdateNewName and ResetIconImage
 * refresh the view after a change.
 */
using System.Collections.Generic;
using System.Linq;
using Client;
using DevCommon.Message.User;
using DevCommon.Snake.Config.GameEntry;
using UnityEngine;
using UnityEngine.UI;

internal class RoleInfoItem : Client.UIItem
{
    [SerializeField]
    private Text m_palyerName;
    [SerializeField]
    private Text m_playerLevel;
    [SerializeField]
    private Slider m_playerExp;
    [SerializeField]
    private Text m_fansNum;
    [SerializeField]
    private Text m_attentionNum;
    [SerializeField]
    private RawImage m_playerIcon;
    [SerializeField]
    private Image m_playerSex;
    [SerializeField]
    private Text m_userId;
    [SerializeField]
    private Transform m_skinsContentItem;

    [SerializeField]
    private GameObject m_changeDataBtn;

    [SerializeField]
    private Text m_title;

    /// <summary>
    /// Reset fills indices 0–7 in a fixed order, so the list needs at least eight entries.
    /// </summary>
    [SerializeField]
    private List<Text> m_attValues = new List<Text>(8);

    private IHandler m_handler;

    public void Initialize(IHandler handler)
    {
        m_handler = handler;
    }

    public void UpdateNewName()
    {
        m_palyerName.text = Main.Instance.User.Entry.PlayerName;
        string sexSpriteName = ValueHelper.GetSexSpriteName(Main.Instance.User.Entry.Sex);
        // The handler is cast to RoleInfoProcess for its AssetParameter, so it must be a
        // RoleInfoProcess.
        m_playerSex.GetComponent<Image>().overrideSprite = AssetBundleManager.LoadAsset<Sprite>((sexSpriteName), ((RoleInfoProcess) m_handler).AssetParameter);
    }

    public void OnClickChangeNameBtn()
    {
        m_handler.UpdateName();
    }

    public void OnClickChangeIconBtn()
    {
        m_handler.UpImage();
    }

    public void Reset(RoleInfoProcess.OtherPlayerData otherPlayerData, Content content)
    {
        // The user id and the change-data button are shown only on the player's own profile; the
        // other player's id text is still set, but it stays hidden.
        m_userId.gameObject.SetActive(!otherPlayerData.PlayerId.HasValue);
        m_changeDataBtn.gameObject.SetActive(!otherPlayerData.PlayerId.HasValue);
        List<ShopItemTemplate> headSkins;
        if (otherPlayerData.PlayerId.HasValue)
        {
            m_palyerName.text = otherPlayerData.Name;
            string sexSpriteName = ValueHelper.GetSexSpriteName(otherPlayerData.Sex);
            m_playerLevel.text = otherPlayerData.Level.ToString();
            m_playerSex.GetComponent<Image>().overrideSprite = AssetBundleManager.LoadAsset<Sprite>((sexSpriteName), ((RoleInfoProcess) m_handler).AssetParameter);
            IconDownloader.Create(m_playerIcon, otherPlayerData.PlayerId.Value);
            m_userId.text = string.Format(Main.Instance.LocalizationSet.StringTable["RoleInfoPanel.PlayerUserId"],otherPlayerData.PlayerId);
            m_title.text = string.Format(Main.Instance.LocalizationSet.StringTable["RoleInfoPanel.OtherPlayerInfo"], otherPlayerData.Name);
            // A skin shop item is listed when its drop item, read as a SkinDropItemTemplate, has a
            // SkinId in OwnedSkinIds; a null OwnedSkinIds lists nothing.
            headSkins = DevCommon.Snake.Config.DataConfig.Instance.ShopItemTemplate.TElements.Where(t =>
                t.Type == ShopItemTemplate.ShopType.Skin && content.UserBaseInfoResultMessage.OwnedSkinIds != null &&
                content.UserBaseInfoResultMessage.OwnedSkinIds.ToList().Contains(
                    ((SkinDropItemTemplate) DevCommon.Snake.Config.DataConfig.Instance
                        .DropItemTemplate[t.ActiveItemTemplate.DropItemId]).SkinId)).ToList();
        }
        else
        {
            // Name and sex sprite come from the shared method that a rename also calls.
            UpdateNewName();
            m_playerLevel.text = Main.Instance.User.Entry.Level.ToString();
            // The exp slider is set only for the own profile; another player's view keeps whatever
            // value it had.
            m_playerExp.value = Main.Instance.User.Entry.Progress;
            IconDownloader.Create(m_playerIcon, Main.Instance.User.Entry.UserId);
            m_title.text = Main.Instance.LocalizationSet.StringTable["RoleInfoPanel.Info"];
            m_userId.text = string.Format(Main.Instance.LocalizationSet.StringTable["RoleInfoPanel.PlayerUserId"], Main.Instance.User.Entry.UserId);

            // Own skins are matched by drop item id against the keys of the owned drop items.
            headSkins = DevCommon.Snake.Config.DataConfig.Instance.ShopItemTemplate.TElements.Where(t =>
                t.Type == ShopItemTemplate.ShopType.Skin
                && Main.Instance.User.Entry.OwnedDropItemData.ContainsKey(t.ActiveItemTemplate.DropItemId)).ToList();
        }
        // The localized text holds a literal backslash-n, which Replace turns into a real line
        // break.
        m_fansNum.text = string.Format(Main.Instance.LocalizationSet.StringTable["RoleInfoPanel.Fensi"],
                content.UserBaseInfoResultMessage.FanCount).Replace("\\n","\n");
        m_attentionNum.text = string.Format(Main.Instance.LocalizationSet.StringTable["RoleInfoPanel.Guanzhu"],
                        content.UserBaseInfoResultMessage.FollowCount).Replace("\\n", "\n");

        int count = headSkins.Count;
        // The loop afterwards expects at least count children under m_skinsContentItem, each with
        // a Pic child.
        TransformHelper.AddChild(m_skinsContentItem, count);
        for (int i = 0; i < count; i++)
        {
            Image imageSkin = m_skinsContentItem.GetChild(i).Find("Pic").GetComponent<Image>();
            // The sprite path is the skin preview folder followed by the shop item's Resource
            // name.
            imageSkin.overrideSprite = AssetBundleManager.LoadAsset<Sprite>(("UI/Image/SnakePreview/Skins/"+(headSkins[i].Resource)), ((RoleInfoProcess) m_handler).AssetParameter);
            imageSkin.SetNativeSize();
        }

        m_attValues[0].text = content.UserBaseInfoResultMessage.TotalKillNum.ToString();
        m_attValues[1].text = content.UserBaseInfoResultMessage.MaxContinuousKillNum.ToString();
        m_attValues[2].text = content.UserBaseInfoResultMessage.MaxKillNum.ToString();
        m_attValues[3].text = content.UserBaseInfoResultMessage.MaxLength.ToString();

        m_attValues[4].text = content.UserBaseInfoResultMessage.TotalLength.ToString();
        m_attValues[5].text = content.UserBaseInfoResultMessage.TotalDeadNum.ToString();
        m_attValues[6].text = content.UserBaseInfoResultMessage.TotalBattleNum.ToString();
        m_attValues[7].text = content.UserBaseInfoResultMessage.TotalBattleFirstNum.ToString();
    }

    public void ResetIconImage(Texture2D newImage)
    {
        // The downloader's cached texture is replaced too, so it holds the new icon rather than
        // the old one.
        // A player with no image yet has no loader (IconDownloader.Create with no url).
        var downloader = m_playerIcon.GetComponent<IconDownloader>();
        if (downloader != null && downloader.TextureLoader != null) downloader.TextureLoader.Texture = newImage;
        m_playerIcon.texture = newImage;
    }

    public class Content : RoleInfoPanel.Content
    {
        public UserBaseInfoResultMessage UserBaseInfoResultMessage;
    }

    public interface IHandler
    {
        void UpdateName();

        void UpImage();
    }
}
