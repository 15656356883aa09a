/*
 * Builds the achievement list: one row per category in DataConfig, each reduced to the single
 * template the player should see next, then fed to an OptimizedGrid. The grid pulls rows through
 * GetContent and Create. GetAchievementDatas groups the player's owned achievements by category.
 * GetAchiData uses that grouping to choose the template, read the matching history counter, format
 * the progress text and pick the claim state. Reset rebuilds and sorts the whole list. The
 * one-argument GetAchiData recomputes a single row in place, for example after a claim.
 */
using System.Collections.Generic;
using System.Linq;
using DevCommon.Snake.User;
using UnityEngine;
using DevCommon.Snake.Config;
using GameEntry = DevCommon.Snake.Config.GameEntry;

internal partial class AchiItem : Client.UIItem, OptimizedGrid.IHandler
{
    [SerializeField]
    private OptimizedGrid m_optimizedGrid;
    [SerializeField]
    private AchiDataItem m_achiDataItem;

    private IHandler m_handler;

    public class Content : WelfarePanel.Content
    {
        public UserEntry.AchievementData AchievementData { get; set; }
    }

    private List<AchiDataItem.Content> m_achiDataItemContents = new List<AchiDataItem.Content>();

    /// <summary>
    /// Registers this object as the grid's IHandler so the grid can call GetContent and Create.
    /// </summary>
    public void Initialize()
    {
        m_optimizedGrid.Initialize(this);
    }

    public Dictionary<int, GameEntry.AchievementTemplate[]> GetAchievementDatas()
    {
        // Maps each owned achievement key to its config template; the query is lazy and runs when
        // ToDictionary enumerates it.
        var ownedTemplates = Client.Main.Instance.User.Entry.OwnedAchievementData.Select(p => { return DataConfig.Instance.AchievementTemplate[p.Key]; });
        // Groups by Category. Inside each group, templates keep the order in which
        // OwnedAchievementData enumerates them, and FirstOrDefault and LastOrDefault later rely on
        // that order.
        var q = ownedTemplates.GroupBy(p => { return p.Category; }, p => { return p; }).
            Select(g => new { Key = g.Key, g = g });
        return q.ToDictionary(s => { return s.Key; }, s => { return s.g.ToArray(); });
    }

    public AchiItem Reset(IHandler handler)
    {
        // The list is rebuilt from scratch on every Reset, so rows from an earlier call never
        // survive.
        m_achiDataItemContents.Clear();
        m_handler = handler;
        var achievementDatas = GetAchievementDatas();
        // Each value is one category's full template array, so the grid gets exactly one row per
        // configured category.
        foreach (var templates in DataConfig.Instance.AchievementTemplateByCategory.ElementDict.Values)
        {
            m_achiDataItemContents.Add(GetAchiData(achievementDatas, templates));
        }

        // Sorts by enum value, UnReceived(0) < DoNotReceive(1) < Received(2), which puts claimable
        // rows on top. List.Sort is not stable, so rows with the same stage can change order
        // between calls.
        m_achiDataItemContents.Sort((a, b) => { return a.ReceiveStage.CompareTo(b.ReceiveStage); });
        // The grid gets only the row count; it fetches each row's content through GetContent by
        // index.
        m_optimizedGrid.Reset(m_achiDataItemContents.Count, m_handler);
        return this;
    }

    /// <summary>
    /// Rebuilds the owned-achievement grouping and replaces the given row with fresh content. The
    /// old content is found by reference; if it is not in the list, IndexOf returns -1 and the
    /// assignment throws ArgumentOutOfRangeException.
    /// </summary>
    public AchiDataItem.Content GetAchiData(AchiDataItem.Content templates)
    {
        var  achievementDatas = GetAchievementDatas();
        var content = GetAchiData(achievementDatas, DataConfig.Instance.AchievementTemplateByCategory[templates.achievementTemplate.Category]);
        int index = m_achiDataItemContents.IndexOf(templates);
        m_achiDataItemContents[index] = content;
        return content;
    }

    public AchiDataItem.Content GetAchiData( Dictionary<int, GameEntry.AchievementTemplate[]> achiDatas,  GameEntry.AchievementTemplate[] templates)
    {
        // Default choice: the category's first template, which is shown when the player owns
        // nothing in this category.
        var curAchiTemplate = templates.FirstOrDefault();
        int cateGory = curAchiTemplate.Category;
        uint nowOwnData = 0;
        AchiDataItem.ReceiveStage receiveStage = AchiDataItem.ReceiveStage.UnReceived;
        if (achiDatas.ContainsKey(cateGory))
        {
            // Picks the first owned template in the category whose reward has not been taken.
            // Indexing OwnedAchievementData is safe here, because every grouped template came from
            // its keys.
            var achievementTemplate = achiDatas[cateGory].FirstOrDefault(c => { return !Client.Main.Instance.User.Entry.OwnedAchievementData[c.Id].TakenReward; });
            if (achievementTemplate == null)
            {
                // Every owned reward has been taken, so the last owned template becomes the
                // anchor.
                achievementTemplate = achiDatas[cateGory].LastOrDefault();
            }

            uint taken = achievementTemplate.Id;
            // Shows the anchor itself if it is still unclaimed or is the category's final
            // template. Otherwise it shows the next template by Index, which assumes the templates
            // array is positioned by Index. For example, with Index 0..3 owned and taken up to 1,
            // the row shows templates[2].
            if (!Client.Main.Instance.User.Entry.OwnedAchievementData[taken].TakenReward || taken == templates.LastOrDefault().Id)
            {
                curAchiTemplate = DataConfig.Instance.AchievementTemplate[taken];
            }
            else
            {
                curAchiTemplate = templates[achievementTemplate.Index + 1];
            }
        }

        // Selects the history counter that matches the template's type; a type with no case keeps
        // nowOwnData at 0, so it reads as not met unless its Condition is 0.
        switch (curAchiTemplate.Type)
        {
            case GameEntry.AchievementTemplate.AchieveType.MaxLength:
                nowOwnData = Client.Main.Instance.User.Entry.OwnedHistoryData.MaxLength;
                break;
            case GameEntry.AchievementTemplate.AchieveType.TotalKillNum:
                nowOwnData = Client.Main.Instance.User.Entry.OwnedHistoryData.TotalKillNum;
                break;
            case GameEntry.AchievementTemplate.AchieveType.MaxContinuousKillNum:
                nowOwnData = Client.Main.Instance.User.Entry.OwnedHistoryData.MaxContinuousKillNum;
                break;
            case GameEntry.AchievementTemplate.AchieveType.MaxKillNum:
                nowOwnData = Client.Main.Instance.User.Entry.OwnedHistoryData.MaxKillNum;
                break;
            case GameEntry.AchievementTemplate.AchieveType.TotalBattleNum:
                nowOwnData = Client.Main.Instance.User.Entry.OwnedHistoryData.TotalBattleNum;
                break;
            case GameEntry.AchievementTemplate.AchieveType.TotalDeadNum:
                nowOwnData = Client.Main.Instance.User.Entry.OwnedHistoryData.TotalDeadNum;
                break;
            case GameEntry.AchievementTemplate.AchieveType.TotalLength:
                nowOwnData = Client.Main.Instance.User.Entry.OwnedHistoryData.TotalLength;
                break;
            case GameEntry.AchievementTemplate.AchieveType.TotalEnergy:
                nowOwnData = Client.Main.Instance.User.Entry.OwnedHistoryData.TotalEnergy;
                break;
            case GameEntry.AchievementTemplate.AchieveType.TotalVipNum:
                nowOwnData = Client.Main.Instance.User.Entry.OwnedHistoryData.TotalVipNum;
                break;
            case GameEntry.AchievementTemplate.AchieveType.MaxVipTime:
                nowOwnData = Client.Main.Instance.User.Entry.OwnedHistoryData.MaxVipTime;
                break;
            case GameEntry.AchievementTemplate.AchieveType.TotalVipTime:
                nowOwnData = Client.Main.Instance.User.Entry.OwnedHistoryData.TotalVipTime;
                break;
            case GameEntry.AchievementTemplate.AchieveType.TotalKillVipNum:
                nowOwnData = Client.Main.Instance.User.Entry.OwnedHistoryData.TotalKillVipNum;
                break;
            case GameEntry.AchievementTemplate.AchieveType.TotalUseMagnetNum:
                nowOwnData = Client.Main.Instance.User.Entry.OwnedHistoryData.TotalUseMagnetNum;
                break;
            case GameEntry.AchievementTemplate.AchieveType.TotalUseGhostNum:
                nowOwnData = Client.Main.Instance.User.Entry.OwnedHistoryData.TotalUseGhostNum;
                break;
            case GameEntry.AchievementTemplate.AchieveType.TotalUseReverseDirectorNum:
                nowOwnData = Client.Main.Instance.User.Entry.OwnedHistoryData.TotalUseReverseDirectorNum;
                break;
            case GameEntry.AchievementTemplate.AchieveType.TotalUseEnergyDrainNum:
                nowOwnData = Client.Main.Instance.User.Entry.OwnedHistoryData.TotalUseEnergyDrainNum;
                break;
            case GameEntry.AchievementTemplate.AchieveType.TotalUseMissileNum:
                nowOwnData = Client.Main.Instance.User.Entry.OwnedHistoryData.TotalUseMissileNum;
                break;
            case GameEntry.AchievementTemplate.AchieveType.TotalEatAntidoteNum:
                nowOwnData = Client.Main.Instance.User.Entry.OwnedHistoryData.TotalEatAntidoteNum;
                break;
            case GameEntry.AchievementTemplate.AchieveType.TotalKillSurvivalNum:
                nowOwnData = Client.Main.Instance.User.Entry.OwnedHistoryData.TotalKillSurvivalNum;
                break;
            case GameEntry.AchievementTemplate.AchieveType.TotalCureInjectNum:
                nowOwnData = Client.Main.Instance.User.Entry.OwnedHistoryData.TotalCureInjectNum;
                break;
            case GameEntry.AchievementTemplate.AchieveType.MaxSurvivalTime:
                nowOwnData = Client.Main.Instance.User.Entry.OwnedHistoryData.MaxSurvivalTime;
                break;
            case GameEntry.AchievementTemplate.AchieveType.TotalSurvivalTime:
                nowOwnData = Client.Main.Instance.User.Entry.OwnedHistoryData.TotalSurvivalTime;
                break;
            case GameEntry.AchievementTemplate.AchieveType.TotalLeftTime:
                nowOwnData = Client.Main.Instance.User.Entry.OwnedHistoryData.TotalLeftTime;
                break;
            case GameEntry.AchievementTemplate.AchieveType.TotalBattleFirstNum:
                nowOwnData = Client.Main.Instance.User.Entry.OwnedHistoryData.TotalBattleFirstNum;
                break;
            default:
                break;
        }
        // Rich-text template: {0} is the colour, {1} the clamped progress, {2} the target.
        // Progress is green when met and red otherwise.
        string textFormat = "<color=#{0}>{1}/{2}</color>";
        string colorStr = "00ff00";
        // A met condition is claimable at first; the check below can still raise it to Received.
        if (nowOwnData >= curAchiTemplate.Condition)
        {
            receiveStage = AchiDataItem.ReceiveStage.UnReceived;
        }
        else
        {
            receiveStage = AchiDataItem.ReceiveStage.DoNotReceive;
            colorStr = "ff0000";
        }
        // Types whose enum name contains "Time" hold milliseconds and are shown as whole minutes.
        // For example, 150000 of 600000 gives "2" and "10", each followed by the localized minutes
        // suffix.
        if (curAchiTemplate.Type.ToString().Contains("Time"))
        {
            textFormat = string.Format( textFormat, colorStr, ((int)new System.TimeSpan(0,0,0,0,(int)Mathf.Min(nowOwnData, curAchiTemplate.Condition)).TotalMinutes).ToString() + Client.Main.Instance.LocalizationSet.StringTable["Time.Minutes"], ((int)new System.TimeSpan(0, 0, 0, 0, (int)curAchiTemplate.Condition).TotalMinutes).ToString() + Client.Main.Instance.LocalizationSet.StringTable["Time.Minutes"]);
        }
        else
        {
            // Progress is clamped to the target, so 80 of 50 shows 50/50 in green, while 37 of 50
            // shows 37/50 in red.
            textFormat = string.Format( textFormat, colorStr, (int)Mathf.Min(nowOwnData, curAchiTemplate.Condition), curAchiTemplate.Condition);
        }
        // Received requires a met condition, an owned template and a taken reward. A fully claimed
        // category, whose anchor is its final template, ends up here.
        if (receiveStage != AchiDataItem.ReceiveStage.DoNotReceive && Client.Main.Instance.User.Entry.OwnedAchievementData.ContainsKey(curAchiTemplate.Id) && Client.Main.Instance.User.Entry.OwnedAchievementData[curAchiTemplate.Id].TakenReward)
        {
            receiveStage = AchiDataItem.ReceiveStage.Received;
        }
        var content = new AchiDataItem.Content();
        content.achievementTemplate= curAchiTemplate;
        content.ReceiveStage = receiveStage;
        content.ConditionStr = textFormat;
        return content;
    }

    OptimizedGrid.IGridWidgetContent OptimizedGrid.IHandler.GetContent(int index)
    {
        // The index maps straight into the sorted list, so row order on screen follows the sort in
        // Reset.
        return (AchiDataItem.Content)m_achiDataItemContents[index];
    }

    OptimizedGrid.IGridWidget OptimizedGrid.IHandler.Create(Transform parent)
    {
        // Clones the prefab for each new cell; the grid is expected to reuse these clones through
        // IGridWidget.Reset.
        AchiDataItem achiDataItem = GameObject.Instantiate(m_achiDataItem);
        // The cell receives the handler from the latest Reset, which is null if the grid creates
        // cells before Reset has run.
        achiDataItem.Initialize(m_handler, parent);
        return achiDataItem;
    }
}
