/*
 * Readies a UI item for use: it sets up its localizations, attaches the item under the given
 * parent, or under UIRoot when the parent is null, and activates it.
 */
using UnityEngine;

namespace Client
{
    class UIItem : GameUI
    {
        public void InitializeItem(Transform parent)
        {
            InitializeLocalizations();
            if (parent == null)
            {
                RectTran.SetParent(UIRoot.transform, false);
            }
            else
            {
                RectTran.SetParent(parent, false);
            }
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
        }
    }
}
