/*
 * Shows one shared spinning wait indicator. Creat builds the instance once, initializes it, sets
 * sorting order 99 on the picture and shows it on every call; Hide only hides it. Update turns the
 * picture by m_angle each frame.
 */
using System;
using Client;
using UnityEngine;
using UnityEngine.UI;

internal class UIWaitingPanel : GameUIPanel
{
    static UIWaitingPanel s_instance;

    [SerializeField]
    private Transform m_waitingPic;

    [SerializeField]
    private float m_angle = 7;

    public static UIWaitingPanel Creat()
    {
        if (s_instance == null)
        {
            GameObject prefab = AssetBundleManager.LoadAsset<GameObject>("UI/Prefabs/UIMessageBox/UIWaitingPanel", Main.Instance.AssetParameter);

            s_instance = UnityEngine.Object.Instantiate(prefab.GetComponent<UIWaitingPanel>());
            s_instance.InitializePanel(null);
            TransformHelper.SetSortingOrder(s_instance.m_waitingPic, 99);
        }

        s_instance.Show = true;
        return s_instance;
    }

    public static void Hide()
    {
        if (s_instance != null)
        {
            s_instance.Show = false;
        }
    }

    private void Update()
    {
        // The turn is per frame, so speed depends on frame rate, e.g. 7 degrees at 60 fps is 420
        // degrees per second.
        m_waitingPic.Rotate(Vector3.back, m_angle);
    }
}
