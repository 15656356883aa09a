/*
 * Sets the sibling Image's sprite from the current localization set by m_spriteName, on Start and
 * again when OnSetChanged runs after a language change.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class LocalizationImage : MonoBehaviour
{
    [SerializeField]
    private string m_spriteName;

    private Image m_image;

    void Start()
    {
        m_image = GetComponent<Image>();

        ResetImage();
    }

    public void OnSetChanged()
    {
        ResetImage();
    }

    private void ResetImage()
    {
        // Throws KeyNotFoundException if the loaded set has no sprite with this name.
        m_image.sprite = Client.Main.Instance.LocalizationSet.GetLocalizationSprite(m_spriteName);
    }

    public string SpriteName
    {
        get
        {
            return m_spriteName;
        }

        set
        {
            m_spriteName = value;
        }
    }
}
