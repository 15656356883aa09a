/*
 * Runs the activity screen as a game process: the constructor reuses an existing ActivityPanel or
 * creates one, registers itself as the panel's handler and shows it. Go records an activity id and
 * Close does not; both move the stage to End. From then on Update returns null instead of itself,
 * and releasing the process hides the panel.
 */
using System;
using DevCommon;
using DevCommon.Message;
using DG.Tweening;
using Snake;
using Client;
using UnityEngine;
using UnityEngine.UI;

namespace Client
{
internal class ActivityProcess : GameProcess, ActivityPanel.IHandler
{
    enum Stage
    {
		Null,
		Normal,
		End,
    }

	private Stage m_stage;
	private ActivityPanel m_activityPanel;
	/// <summary>
	/// Stays null unless Go was clicked.
	/// </summary>
	private int? m_activeId;
	
	public ActivityPanel ActivityPanel
	{
		get { return m_activityPanel; }
	}

	public int? ActiveId
	{
		get { return m_activeId; }
	}
	
	public ActivityProcess(Action<GameProcess> onPop)
		: base(onPop)
    { 
		m_stage = Stage.Normal;
        m_activityPanel = Find<ActivityPanel>() ?? global::ActivityPanel.Creat(AssetParameter);
		m_activityPanel.Reset(this, null);
		m_activityPanel.Show = true;
	}
	
	#region ActivityPanel.IHandler implementation

	void ActivityPanel.IHandler.OnGo ()
	{
		m_activeId = 1;
        m_stage = Stage.End;
	}

	void ActivityPanel.IHandler.OnClose ()
	{
        m_stage = Stage.End;
	}

	#endregion
	
	public override GameProcess Update()
	{
		switch(m_stage)
		{
		        case Stage.Null:
		        case Stage.End: return null;
		        case Stage.Normal: return this;
				default: return null;
		}
	}
	
	protected override void ManagedObjectRelease()
	{
		base.ManagedObjectRelease ();
		if(m_activityPanel != null)
		{
			m_activityPanel.Show = false;
		}
	}
}
}
