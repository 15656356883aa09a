/*
 * Shows the localized string for m_key in the sibling Text, set on Start and refreshed by
 * OnSetChanged, which needs Start to have run first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Client
{
    [RequireComponent(typeof(Text))]
    public class Localization : MonoBehaviour
    {
        [SerializeField]
        private string m_key;

        private Text m_text;

        public void OnSetChanged()
        {
            ResetText();
        }

        void Start()
        {
            m_text = GetComponent<Text>();

            ResetText();
        }

        private void ResetText()
        {
            // Turns the escaped \n and \r text from the table into real line breaks.
            m_text.text = Main.Instance.LocalizationSet.StringTable[m_key].Replace("\\n", "\n").Replace("\\r", "\r");

        }

    }
}
