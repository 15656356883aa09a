/*
 * Gives a panel a clickable background. Creat loads the prefab from Resources, puts it under the
 * handler's transform, so the handler must be a GameUIPanel, and stores the handler, which then
 * receives each pointer click.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

internal class UIBackgroundImage : Client.UIItem, IPointerClickHandler
{
    public interface IHandler
    {
        void OnClickBackground();
    }
    private IHandler m_iHandler;

    public static UIBackgroundImage Creat(IHandler iHandler)
    {
        var instance = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/Prefab/UIBackgroundImage"));
        var backgroundImage = instance.GetComponent<UIBackgroundImage>();
        backgroundImage.InitializeItem(((Client.GameUIPanel)iHandler).transform);
        backgroundImage.m_iHandler = iHandler;
        return backgroundImage;
    }

    private void Start()
    {
        // Becoming the first sibling places the background behind the panel's other children.
        // Turning off overrideSorting keeps it in its parent's sort order.
        transform.SetSiblingIndex(0);
        GetComponent<Canvas>().overrideSorting = false;
    }

    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        if (m_iHandler != null)
        {
            m_iHandler.OnClickBackground();
        }
    }
}
