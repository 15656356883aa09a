/*
 * Shows the local player's end-of-battle result: their rank, the reward for that rank and an
 * animated experience bar. Reset finds the player's entry in the mode-specific end message and
 * reads RewardCount and Exps from the active template at rank minus one. It then fills the texts
 * and starts two coroutines that each wait two seconds before animating. AddExp writes RealExp and
 * Level on the shared user entry as it goes, so the bar and the level label follow that state.
 */
using Client;
using DevCommon;
using DevCommon.Message.Battle;
using DevCommon.Snake.Config;
using DevCommon.Snake.Config.Snake;
using DG.Tweening;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

internal class BattleSettlementItem : UIItem
{
	private BattleSettlementItem.IHandler m_handler;

	[SerializeField]
	private Image m_awardIcon;

	[SerializeField]
	private Text m_awardNum;

	[SerializeField]
	private GameObject m_award;

	[SerializeField]
	private Slider m_sliderExp;

	[SerializeField]
	private Text m_addExp;

	[SerializeField]
	private Text m_level;

	[SerializeField]
	private Text m_rankNum;

	[SerializeField]
	private GameObject m_points;

	[SerializeField]
	private Text m_addPoints;

	public void Initialize()
	{
	}

	public void OnClickNextBtn()
	{
		this.m_handler.Next();
	}

	public void Reset(BattleSettlementItem.IHandler handler, BattleEndProcess.BattleEndParam battleEndParam)
	{
		this.m_handler = handler;
		// rank holds the local player's 1-based rank. rankIndex = rank - 1 indexes RewardCount and
		// Exps, so rank 1 reads element 0.
		int rank = 0;
		switch (battleEndParam.GameMode)
		{
		case GameMode.Tradition:
		case GameMode.Item:
		{
			TraditionBattleEndMessage traditionBattleEndMessage = (TraditionBattleEndMessage)battleEndParam.BattleEndMessgae;
			TraditionBattleEndMessage.SnakeData snakeData = traditionBattleEndMessage.SnakeDatas.FirstOrDefault((TraditionBattleEndMessage.SnakeData r) => r.UserId == Main.Instance.User.Entry.UserId);
			// If the local user has no entry in the message, the screen is skipped through Next at
			// once and nothing else is set up; the other modes below do the same.
			if (snakeData == null)
			{
				this.m_handler.Next();
				return;
			}
			rank = snakeData.Rank;
			break;
		}
		case GameMode.Survival:
		{
			SurvivalBattleEndMessage survivalBattleEndMessage = (SurvivalBattleEndMessage)battleEndParam.BattleEndMessgae;
			SurvivalBattleEndMessage.SnakeData snakeData = survivalBattleEndMessage.SnakeDatas.FirstOrDefault((SurvivalBattleEndMessage.SnakeData r) => r.UserId == Main.Instance.User.Entry.UserId);
			if (snakeData == null)
			{
				this.m_handler.Next();
				return;
			}
			rank = snakeData.Rank;
			break;
		}
		case GameMode.Infect:
		{
			InfectBattleEndMessage infectBattleEndMessage = (InfectBattleEndMessage)battleEndParam.BattleEndMessgae;
			InfectBattleEndMessage.SnakeData snakeData = infectBattleEndMessage.SnakeDatas.FirstOrDefault((InfectBattleEndMessage.SnakeData r) => r.UserId == Main.Instance.User.Entry.UserId);
			if (snakeData == null)
			{
				this.m_handler.Next();
				return;
			}
			rank = snakeData.Rank;
			break;
		}
		case GameMode.Vip:
		{
			VipBattleEndMessage vipBattleEndMessage = (VipBattleEndMessage)battleEndParam.BattleEndMessgae;
			VipBattleEndMessage.SnakeData snakeData = vipBattleEndMessage.SnakeDatas.FirstOrDefault((VipBattleEndMessage.SnakeData r) => r.UserId == Main.Instance.User.Entry.UserId);
			if (snakeData == null)
			{
				this.m_handler.Next();
				return;
			}
			rank = snakeData.Rank;
			break;
		}
		// Any mode without a case here throws, so a new GameMode needs its own branch.
		default:
			throw new ExecutionEngineException("Unknow GameMode");
		}
		this.m_rankNum.text = string.Format(Main.Instance.LocalizationSet.StringTable["BattleEndPanel.Text.RankNum"], rank);
		int rankIndex = rank - 1;
		// A Points reward shows the points counter and the pending amount; any other reward type
		// shows the currency icon and its count instead.
		this.m_awardIcon.gameObject.SetActive(battleEndParam.ActiveTemplate.RewardType != ActiveTemplate.ActiveRewardType.Points);
		this.m_points.gameObject.SetActive(battleEndParam.ActiveTemplate.RewardType == ActiveTemplate.ActiveRewardType.Points);
		this.m_award.SetActive(battleEndParam.ActiveTemplate.RewardType != ActiveTemplate.ActiveRewardType.Points);
		this.m_addPoints.gameObject.SetActive(battleEndParam.ActiveTemplate.RewardType == ActiveTemplate.ActiveRewardType.Points);
		int rewardCount = battleEndParam.ActiveTemplate.RewardCount[rankIndex];
		if (battleEndParam.ActiveTemplate.RewardType != ActiveTemplate.ActiveRewardType.Points)
		{
			// The cast requires the handler to be a BattleEndProcess, whose AssetParameter loads
			// the currency sprite named after the reward type.
			this.m_awardIcon.overrideSprite = AssetBundleManager.LoadAsset<Sprite>("UI/Image/SnakePreview/Currency/" + battleEndParam.ActiveTemplate.RewardType.ToString(), ((BattleEndProcess)this.m_handler).AssetParameter);
			this.m_awardNum.text = rewardCount.ToString();
		}
		else
		{
			this.m_awardNum.text = Main.Instance.User.Entry.Points.ToString();
			this.m_addPoints.text = rewardCount.ToString();
			base.StartCoroutine(this.AddPoints(rewardCount));
		}
		uint expReward = battleEndParam.ActiveTemplate.Exps[rankIndex];
		this.m_addExp.text = string.Format(Main.Instance.LocalizationSet.StringTable["BattleEndPanel.Text.AddExp"], expReward);
		// Level is 1-based, so level 1 reads ExpTemplates[0]; the bar starts at the experience
		// already held within the current level.
		uint levelMaxExp = DataConfig.Instance.ExpTemplates[Main.Instance.User.Entry.Level - 1u].MaxExp;
		this.m_sliderExp.value = (float)Main.Instance.User.Entry.RealExp / levelMaxExp;
		this.m_level.text = Main.Instance.User.Entry.Level.ToString();
		base.StartCoroutine(this.AddExp(expReward));
	}

	private IEnumerator AddPoints(int points)
	{
		yield return new WaitForSeconds(2f);
		float number = 0f;
		// Tweens a local counter from 0 to points over 0.5 seconds. Each update shows current
		// Points plus the counted part, and the pending text shows what remains, so for 30 points
		// the midpoint shows 15 pending. The user's Points value is not changed here.
		DOTween.To(() => number, delegate(float x)
		{
			number = x;
		}, points, 0.5f).OnUpdate(delegate
		{
			this.m_awardNum.text = ((int)number + Main.Instance.User.Entry.Points).ToString();
			this.m_addPoints.text = (points - (int)number).ToString();
		}).OnComplete(delegate
		{
			this.m_addPoints.gameObject.SetActive(false);
		});
		yield break;
	}

	private IEnumerator AddExp(uint addExp)
	{
		yield return new WaitForSeconds(2f);
		// Each pass fills at most the rest of the current level and carries any leftover into the
		// next pass; the loop ends when nothing is left or Level reaches the template count.
		while (addExp > 0u && Main.Instance.User.Entry.Level < (uint)DataConfig.Instance.ExpTemplates.Length)
		{
			uint maxExp = DataConfig.Instance.ExpTemplates[Main.Instance.User.Entry.Level - 1u].MaxExp;
			// Example: MaxExp 100, RealExp 80 and addExp 50 put 20 into this level, so RealExp
			// becomes 100, endValue is 1 and 30 carries over.
			uint expThisLevel = DevCommon.Common.Lib.FMathf.Min(addExp, maxExp - Main.Instance.User.Entry.RealExp);
			addExp -= expThisLevel;
			Main.Instance.User.Entry.RealExp += expThisLevel;
			float endValue = DevCommon.Common.Lib.FMathf.Min((float)Main.Instance.User.Entry.RealExp / maxExp, 1f);
			this.m_sliderExp.DOValue(endValue, 0.5f, false).OnComplete(delegate
			{
				// A full bar rolls over: MaxExp is subtracted, Level rises by one (capped at the
				// template count) and the bar resets to empty.
				if (endValue == 1f)
				{
					Main.Instance.User.Entry.RealExp -= maxExp;
					Main.Instance.User.Entry.Level = DevCommon.Common.Lib.FMathf.Min(Main.Instance.User.Entry.Level + 1u, (uint)DataConfig.Instance.ExpTemplates.Length);
					this.m_sliderExp.value = 0f;
					this.m_level.text = Main.Instance.User.Entry.Level.ToString();
				}
			});
			// 0.52 seconds is just longer than the 0.5-second tween, so the OnComplete above has
			// updated Level and RealExp before the next pass reads them.
			yield return new WaitForSeconds(0.52f);
		}
		yield break;
	}

	public interface IHandler : BattleEndPanelRankingItem.IHandler, OptimizedGrid.IGridWidgetHandler
	{
		void Next();
	}
}
