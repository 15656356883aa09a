/*
 * Drives the loading screen before a battle: it loads the scene's asset bundle, then the scene
 * itself, then preloads the battle's pooled prefabs, and maps these three phases onto thirds of
 * one progress bar. Each Update advances the current loader, reads its stage, and writes the
 * progress and a localized stage label into the loading panel. The handler is told once when
 * preloading finishes. The process ends by returning null only after the panel shows full progress
 * and the handler reports its extra step done; until then Update returns itself so it keeps
 * running.
 */
using DevCommon.Snake.Config;
using DevCommon.Snake.Config.Snake;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


internal class BattlePreProcess : Client.GameProcess
{


    /// <summary>
    /// Number of equal slices of the progress bar: bundle load, scene load and prefab preload.
    /// </summary>
    private const float LoadStep = 3;
    /// <summary>
    /// Current loader; it starts as the scene bundle load and is replaced by the scene load once
    /// the bundle reaches the LoadAsset stage.
    /// </summary>
    private IAsyncLoad m_asyLoad;
    private string m_sceneName;

    private LoadingPanel m_loadingPanel;
    private LoadingPanel.Content m_loadingPanelContent;

    private BattleGameObjectPool m_battleGameObjectsPool;
    private AssetStage m_stage;
    private float m_progress;
    /// <summary>
    /// Guards the handler's OnLoadDone so it fires only on the first Update where preloading is
    /// complete.
    /// </summary>
    private bool m_isLoadDone;
    private GameModeTemplate.GameMode m_gameMode;

    public interface IHandler
    {
        /// <summary>
        /// Polled on each Update after preloading is done and the panel shows full progress;
        /// returning true ends this process, and false keeps the loading screen up.
        /// </summary>
        Boolean OnDoExtraStepOk();
        // called only once(invoked at first time 'sceneLoadProgress' reach 1.0f)
        void OnLoadDone();


    }

    private IHandler m_handler;

    public BattlePreProcess(GameModeTemplate.GameMode gameMode,string scenePath, IHandler handler, Action<Client.GameProcess> onPop)
        : base(onPop)
    {
        m_gameMode = gameMode;
        m_sceneName = scenePath;
        m_handler = handler;
        // The bundle load and the loading panel both use this process's AssetParameter, which
        // ManagedObjectRelease disposes.
        m_asyLoad = AssetBundleManager.LoadSceneBundleSync(scenePath, this.AssetParameter);



        m_loadingPanel = LoadingPanel.Creat(AssetParameter);

        m_loadingPanelContent = new LoadingPanel.Content();

        m_isLoadDone = false;
    }

    public override Client.GameProcess Update()
    {
        m_asyLoad.Update();

        m_stage = m_asyLoad.Stage;
        // Refreshes the panel label for the new stage using the previous progress; the Progress
        // setter in the switch refreshes it again with the new value.
        SetContent();

        switch (m_stage)
        {
            case AssetStage.LoadFromEditor:
                Progress = m_asyLoad.Progress;
                break;
            case AssetStage.LoadAssetBundle:
                // First third: a bundle progress of 0.6 shows as 0.2.
                Progress = m_asyLoad.Progress / LoadStep;
                break;
            case AssetStage.LoadAsset:
                {
                    Progress = 1 / LoadStep;
                    // The bundle is loaded, so this switches to loading the scene itself; the new
                    // loader's stage is read on the next Update.
                    m_asyLoad = AssetBundleManager.LoadSceneSync(m_sceneName);
                }
                break;
            case AssetStage.WaitLoadDone:
                // Second third: a scene progress of 0.5 gives (1 + 0.5) / 3 = 0.5.
                Progress = (1.0f + m_asyLoad.Progress) / LoadStep;
                break;
            case AssetStage.Ok:
                {
                    // The pool is built only once, on the first Update that reaches Ok; later
                    // Updates just poll its preload progress.
                    if (m_battleGameObjectsPool == null)
                    {
                        var skinTemplate = DataConfig.Instance.SnakeSkinTemplates[DataConfig.Instance.DefaultSkinName];
                        var gameModeTemplate = DataConfig.Instance.GameModeTemplate[m_gameMode];

                        List<BattleGameObjectPool.PreloadingAsset> preloadingAssets = new List<BattleGameObjectPool.PreloadingAsset>
                        {
                            new BattleGameObjectPool.PreloadingAsset("Area/Prefabs/" + gameModeTemplate.Resources, 1),


                            new BattleGameObjectPool.PreloadingAsset("UI/Prefabs/UIMessageBox/UIBattleTipsMessage",1),

                            new BattleGameObjectPool.PreloadingAsset("Effects/Prefabs/" + DataConfig.Instance.DefaultReliveEffectName, 3),
                            new BattleGameObjectPool.PreloadingAsset("Effects/Prefabs/" + DataConfig.Instance.DefaultDeadEffectName, 3),
                            new BattleGameObjectPool.PreloadingAsset("Role/Prefabs/" + skinTemplate.Name + "/" + skinTemplate.HeadResource, 5),
                            new BattleGameObjectPool.PreloadingAsset("Role/Prefabs/" + skinTemplate.Name + "/" + skinTemplate.TailResource, 5),
                            new BattleGameObjectPool.PreloadingAsset("Effects/Prefabs/" + skinTemplate.SlipEffectResource, 5),
                            new BattleGameObjectPool.PreloadingAsset("Role/Prefabs/" + skinTemplate.Name + "/" + skinTemplate.BodyResources, 5),
                        };

                        // Adds mapPoint_1 through mapPoint_9, with ten instances each.
                        for (int i = 1; i < 10; i++)
                        {
                            preloadingAssets.Add(new BattleGameObjectPool.PreloadingAsset("Area/Prefabs/mapPoint_" + i, 10));
                        }


                        // Only Survival adds extra prefabs. The other listed modes add nothing,
                        // and any other mode throws before the pool is created.
                        switch (m_gameMode)
                        {
                            case GameModeTemplate.GameMode.Tradition:
                                break;
                            case GameModeTemplate.GameMode.Survival:
                                preloadingAssets.Add(new BattleGameObjectPool.PreloadingAsset("Area/Prefabs/poison", 1));

                                preloadingAssets.Add(new BattleGameObjectPool.PreloadingAsset("Area/Prefabs/poison_mini", 2));
                                break;
                            case GameModeTemplate.GameMode.Infect:
                                break;
                            case GameModeTemplate.GameMode.Vip:
                                break;
                            case GameModeTemplate.GameMode.Item:
                                break;
                            default:
                                throw new Exception("unknow gamemode :" + m_gameMode);
                        }

                        // The pool gets a new AssetParameter of its own rather than this process's
                        // one, which ManagedObjectRelease disposes.
                        m_battleGameObjectsPool = BattleGameObjectPool.Create(new AssetParameter(), preloadingAssets); ;
                    }

                    // Last third: a preload progress of 0.5 gives (2 + 0.5) / 3 ≈ 0.83.
                    Progress = (2.0f + m_battleGameObjectsPool.PreloadedProgress) / LoadStep;

                    if (m_battleGameObjectsPool.PreloadedOk)
                    {
                        Progress = 1;
                        if (!m_isLoadDone)
                        {
                            m_handler.OnLoadDone();
                            m_isLoadDone = true;
                        }
                        // Waits until the panel's CurrentProgress reaches 1, not just the value
                        // set here, before asking the handler.
                        if (m_loadingPanel.CurrentProgress >= 1)
                        {
                            if (m_handler.OnDoExtraStepOk())
                            {
                                // Returning null ends this process; otherwise it returns itself
                                // and checks again on the next Update.
                                return null;
                            }
                        }

                    }
                    break;
                }

                default:
                    throw new System.ArgumentNullException(("Unknown stage: " + m_stage));
            }

            return this;
        }

        /// <summary>
        /// Every assignment pushes the new value to the panel through SetContent.
        /// </summary>
        float Progress
        {
            set
            {
                m_progress = value;
                SetContent();
            }

            get
            {
                return m_progress;
            }
        }


        private void SetContent()
        {
            m_loadingPanelContent.Progress = m_progress;
            // The label key is built from the stage name, for example LoadAsset.WaitLoadDone.
            m_loadingPanelContent.Text = Client.Main.Instance.LocalizationSet.StringTable["LoadAsset." + m_stage.ToString()]; 
            m_loadingPanel.Reset(m_loadingPanelContent);
        }

        /// <summary>
        /// Destroys the panel's GameObject and disposes this process's AssetParameter; the pool
        /// created in Update is not released here.
        /// </summary>
        protected override void ManagedObjectRelease()
        {
            if (m_loadingPanel != null)
            {
                GameObject.Destroy(m_loadingPanel.gameObject);
            }
            if (AssetParameter != null)
            {
                AssetParameter.Dispose();
            }
        }




}
