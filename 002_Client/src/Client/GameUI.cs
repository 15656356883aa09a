/*
 * Provides base behaviour for UI components: a cached RectTransform, a Show property that toggles
 * the GameObject only when the state changes, and cached localization components that are
 * refreshed together when the language set changes. GameUIPanel adds panel setup that parents the
 * panel under the UI root or another panel and creates a background image from a model when none
 * exists.
 */
using DevCommon;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Client
{
    class GameUI : MonoBehaviour
    {
        private RectTransform m_rectTran;

        private Localization[] m_localizations;

        private LocalizationImage[] m_localizationImages;

        public UIRoot UIRoot
        {
            get { return Main.Instance.UIRoot; }
        }

        public RectTransform RectTran
        {
            get
            {
                // Looked up on first access and cached afterwards.
                if(m_rectTran == null)
                {
                    m_rectTran = GetComponent<RectTransform>();
                }
                return m_rectTran;
            }
        }

        public bool Show
        {
            get { return gameObject.activeSelf; }
            set
            {
                // Skips SetActive when the state already matches.
                if(gameObject.activeSelf !=value)
                {
                    gameObject.SetActive(value);
                }
            }
        }

        public void InitializeLocalizations()
        {
            if(m_localizations == null)
            {
                // The true argument includes inactive children, so hidden parts of the UI are
                // refreshed too.
                m_localizations = this.GetComponentsInChildren<Localization>(true);
            }
            if (m_localizationImages == null)
            {
                m_localizationImages = this.GetComponentsInChildren<LocalizationImage>(true);
            }
        }

        public void LocalizationSetChanged()
        {
            // Requires InitializeLocalizations to have run first; both arrays are null until then.
            foreach(var l in m_localizations)
            {
                l.OnSetChanged();
            }
            foreach (var l in m_localizationImages)
            {
                l.OnSetChanged();
            }
        }
    }

    [RequireComponent(typeof(Canvas)), RequireComponent(typeof(GraphicRaycaster))]
    class GameUIPanel : GameUI, UIBackgroundImage.IHandler
    {
        [SerializeField]
        private UIBackgroundImage m_backgroundModel;

        public void InitializePanel(GameUIPanel parent = null)
        {
            InitializeLocalizations();

            if (parent == null)
            {
                // Passing false for worldPositionStays keeps the panel's local layout relative to
                // its new parent.
                transform.SetParent(Main.Instance.UIRoot.transform, false);
            }
            else
            {
                transform.SetParent(parent.transform, false);
            }

            // Creates a background only when a model is assigned and no UIBackgroundImage exists
            // among the children; the field then refers to the created instance rather than the
            // model.
            if (m_backgroundModel != null && GetComponentInChildren<UIBackgroundImage>() == null)
            {
                m_backgroundModel = UIBackgroundImage.Creat(this);
            }
        }

        /// <summary>
        /// Empty by default; subclasses can override it to react to background clicks.
        /// </summary>
        public virtual void OnClickBackground()
        { }
    }
}
