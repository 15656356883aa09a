/*
 * Recolors a Button's text labels, outline effects and icons to match a named visual state. Awake
 * records each element's current color as its normal color, overwriting the field defaults, so
 * whatever the scene authored becomes the Normal and Hover look. SetState then applies the
 * matching per-element color to every icon, then every label, then every outline. The Interactable
 * setter calls SetState with Disabled or Normal before toggling the Button itself, and Button
 * exposes the component fetched in Awake.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ButtonExtension : MonoBehaviour
{
    [Serializable]
    public class LabelObject
    {
        public Text label;
        /// <summary>
        /// Hidden because Awake replaces it with the label's own color, so a value set here has no
        /// effect once Awake has run.
        /// </summary>
        [HideInInspector]
        public Color normalColor = new Color(255f / 255f, 255f / 255f, 216f / 255f, 255f / 255f);
        public Color pressedColor = new Color(255f / 255f, 255f / 255f, 255f / 255f, 255f / 255f);
        public Color disabledColor = new Color(98f / 255f, 84f / 255f, 63f / 255f, 255f / 255f);
    }

    [Serializable]
    public class OutlineObject
    {
        /// <summary>
        /// Outline whose EffectColor is swapped per state; that setter marks the graphic's vertices
        /// dirty, so each state change rebuilds the outline mesh.
        /// </summary>
        public OptimizeOutline8x outline;
        [HideInInspector]
        public Color effectNormalColor = new Color(58f / 255f, 7f / 255f, 0f, 255f / 255f);
        public Color effectPressedColor = new Color(202f / 255f, 95f / 255f, 0f, 255f / 255f);
        public Color effectDisabledColor = new Color(70f / 255f, 56f / 255f, 35f / 255f, 255f / 255f);
    }

    [Serializable]
    public class IconObject
    {
        public Image icon;
        /// <summary>
        /// Like the label and outline normal colors, replaced in Awake by the icon's current color.
        /// </summary>
        [HideInInspector]
        public Color iconNormalColor = new Color(0.7f, 0.7f, 0.7f, 1f);
        public Color iconPressedColor = Color.white;
        public Color iconDisabledColor = new Color(0.3f, 0.3f, 0.3f, 1f);
    }

    public LabelObject[]     m_labels;
    public OutlineObject[]   m_labelOutlines;
    public IconObject[]      m_icons;
    
    private Button           m_button;
    
    private void Awake()
    {
        // RequireComponent guarantees the Button. Every entry in the three arrays must have its
        // label, outline or icon assigned, because the loops below read its color without a null
        // check.
        m_button = GetComponent<Button>();
        if (m_labels != null)
        {
            for (int i = 0; i < m_labels.Length; i++)
            {
                m_labels[i].normalColor = m_labels[i].label.color;
            }
        }
        if (m_labelOutlines != null)
        {
            for (int i = 0; i < m_labelOutlines.Length; i++)
            {
                m_labelOutlines[i].effectNormalColor = m_labelOutlines[i].outline.EffectColor;
            }
        }
        if (m_icons != null)
        {
            for (int i = 0; i < m_icons.Length; i++)
            {
                m_icons[i].iconNormalColor = m_icons[i].icon.color;
            }
        }
    }

    /// <summary>
    /// Accepts Normal, Hover, Pressed or Disabled, and Hover uses the same colors as Normal. Any
    /// other string throws ArgumentException at the first element visited, before anything is
    /// recolored. If all three arrays are null or empty, an unknown state does nothing instead of
    /// throwing.
    /// </summary>
    public void SetState(string state)
    {
        if (m_icons != null)
        {
            foreach (IconObject item in m_icons)
            {
                switch (state)
                {
                    case "Normal":
                        item.icon.color = item.iconNormalColor;
                        break;
                    case "Hover":
                        item.icon.color = item.iconNormalColor;
                        break;
                    case "Pressed":
                        item.icon.color = item.iconPressedColor;
                        break;
                    case "Disabled":
                        item.icon.color = item.iconDisabledColor;
                        break;
                    default:
                        throw new System.ArgumentException(string.Format("Unknown state '{0}'", state), "state");
                }
            }
        }
        if (m_labels != null)
        {
            foreach (LabelObject item in m_labels)
            {
                switch (state)
                {
                    case "Normal":
                        item.label.color = item.normalColor;
                        break;
                    case "Hover":
                        item.label.color = item.normalColor;
                        break;
                    case "Pressed":
                        item.label.color = item.pressedColor;
                        break;
                    case "Disabled":
                        item.label.color = item.disabledColor;
                        break;
                    default:
                        throw new System.ArgumentException(string.Format("Unknown state '{0}'", state), "state");
                }
            }
        }
        if (m_labelOutlines != null)
        {
            foreach (OutlineObject item in m_labelOutlines)
            {
                switch (state)
                {
                    case "Normal":
                        item.outline.EffectColor = item.effectNormalColor;
                        break;
                    case "Hover":
                        item.outline.EffectColor = item.effectNormalColor;
                        break;
                    case "Pressed":
                        item.outline.EffectColor = item.effectPressedColor;
                        break;
                    case "Disabled":
                        item.outline.EffectColor = item.effectDisabledColor;
                        break;
                    default:
                        throw new System.ArgumentException(string.Format("Unknown state '{0}'", state), "state");
                }
            }
        }
    }
        
    /// <summary>
    /// Write-only. Needs Awake to have run, since it uses the button cached there. The colors
    /// change before the Button's interactable flag is set.
    /// </summary>
    public bool Interactable
    {  
        set
        { 
            if (!value)
            {
                SetState("Disabled");
            }
            else
            {
                SetState("Normal");
            }

            m_button.interactable = value;
        }
    }

    public Button Button
    {
        get
        {
            return m_button;
        }
    }
}
