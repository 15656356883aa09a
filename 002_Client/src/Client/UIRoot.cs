/*
 * Keeps one UI root alive across scene loads and gives other code switches for an input-blocking
 * mask image, a background image and the event system, plus access to the UI camera.
 * DelayAcitveBtn shows the mask and then hides it after a delay through a name-based Invoke, so
 * input is blocked only for that time.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Client
{
    public class UIRoot : MonoBehaviour
    {
        [SerializeField]
        private Camera m_camera;

        [SerializeField]
        private GameObject m_eventMaskImage;

        [SerializeField]
        private GameObject m_backgroundImage;

        [SerializeField]
        private EventSystem m_eventSystem;

        private void Awake()
        {
            // Without this the root and its camera would be destroyed on the next scene load.
            DontDestroyOnLoad(gameObject);

            // The mask starts hidden, so input is open until something turns it on.
            DoAcitveBtn(false);
        }

        public void DelayAcitveBtn(float delay)
        {
            DoAcitveBtn(true);
            // Invoke finds the method by this string, so renaming InvokeDoAcitveBtn breaks the
            // timer without a compile error.
            Invoke("InvokeDoAcitveBtn",delay);
        }

        void InvokeDoAcitveBtn()
        {
            DoAcitveBtn(false);
        }

        public void DoAcitveBtn(bool acitve)
        {
            m_eventMaskImage.SetActive(acitve);
        }


        public void DoAcitveBackgroundImage(bool acitve)
        {
            m_backgroundImage.SetActive(acitve);
        }

        /// <summary>
        /// 按的是否是UI
        /// </summary>
        public bool IsTouchUI
        {
            // Reads EventSystem.current rather than m_eventSystem, and is true only while some UI
            // object is selected, not whenever the pointer is over UI.
            get { return EventSystem.current.currentSelectedGameObject != null; }
        }

        /// <summary>
        /// 获取UI摄像头
        /// </summary>
        public Camera UICamera
        {
            get { return m_camera; }
        }
        /// <summary>
        /// 设置是否接受点击
        /// </summary>
        public bool UICanClick
        {
            set
            {
                // Deactivating the event system's GameObject stops it from processing input, so no
                // UI element receives clicks until it is turned back on.
                m_eventSystem.gameObject.SetActive(value);
            }
        }

    }
}
