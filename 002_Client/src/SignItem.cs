/*
 * Builds the monthly sign-in calendar. The day cells are m_oneDay plus generated cells, and each
 * day's reward comes from SignTemplate by date. A day's claim state depends on OnlineDay and on
 * whether the player has already claimed today. The single m_receivedEffect is moved under the
 * claimable cell. Days whose template carries an Accumulate bonus also fill two fixed bonus slots,
 * whose buttons call the handler's ReceiveAccumulate.
 */
using DevCommon.Snake.User;
using System.Collections.Generic;
using UnityEngine;
using DevCommon.Snake.Config;
using GameEntry = DevCommon.Snake.Config.GameEntry;
using System;
using Client;

internal class SignItem : Client.UIItem
{
    public interface IHandler : SignDayItem.IHandler
    {
        void ReceiveAccumulate(SignDayItem signDayItem);
    }

    [SerializeField]
    private Transform m_days;
    [SerializeField]
    private SignDayItem m_oneDay;
    [SerializeField]
    private SignDayItem m_accumulateOneDay;
    [SerializeField]
    private SignDayItem m_accumulateTwoDay;

    private IHandler m_handler;
    private List<SignDayItem> m_registerDayItems;
    private Content m_content;
    [SerializeField]
    private GameObject m_receivedEffect;

    public class Content : WelfarePanel.Content
    {
        public UserEntry.SignData OwnedSignData { get; set; }
    }

    /// <summary>
    /// Every call allocates new day cells under m_days, one per day of the month after day 1, with
    /// m_oneDay as day 1 ahead of them; the list therefore has daysInMonth entries.
    /// </summary>
    public SignItem Reset(IHandler handler, Content content)
    {
        m_content = content;
        m_handler = handler;
        int daysInMonth = TimeHelper.GetDaysInMonth();
        m_registerDayItems = new List<SignDayItem>();
        m_registerDayItems.Add(m_oneDay);
        m_registerDayItems.AddRange(TransformHelper.AddChild<SignDayItem>(m_days, daysInMonth - 1));
        DateTime monthFirstDay = TimeHelper.GetMonthFirstDay();
        bool accumulateOneTaken = false;
        // The effect is hidden first and shown again only if some day turns out to be claimable.
        m_receivedEffect.SetActive(false);
        TransformHelper.SetSortingOrder(m_receivedEffect.transform, 11);
        for (int i = 0; i < m_registerDayItems.Count; i++)
        {
            DateTime dateTime = monthFirstDay.AddDays(i);
            GameEntry.SignTemplate signTemplate = DataConfig.Instance.SignTemplate[dateTime];
            GameEntry.DropItemTemplate dropItemTemplate = DataConfig.Instance.DropItemTemplate[signTemplate.DropItemId];
            int numDay = i + 1;
            SignDayItem.ReceiveStage receiveStage = SignDayItem.ReceiveStage.DoNotReceive;
            // Days up to OnlineDay count as claimed; with OnlineDay 5, days 1 to 5 are Received.
            if (numDay <= Client.Main.Instance.User.Entry.OwnedSignData.OnlineDay)
            {
                receiveStage = SignDayItem.ReceiveStage.Received;
            }
            else if ((!Client.Main.Instance.User.Entry.OwnedSignData.LastTakenDateTime.HasValue) || !TimeHelper.IsToday(Client.Main.Instance.User.Entry.OwnedSignData.LastTakenDateTime.Value))
            {
                // Only the day right after OnlineDay is claimable, and only if nothing was claimed
                // today. With OnlineDay 5, day 6 is UnReceived unless today's claim already
                // happened, in which case it stays DoNotReceive.
                if (Client.Main.Instance.User.Entry.OwnedSignData.OnlineDay + 1 == numDay)
                {
                    m_receivedEffect.transform.SetParent(m_registerDayItems[i].transform);
                    // Centres the effect on the cell and applies a 50 by 50 scale.
                    TransformHelper.Reset(m_receivedEffect.transform, Vector3.zero, Quaternion.identity, new Vector3(50, 50, 1));
                    receiveStage = SignDayItem.ReceiveStage.UnReceived;
                }
            }
            // Only the claimable cell is given the effect; other cells get null and keep any
            // effect they were given before.
            m_registerDayItems[i].Reset(m_handler, new SignDayItem.Content
            {
                NumDay = numDay,
                Num = signTemplate.Amount,
                DropItemTemplate = dropItemTemplate,
                ReceiveStage = receiveStage,
            }, receiveStage == SignDayItem.ReceiveStage.UnReceived ? m_receivedEffect : null);
            if (signTemplate.Accumulate != null)
            {
                var accumulateItem = m_accumulateOneDay;
                // Slot one counts as taken once an earlier day in this call has filled it.
                if (accumulateOneTaken)
                {
                    accumulateItem = m_accumulateTwoDay;
                }
                // After the first bonus day, every later bonus day goes to slot two, so a third
                // one would overwrite the second.
                accumulateOneTaken = true;
                receiveStage = SignDayItem.ReceiveStage.DoNotReceive;
                // A bonus becomes available once OnlineDay reaches its day and the last claim
                // falls in the same calendar month, comparing Month only and not year. For
                // example, with a bonus on day 7, OnlineDay 8 and AccumulateDays {7}, it shows
                // Received; without 7 in the set, it shows UnReceived.
                if (numDay <= m_content.OwnedSignData.OnlineDay)
                {
                    if (m_content.OwnedSignData.LastTakenDateTime.HasValue)
                    {
                        if (m_content.OwnedSignData.LastTakenDateTime.Value.Month == dateTime.Month)
                        {
                            if (m_content.OwnedSignData.AccumulateDays != null && m_content.OwnedSignData.AccumulateDays.Contains((byte)numDay))
                            {
                                receiveStage = SignDayItem.ReceiveStage.Received;
                            }
                            else
                            {
                                receiveStage = SignDayItem.ReceiveStage.UnReceived;
                            }
                        }
                    }
                }
                dropItemTemplate = DataConfig.Instance.DropItemTemplate[signTemplate.Accumulate.DropItemId];
                // No effect is passed, so bonus cells get no highlight from this call.
                accumulateItem.Reset((SignDayItem.IHandler)m_handler, new SignDayItem.Content
                {
                    NumDay = numDay,
                    Num = signTemplate.Accumulate.Amount,
                    DropItemTemplate = dropItemTemplate,
                    ReceiveStage = receiveStage
                });
            }
        }

        return this;
    }

    public void OnClickReceiveBtnOne()
    {
        // Forwards without checking the slot's ReceiveStage; the handler decides whether to act.
        m_handler.ReceiveAccumulate(m_accumulateOneDay);
    }

    public void OnClickReceiveBtnTwo()
    {
        m_handler.ReceiveAccumulate(m_accumulateTwoDay);
    }
}
