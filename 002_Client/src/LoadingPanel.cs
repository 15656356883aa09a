/*
 * Shows a loading bar that eases toward a target progress set by Reset instead of jumping to it.
 * Each frame, Update moves the displayed value at ProgressMoveSpeed per second, caps it at 1, and
 * writes the whole percentage into the content text used as a format string.
 */
using Client;
using UnityEngine;
using UnityEngine.UI;

internal class LoadingPanel : GameUIPanel
{
	[SerializeField]
	private Slider m_progress;
	[SerializeField]
	private Text m_progressInfo;

	/// <summary>
	/// Progress units per second, so a move from 0 to 1 takes about 0.67 s.
	/// </summary>
	private const float ProgressMoveSpeed = 1.5f;

	#region Content

	public class Content
	{
		public float Progress;
		public string Text;
	}

	#endregion //Content

	private float m_currentProgress;
	private float m_targetProgress;
	private string m_contentText;


	public static LoadingPanel Creat(AssetParameter assetParameter)
	{
		LoadingPanel panel =
			(LoadingPanel)Object.Instantiate(Resources.Load<LoadingPanel>("UI/Prefab/LoadingPanel"));
		panel.Initialize();
		return panel;
	}

	private void Initialize()
	{
		InitializePanel();
	}

	/// <summary>
	/// Only the target changes. The displayed progress keeps its value and animates toward the new
	/// target.
	/// </summary>
	public void Reset(Content content)
	{
		m_targetProgress = content.Progress;
		m_contentText = content.Text;
	}

	public void Update()
	{
		// Example: current 0.2, target 0.8, deltaTime 0.1 gives a step of 0.15, so current becomes
		// 0.35. Min caps targets above 1.
		m_currentProgress = Mathf.Min(1,
			Mathf.MoveTowards(m_currentProgress, m_targetProgress, Time.deltaTime*ProgressMoveSpeed));

		m_progress.value = m_currentProgress;

		if (m_contentText != null)
		{
			// The percentage is truncated, so 0.357 shows as 35 in the {0} slot.
			m_progressInfo.text = string.Format(m_contentText, (int) (m_currentProgress*100));
		}
	}

	/// <summary>
	/// Lets callers poll whether the animation has reached its target.
	/// </summary>
	public float CurrentProgress
	{
		get { return m_currentProgress; }
	}
}
