/*
 * Shows stacked, short-lived text messages in one shared panel. Create builds the panel once and
 * then calls Tips for each message. Tips clones a template Text, scales it in from 1.2, pushes
 * older messages up by the new one's height, fades them, and registers a countdown for the new
 * text. Update advances every countdown and drops those that report they are finished, and Clear
 * makes them all end early.
 */
using System;
using System.Collections.Generic;
using Client;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

internal class UITipsMessage : GameUIPanel
{
    /// <summary>
    /// One instance serves every call; later calls skip loading and only initialize it again and
    /// add a message.
    /// </summary>
    static UITipsMessage s_instance;

    [SerializeField]
    private Text m_tipsMessageText;

    [SerializeField]
    private Transform m_tipsMessages;

    private List<TimeHelper.CountdownTimeText<Text>> m_countdownTimeTexts = new List<TimeHelper.CountdownTimeText<Text>>();

    public static UITipsMessage Create(AssetParameter assetParameter, string tipsMessage, Color color, int fontSize = 22)
    {
        if (s_instance == null)
        {
            GameObject prefab = AssetBundleManager.LoadAsset<GameObject>("UI/Prefabs/UIMessageBox/UITipsMessage", assetParameter);

            s_instance = UITipsMessage.Instantiate(prefab.GetComponent<UITipsMessage>());
        }

        s_instance.InitializePanel(null);
        s_instance.Tips(tipsMessage, color, fontSize);

        return s_instance;
    }

    public static void Clear()
    {
        if (s_instance != null)
        {
            s_instance.m_countdownTimeTexts.ForEach(timeTexts =>
            {
                // Moving each target time to now makes the messages end without waiting out their
                // full countdown.
                timeTexts.TargetTime = DateTime.Now;
            });
        }
    }

    private void Tips(string tipsMessage, Color color, int fontSize)
    {
        Text _MessageText = UnityEngine.Object.Instantiate<Text>(m_tipsMessageText, m_tipsMessages);
        _MessageText.color = color;
        _MessageText.text = tipsMessage;
        _MessageText.fontSize = fontSize;

        TransformHelper.Reset(_MessageText.transform, Vector3.zero, Quaternion.identity, Vector3.one * 1.2f);

        float time = 0.5f;

        _MessageText.transform.DOScale(1f, time);

        // Each older message moves up by the new text's height plus a gap of 5 units.
        float _High = _MessageText.preferredHeight + 5f;

        m_countdownTimeTexts.ForEach(c =>
        {
            if (c.Target != null)
            {
                // An older message that would be pushed past the container's height is destroyed
                // instead of moved, e.g. container 200, message at y 180 and new height 30 gives
                // 210 > 200.
                if (c.Target.transform.localPosition.y + _High > m_tipsMessages.GetComponent<RectTransform>().sizeDelta.y)
                {
                    Destroy(c.Target.gameObject);
                    c.Target = null;
                }
            }

            if (c.Target != null)
            {
                c.Target.transform.localPosition += new Vector3(0, _High, 0);
                // Each new message lowers the alpha of older ones by 0.15, so a message fades with
                // every message added after it.
                c.Target.color = new Color(c.Target.color.r, c.Target.color.g, c.Target.color.b, c.Target.color.a - 0.15f);
            }
        });


        m_countdownTimeTexts.Add(new TimeHelper.CountdownTimeText<Text>(2000, _MessageText, (text, timeSpan) =>
        {
            TimeSpan _Span = timeSpan;
            if (_Span.TotalMilliseconds < 1)
            {
                // The text is destroyed 0.3 seconds after less than 1 millisecond remains.
                Destroy(text.gameObject, 0.3f);
            }
        }, true, null));
    }

    private void Update()
    {
        // An entry is removed when its OnUpdate returns false.
        m_countdownTimeTexts.RemoveAll(c => !c.OnUpdate(Time.deltaTime));
    }
}
