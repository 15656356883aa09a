/*
 * Loads the activity panel prefab from an asset bundle, instantiates and initializes a copy, and
 * forwards its Go and Close button clicks to the handler given to Reset.
 */
using DG.Tweening;
using Snake;
using System;
using UnityEngine;
using UnityEngine.UI;

internal class ActivityPanel : Client.GameUIPanel
{
	public interface IHandler
    {
		void OnGo();
		void OnClose();
    }

	private ActivityPanel.IHandler m_handler;

	public class Content { }

	public static ActivityPanel Creat(AssetParameter assetParameter)
	{
		GameObject prefab = AssetBundleManager.LoadAsset<GameObject>("UI/Prefabs/ActivityPanel/ActivityPanel", assetParameter);
		ActivityPanel activityPanel = UnityEngine.Object.Instantiate(prefab.GetComponent<ActivityPanel>());
		activityPanel.Initialize();
		
		return activityPanel;
	}
	
	void Initialize()
	{
        InitializePanel(null);
	}
	
	public void Reset(ActivityPanel.IHandler handler, ActivityPanel.Content content)
	{
		m_handler = handler;
	}

	/// <summary>
	/// Reset must have supplied a handler before either click arrives, because the handler field is
	/// used without a null check.
	/// </summary>
	public void OnClickGo()
	{ 
		m_handler.OnGo();
	}
	
	public void OnClickClose()
	{
		m_handler.OnClose();
	}
}
