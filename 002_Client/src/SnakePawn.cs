/*
 * Drives the on-screen body of one battle snake and answers the DevCommon battle callbacks for it:
 * lifecycle, attribute changes, buffs, missiles and kill events. CreatSnakePawn binds the pawn to
 * a BattlingProcess. CreatSnake and LoadSnakeSkin then build the head, tail, trail mesh and
 * acceleration effect from a skin template. Each OnUpdate predicts the head with SnakeController
 * and feeds every new head point into the trail mesh, whose tail point places the tail piece,
 * while server sync positions tune a speed multiplier. UI work is queued in
 * m_creatExtraEvtByClient and run only inside OnUpdate. Energy sets the joint count, which in turn
 * drives scale, radius, body length and speed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DevCommon.Message.Battle;
using DevCommon.Snake.Config;
using System;
using DevCommon.Snake.Battle;
using DevCommon.Snake.Config.Snake;
using DevCommon.Snake.Battle.FlyEnery;
using FMathf = DevCommon.Common.Lib.FMathf;

/// <summary>
/// Snake Actor wrapper
/// </summary>
class SnakePawn : MovePawn ,DevCommon.Snake.Battle.SnakeComponent.IHandler    
                                                , SmailMapFlag.IHander
                                                , PlayerInfoItem.IHandler
                                                , ItemPawn.IHandler
                                                , DevCommon.Snake.Battle.SnakeAttributes.IHandler
                                                , DevCommon.Snake.Battle.BuffEnery.BuffController.IHandler
                                                , DevCommon.Snake.Battle.FlyEnery.FlyController.IHandler
{
    /// <summary>
    /// Wraps the pooled head or tail object. Show is set to null by ReturnSkinGameObject while the
    /// wrapper itself is kept, so LoadSnakeSkin can fill it again.
    /// </summary>
    public class HeadTail
    {
        /// <summary>
        /// Pooled object loaded from the skin prefab. It is null between ReturnSkinGameObject and
        /// the next LoadSnakeSkin.
        /// </summary>
        public GameObject Show;

        /// <summary>
        /// Rotates only around the Z axis, so the sprite turns in the 2D plane. Show must be loaded
        /// before this is called.
        /// </summary>
        internal void SetPosAngle(float angle, Vector3 pos)
        {
            Show.transform.position = pos;
            Show.transform.eulerAngles = angle * Vector3.forward;
        }
    }

    /// <summary>
    /// Selects the prefab name that GetEffectName resolves. Relive and Dead come from the snake
    /// skin, with config defaults; Vip and Antidote come from the current game mode template.
    /// </summary>
    public enum EffectType
    {
        Relive,
        Dead,
        Vip,
        Antidote
    }

	const float EffectExtend =1.3f;  
	/// <summary>
	/// Starting value of m_speedOffset; a multiplier of 1 leaves the computed speed unchanged.
	/// </summary>
	const float MovePointV= 1;  						// move speed.
	/// <summary>
	/// Width multiplies Scale by this value, so a snake at scale 2 gets a trail width of 0.2.
	/// </summary>
	const float ScaleRadio = 0.1f ;						// width scale.
	/// <summary>
	/// RenderQueue() multiplies the snake id by this value, so each snake draws in its own band;
	/// for example, id 3 gives 300.
	/// </summary>
	const int RenderQueueV=100;  					    //  render queue

	/// <summary>
	/// Set in OnStart. It is also used as the transform name and as the render queue base.
	/// </summary>
	uint m_id; 											// snake id.

    /// <summary>
    /// Stays null until assigned through UserId. It is passed into kill tips.
    /// </summary>
    uint? m_userId;

	/// <summary>
	/// CreatSnake writes this field directly, while the Energy setter also recomputes
	/// m_cacheJointNum and the scale.
	/// </summary>
	uint m_energy;                                      // energy

	/// <summary>
	/// Holds energy / PerJointEnergy using integer division. It is changed only in the Energy
	/// setter.
	/// </summary>
	uint m_cacheJointNum;								// cache joint number

	/// <summary>
	/// Set when a prediction step would pass the last sync position. Cleared by each
	/// OnSyncHeadDirPos and by CreatSnake.
	/// </summary>
	bool m_isOutSyncPos;								// is out oe sync position

	/// <summary>
	/// Set by OnEnd and cleared by OnRecv. OnUpdate, OnUpdateHeadPos, SetScale and SetSpeedCheck
	/// all return early while it is true.
	/// </summary>
	bool m_isDead;										// is dead		
	
	/// <summary>
	/// Changed only through the IsInject and IsRootInfect attributes. CreatSnake uses it to pick
	/// the infect skin or the normal skin.
	/// </summary>
	bool m_isInjected;                                  // is injected

    /// <summary>
    /// While true, OnUpdateHeadPos moves the looping VIP effect with the head. The small-map flag
    /// also becomes VipItem.
    /// </summary>
    bool m_isVip;

    /// <summary>
    /// While true, the looping antidote effect follows the head. Clearing it returns the effect
    /// object to the pool.
    /// </summary>
    bool m_isEatAntidote;

	/// <summary>
	/// Looked up by skinId in OnStart. It also supplies the relive and dead effect names.
	/// </summary>
	SnakeSkinTemplate m_snakeSkinTemplate;				// snake skin template data

    /// <summary>
    /// Chosen from config when infection starts; the root or normal injected skin id depends on
    /// which attribute fired.
    /// </summary>
    SnakeSkinTemplate m_infectSnakeSkinTemplate;        // infect snake skin template data

    PlayerInfoItem m_playerInfoItem;

    BattlingProcess m_battlingProcess;

    /// <summary>
    /// Unit direction from the head toward the last server position. It is also pushed into
    /// m_snakeCtrl.
    /// </summary>
    Vector3 m_syncDir;									// sync direction

    /// <summary>
    /// Last server head position. UpdateLerpMove measures its predicted step against the distance
    /// to this point.
    /// </summary>
    Vector3 m_syncPos;									// sync position

    SmailMapFlag m_smailMapFlag;						// small map flag
    GameObject m_deadEffect;							// dead effect object

    GameObject m_reliveEffect;							// relive effect object

    GameObject m_vipEffect;                             // Vip effect object

    GameObject m_antidoteEffect;                       // antidote effect object

    /// <summary>
    /// Builds the body from head points. Its TailPos gives the point where the tail piece is drawn.
    /// </summary>
    TrailMeshRenderer m_trailMeshRenderer;				// trail mesh rendrer componet

    EffectMeshRenderer m_accEffectMesh;					// acceleration effect render componet

    HeadTail m_headJoint;								// head joint

	HeadTail m_tailJoint;								// tail joint

	/// <summary>
	/// Tail position remembered across skin reloads, so a freshly loaded tail piece is placed where
	/// the old one was.
	/// </summary>
	Vector3 m_cacheTailPos;								// cache tail position

    /// <summary>
    /// Filled by TrailMeshRenderer.ClearAll when the skin is returned and handed to the next
    /// Initialize, so a skin swap keeps the body shape. CreatSnake resets it to null so a spawn
    /// starts with an empty body.
    /// </summary>
    TrailMeshRenderer.CacheMeshData m_cacheMeshData;    // cache mesh data

    /// <summary>
    /// Head angle reapplied when the head piece is reloaded. It is updated on every accepted head
    /// move.
    /// </summary>
    float m_cacheHeadDir;								// cache head direction

	float m_cacheTailDir;								// cache tail direction

	/// <summary>
	/// Latest streak value from OnWhoSkillWho, exposed through ContinuousKillNum.
	/// </summary>
	uint m_continuousKillNum;							// continuous kill number
	
	/// <summary>
	/// original speed offset
	/// </summary>
	float m_speedOffset = MovePointV;

	/// <summary>
	/// Every entry is returned to the pool and the list is cleared in ClearMoveData.
	/// </summary>
	List<GameObject> m_decorateInfos = new List<GameObject>();

    /// <summary>
    /// The m_snake ctrl.
    /// </summary>
    SnakeController m_snakeCtrl;

    /// <summary>
    /// changeDir ctrl
    /// </summary>
    ReverseDirectorBuff m_reverseDirectorBuff;

    /// <summary>
    /// Active energy-drain buff. OnSyncBuff creates it, OnUpdate ticks it, and OnBuffEnd or OnEnd
    /// removes it.
    /// </summary>
    EneryDrainbuff m_eneryDrainbuff;

    /// <summary>
    /// The m_flys.
    /// </summary>
    ItemPawnManagement<uint, MissileFlyPawn> m_flyPawns = new ItemPawnManagement<uint, MissileFlyPawn>();

    /// <summary>
    /// Buff display objects keyed by buff id. ShowBuffObj creates them lazily and later only
    /// deactivates them, so the same object is reused when that buff starts again.
    /// </summary>
    Dictionary<uint, GameObject> m_buffObjects = new Dictionary<uint, GameObject>();

    /// <summary>
    /// Debuff displays keyed by buff id, not by the snake that applied the debuff. OnEnd calls
    /// SetDead on each entry.
    /// </summary>
    Dictionary<uint, DebuffObj> m_deBuffObjects = new Dictionary<uint, DebuffObj>();

    /// <summary>
    /// The create extra evt by client.
    /// creat manager object by main thread.
    /// </summary>
    Queue<Action> m_creatExtraEvtByClient = new Queue<Action>();
 
    /// <summary>
    /// Creats the snake pawn.
    /// </summary>
    /// <returns>The snake pawn.</returns>
    public static SnakePawn CreatSnakePawn(BattlingProcess process)
    {
        // Pawns must be created here, because m_battlingProcess is set only in this method and
        // nearly every member uses it.
        var actor = new GameObject("#SnakePawn").AddComponent<SnakePawn>();
        actor.transform.SetParent(process.GameObjectPool.RootGameObject.transform);
        actor.m_battlingProcess = process;

        return actor;
    }

	/// <summary>
    /// Loads the object.
    /// </summary>
    /// <returns>The object.</returns>
    /// <param name="snakeSkinTemplateName">Snake skin template name.</param>
    /// <param name="sp">Sp.</param>
    string LoadObj(string snakeSkinTemplateName, string sp)
    {
        // For example, a skin named Red with part Head gives "Role/Prefabs/Red/Head".
        return string.Format("Role/Prefabs/{0}/{1}", snakeSkinTemplateName, sp);
    }

	#region ##### SnakeComponen.IHandler interface implement
    
    /// <summary>
    /// Converts DevCommon vectors to Unity vectors. The single-position overload wraps the position
    /// in a one-element array.
    /// </summary>
    void DevCommon.Snake.Battle.SnakeComponent.IHandler.OnCreat(uint energy, DevCommon.Common.Lib.FVector2 pos, DevCommon.Common.Lib.FVector2 dir)
    {
        CreatSnake(energy, BattleHelper.ToVector2(pos), BattleHelper.ToVector2(dir));
    }
	#endregion

	/// <summary>
	/// Creats the snake.
	/// </summary>
	/// <returns>The snake.</returns>
	/// <param name="energy">energy.</param>
	/// <param name="pos">Position.</param>
	/// <param name="dir">Dir.</param>
	internal Transform CreatSnake(uint energy, Vector2[] pos, Vector2 dir)
    {
        // pos runs from tail (pos[0]) to head (the last element). An empty array would throw at
        // the indexing below.
        m_energy = energy;
        var headAngle = BattleHelper.GetAngleByDir(dir);
        var tailAngle = headAngle;

        if (pos.Length > 1)
        {
            // With a single point the tail keeps the head angle; with two or more points it faces
            // along the first segment.
            tailAngle = BattleHelper.GetAngleByDir(pos[1] - pos[0]);
        }

        InitializePos(pos[pos.Length - 1]);

        // A fresh controller on every spawn drops any steering state left from a previous life.
        m_snakeCtrl = new SnakeController();
        m_snakeCtrl.SetDir(BattleHelper.ToFVector2(dir), false);

		m_syncDir = dir;
		m_isOutSyncPos = false;
		m_syncPos = pos[pos.Length - 1];

		m_cacheTailPos = pos[0];
		// The head also starts at the tail angle. The replay loop below re-angles it when there is
		// more than one point.
		m_cacheHeadDir = tailAngle;
		m_cacheTailDir = tailAngle;

		// Null makes LoadSnakeSkin start an empty trail instead of restoring a cached body.
		m_cacheMeshData = null;

		// Runs after the cache fields are set, because LoadSnakeSkin places the head at CurrentPos
		// with m_cacheHeadDir and the tail at m_cacheTailPos.
		LoadSnakeSkin(m_isInjected ? m_infectSnakeSkinTemplate : m_snakeSkinTemplate);

        // enqueue main thread call.
        m_creatExtraEvtByClient.Enqueue(() =>
        {
            // The flag is created once per pawn and only reactivated on later spawns.
            if (m_smailMapFlag == null)
            {
                m_smailMapFlag = SmailMapFlag.Creat(this, m_battlingProcess, m_battlingProcess.BattlePanel.SmailMapRoot);
            }
            else
            {
                m_smailMapFlag.gameObject.SetActive(true);
            }
        });

        // Replays each given segment into the trail with no length limit (checkMax false), in
        // order from tail to head.
        for (int i = 1; i < pos.Length; i++)
        {
            UpdateHeadMesh(pos[i], pos[i - 1], false);
        }

        // The relive effect appears only if the head is inside the camera bounds; otherwise
        // ChangeEffectState returns it to the pool.
        ChangeEffectState(ref m_reliveEffect, EffectType.Relive, CurrentPos);
        return m_headJoint.Show.transform;
    }

    /// <summary>
    /// Updates the head mesh.
    /// </summary>
    /// <param name="currentPos">Current position.</param>
    /// <param name="prePos">Pre position.</param>
    void UpdateHeadMesh(Vector3 currentPos, Vector3 prePos, bool checkMax)
    {
        // Direction is delta / deltaDist. For coincident points this is not a number, but
        // OnUpdateHeadPos discards a near-zero distance before using it.
        var delta = currentPos - prePos;
        var deltaDist = delta.magnitude;
        OnUpdateHeadPos(currentPos, delta / deltaDist, deltaDist, BattleHelper.GetAngleByDir(delta), checkMax);

    }

    /// <summary>
    /// return snake model when completed user's operation.
    /// </summary>
    public void ReturnSkinGameObject()
    {
        // Returns the visible pieces to the pool but keeps the HeadTail wrappers. The trail's mesh
        // data is captured by ClearAll before its object goes back, so LoadSnakeSkin can rebuild
        // the same body.
        if (m_headJoint != null)
        {
            m_battlingProcess.ReturnGameObject(m_headJoint.Show);
            m_headJoint.Show = null;
        }

        if (m_tailJoint != null)
        {
            m_battlingProcess.ReturnGameObject(m_tailJoint.Show);
            m_tailJoint.Show = null;
        }

        if (m_accEffectMesh != null)
        {
            m_battlingProcess.ReturnGameObject(m_accEffectMesh.gameObject);
            m_accEffectMesh = null;
        }

        if (m_trailMeshRenderer != null)
        {
            m_cacheMeshData = m_trailMeshRenderer.ClearAll();
            m_battlingProcess.ReturnGameObject(m_trailMeshRenderer.gameObject);
            m_trailMeshRenderer = null;
        }
    }

    /// <summary>
    /// Loads the snake skin.
    /// </summary>
    /// <param name="snakeSkinTemplate">Template.</param>
    public void LoadSnakeSkin(SnakeSkinTemplate snakeSkinTemplate)
    {
        // Reuses an existing wrapper when there is one. Either way, the piece is placed
        // immediately from the cached angle and position.
        if (m_headJoint != null)
        {
            m_headJoint.Show = m_battlingProcess.LoadGameObject(LoadObj(snakeSkinTemplate.Name, snakeSkinTemplate.HeadResource), transform);
        }
        else
        {
            m_headJoint = new HeadTail() { Show = m_battlingProcess.LoadGameObject(LoadObj(snakeSkinTemplate.Name, snakeSkinTemplate.HeadResource), transform), };
        }

        m_headJoint.SetPosAngle(m_cacheHeadDir, CurrentPos);

        if (m_tailJoint != null)
        {
            m_tailJoint.Show = m_battlingProcess.LoadGameObject(LoadObj(snakeSkinTemplate.Name, snakeSkinTemplate.TailResource), transform);
        }
        else
        {
            m_tailJoint = new HeadTail() { Show = m_battlingProcess.LoadGameObject(LoadObj(snakeSkinTemplate.Name, snakeSkinTemplate.TailResource), transform), };
        }

        m_tailJoint.SetPosAngle(m_cacheTailDir, m_cacheTailPos);

        //load acceleration effect mesh
        string accEffectName = "Effects/Prefabs/" + (string.IsNullOrEmpty(snakeSkinTemplate.SlipEffectResource) ? DataConfig.Instance.DefaultSlipSkinName : snakeSkinTemplate.SlipEffectResource);
        // The acceleration prefab comes from the skin's SlipEffectResource, or the config default
        // when that is empty, and must carry an EffectMeshRenderer.
        m_accEffectMesh = m_battlingProcess.LoadGameObject(accEffectName, transform).GetComponent<EffectMeshRenderer>();
        m_accEffectMesh.Initialize();

        // load trail mesh
        var trailGo = m_battlingProcess.LoadGameObject(LoadObj(snakeSkinTemplate.Name, snakeSkinTemplate.BodyResources), transform);
        // Body prefabs without a TrailMeshRenderer get one added, so every skin can draw the
        // trail.
        m_trailMeshRenderer = trailGo.GetComponent<TrailMeshRenderer>();

        if (m_trailMeshRenderer == null)
        {
            m_trailMeshRenderer = trailGo.AddComponent<TrailMeshRenderer>();
        }

        // The acceleration mesh is handed to the trail; a null m_cacheMeshData starts the body
        // empty.
        m_trailMeshRenderer.Initialize(m_accEffectMesh, m_cacheMeshData);  
        
        // Only the local player's snake is followed by the battle camera.
        if (IsClientSnake())
        {
            m_battlingProcess.BattleCamera.SetTarget(SnakeHead, Scale);
        }

        SetScale(Scale);

        // Applies the id-based render queue to the whole pawn hierarchy, so all pieces of one
        // snake share a draw order.
        transform.SetRenderQueue(RenderQueue());
    }

    #region  ##### SnakeComponen.IHandler interface implement
    /// <summary>
    /// Death handler. The dead effect is placed at the head and speedup is switched off before
    /// ClearMoveData returns the head and m_isDead is set. SetSpeedCheck does nothing once the
    /// snake is dead, and SnakeHead is null after the return.
    /// </summary>
    void DevCommon.Snake.Battle.SnakeComponent.IHandler.OnEnd()
    {
        if (m_playerInfoItem != null)
        {
            m_playerInfoItem.Show = false;
        }

        ChangeEffectState(ref m_deadEffect, EffectType.Dead, SnakeHead.position);

        SetSpeedCheck(false);

        if (IsClientSnake())
        {
            m_battlingProcess.BattleCamera.SetTarget(null);
        }

        // The always-true predicates force both buffs off whatever their ids are.
        ClearReverseDirectorBuff(() => { return true; });
        ClearEneryDrainbuff(() => { return true; });

        // Buff objects are only hidden so they can be reused after revival; debuffs are told the
        // snake died.
        foreach (var buffObj in m_buffObjects.Values)
        {
            if (buffObj != null)
            {
                buffObj.SetActive(false);
            }
        }

        foreach (var deBuffObj in m_deBuffObjects.Values)
        {
            if (deBuffObj != null)
            {
                deBuffObj.SetDead();
            }
        }

        ClearMoveData();
        m_isDead = true;
    }
    #endregion

    /// <summary>
    /// In speedup, BaseSpeedup gains a bonus that shrinks as the snake grows. For example, with
    /// JointNum 10, CorrectSpeedup 10 and 30 joints, the bonus is 20/40 = 0.5 times MakeUpSpeedup.
    /// </summary>
    float CalSpeed()
    {
        if (SpeedUping)
        {
            //use 'jointNum correct' to balance different speedup.
            //'jointNum' is constant.
            return DataConfig.Instance.BaseSpeedup + ((float)DataConfig.Instance.JointNum + DataConfig.Instance.CorrectSpeedup) / ((float)JointCount + DataConfig.Instance.CorrectSpeedup) * DataConfig.Instance.MakeUpSpeedup;
        }
        else
        {
            // JointCount and JointNum are uint, so they are subtracted as float: a snake shorter
            // than JointNum gives a negative value, and the clamp bounds the result between
            // MinSpeed and MaxSpeed.
            var speed = DataConfig.Instance.MaxSpeed - ((float)JointCount - DataConfig.Instance.JointNum) * DataConfig.Instance.ReduceSpeed;
            // For example, with MaxSpeed 5, JointNum 10, ReduceSpeed 0.1 and 30 joints, the speed
            // is 5 - 20*0.1 = 3, then clamped.
            return FMathf.Clamp(speed, DataConfig.Instance.MinSpeed, DataConfig.Instance.MaxSpeed);
        }
    }

    /// <summary>
    /// Same scheme as CalSpeed but with the angular config values, so longer snakes also turn more
    /// slowly.
    /// </summary>
    float CalAngularSpeed()
    {
        if (SpeedUping)
        {
            //Same to CalSpeed method.
            return DataConfig.Instance.BaseAngularSpeedup + ((float)DataConfig.Instance.JointNum + DataConfig.Instance.CorrectAngularSpeedup) / ((float)JointCount + DataConfig.Instance.CorrectAngularSpeedup) * DataConfig.Instance.MakeUpAngularSpeedup;
        }
        else
        {
            var angularSpeed = DataConfig.Instance.MaxAngularSpeed - ((float)JointCount - DataConfig.Instance.JointNum) * DataConfig.Instance.ReduceAngularSpeed;
            return FMathf.Clamp(angularSpeed, DataConfig.Instance.MinAngularSpeed, DataConfig.Instance.MaxAngularSpeed);
        }
    }

    /// <summary>
    /// Runs before CreatSnake can load a skin, because it stores the skin template that CreatSnake
    /// reads.
    /// </summary>
    void DevCommon.Snake.Battle.SnakeComponent.IHandler.OnStart(uint id, string name, string skinId)
    {
        m_id = id;
        transform.name = m_id.ToString();
        // The template is found by skinId. LoadSnakeSkin and GetEffectName read it later.
        m_snakeSkinTemplate = DataConfig.Instance.SnakeSkinTemplates.Find(skinId);

        //config name.
        SnakeName = name;

        // enqueue main thread call.
        m_creatExtraEvtByClient.Enqueue(() =>
        {
            // Creates the name label once. Later starts keep the existing item.
            if (m_playerInfoItem == null)
            {
                m_playerInfoItem = m_battlingProcess.BattlePanel.CreatPlayerInfo(new PlayerInfoItem.Content()
                {
                    PlayerName = name,
                }, this);
            }
        });

        // enqueue main thread call.
        m_creatExtraEvtByClient.Enqueue(() =>
        {
            if (IsClientSnake())
            {
                m_battlingProcess.BattlePanel.SetMyRankData(new BattlePanelRankingItem.Content()
                {
                    SnakeName = SnakeName,
                    IsClientSnake = true
                });
            }
        });
    }

    /// <summary>
    /// Body points are not taken from this callback; the trail is built from locally predicted head
    /// moves.
    /// </summary>
    void DevCommon.Snake.Battle.SnakeComponent.IHandler.OnUpdatePoint(List<DevCommon.Common.Lib.FVector2> postion)
    {}

    #region #### SnakeAttributes.IHandler interface implement
    /// <summary>
    /// newValue is boxed, so each cast below must match the attribute's type (uint for energy and
    /// Hp, bool for flags).
    /// </summary>
    void DevCommon.Snake.Battle.SnakeAttributes.IHandler.OnAttributesChange(DevCommon.Snake.Battle.SnakeAttributes.Attributes attr, object oldValue, object newValue)
    {
        switch(attr)
        {
            case DevCommon.Snake.Battle.SnakeAttributes.Attributes.CacheEnergy:
                // Going through the Energy setter also updates the joint count and scale.
                Energy = (uint)newValue;
                if (IsClientSnake())
                {
                    m_battlingProcess.BattlePanel.SetEnergyValue(Energy);
                }
                break;
            // Radius and speeds are derived locally from the joint count, so these attributes are
            // ignored.
            case DevCommon.Snake.Battle.SnakeAttributes.Attributes.CacheRadius:
                break;
            case DevCommon.Snake.Battle.SnakeAttributes.Attributes.SpeedUp:
                SetSpeedCheck((bool)newValue);
                break;
            case DevCommon.Snake.Battle.SnakeAttributes.Attributes.AngularSpeed:
            case DevCommon.Snake.Battle.SnakeAttributes.Attributes.MoveSpeed:
                break;
            case DevCommon.Snake.Battle.SnakeAttributes.Attributes.Invincible:
                SetInvincible((bool)newValue);
                break;
            case DevCommon.Snake.Battle.SnakeAttributes.Attributes.Hp:
                var newHp = (uint)newValue;
                if (IsClientSnake())
                {
                    m_battlingProcess.SetSurvivorHpCount(newHp);
                }

                // When the snake being watched reaches 0 HP, the panel's OnWatchNextButtonClick is
                // invoked two seconds later through MonoBehaviour.Invoke.
                if (m_battlingProcess.WatchingSnakeId == Id && newHp < 1)
                {
                    m_battlingProcess.BattlePanel.Invoke("OnWatchNextButtonClick", 2);
                }
                break;
            case DevCommon.Snake.Battle.SnakeAttributes.Attributes.IsInject:
            case DevCommon.Snake.Battle.SnakeAttributes.Attributes.IsRootInfect:
                var isInjected = (bool)newValue;
                // Returns, which leaves the method and not only the switch, when the state is
                // unchanged, so the skin is not reloaded twice.
                if (m_isInjected == isInjected)
                {
                    return;
                }

                m_isInjected = isInjected;
                // The old skin must be returned first; this also caches the trail mesh so the new
                // skin keeps the body shape.
                ClearMoveData();

                if (m_isInjected)
                {
                    m_infectSnakeSkinTemplate = DataConfig.Instance.SnakeSkinTemplates[attr == SnakeAttributes.Attributes.IsRootInfect ? DataConfig.Instance.DefaultInjectedRootSkinId : DataConfig.Instance.DefaultInjectedSkinId];
                    LoadSnakeSkin(m_infectSnakeSkinTemplate);
                }
                else
                {
                    LoadSnakeSkin(m_snakeSkinTemplate);
                }

                m_battlingProcess.SetInjectCount(m_isInjected);

                // Teammate status depends on the client snake's own infection, so its change
                // resets every other flag, while another snake resets only its own.
                m_creatExtraEvtByClient.Enqueue(() =>
                {
                    if (IsClientSnake())
                    {
                        m_smailMapFlag.ResetOtherFlag();
                    }
                    else
                    {
                        m_smailMapFlag.ResetFlag();
                    }
                }
                );
                break;
            case DevCommon.Snake.Battle.SnakeAttributes.Attributes.IsEatAntidote:
                m_isEatAntidote = (bool)newValue;
                // Only removal is handled here. While the flag is true, OnUpdateHeadPos creates
                // and moves the effect.
                if (!m_isEatAntidote)
                {
                    ChangeEffectState(ref m_antidoteEffect, EffectType.Antidote);
                }
                break;
            case DevCommon.Snake.Battle.SnakeAttributes.Attributes.IsVip:
                m_isVip = (bool)newValue;

                // Becoming VIP hides the world VIP item; losing it clears the VIP data and returns
                // the effect, because a call without a position removes it.
                if (m_isVip)
                {
                    m_battlingProcess.SetVipData(SnakeName);
                    m_battlingProcess.WorldPawn.HideVipItem();
                }
                else
                {
                    m_battlingProcess.SetVipData(null);
                    ChangeEffectState(ref m_vipEffect, EffectType.Vip);
                }

                // The client snake's flag is always Self, so only other snakes need a reset.
                if (!IsClientSnake())
                {
                    m_smailMapFlag.ResetFlag();
                }
                break;
        }
    }
    #endregion

	/// <summary>
	/// revive, usually called by server ack.
	/// </summary>
	/// <param name="pos">Position.</param>
	/// <param name="dir">Dir.</param>
    void DevCommon.Snake.Battle.SnakeComponent.IHandler.OnRecv(DevCommon.Common.Lib.FVector2 pos, DevCommon.Common.Lib.FVector2 dir)
    {
        // Revive handler. m_isDead is cleared before CreatSnake, because the replay and skin
        // placement are skipped while dead.
        if (m_playerInfoItem != null)
        {
            m_playerInfoItem.Show = true;
        }

        m_isDead = false;

        // reborn audio
        if (IsClientSnake())
        {
            Client.Main.Instance.AudioManager.PlayAudio(Client.Main.Instance.AudioConfig.RebornAudioName, AudioManager.AudioGroupType.Battle, false, false, "MainAudioMixer");
        }

        // Returns anything still loaded before the new body is built from the server position.
        ClearMoveData();
        CreatSnake(m_energy, BattleHelper.ToVector2(pos), BattleHelper.ToVector2(dir));

        // send recv speedup msg to server after received snake ack.
        if (m_battlingProcess.BattlePanel.Speedup)
        {
            m_battlingProcess.OnSpeedup(m_battlingProcess.BattlePanel.Speedup);
        }

        if (m_battlingProcess.BattlePanel.Dir != Vector2.zero)
        {
            m_battlingProcess.OnJoyStickCallback(m_battlingProcess.BattlePanel.Dir);
        }
    }


    /// <summary>
    /// Gets the point.
    /// </summary>
    /// <returns>The point.</returns>
    Vector2? SmailMapFlag.IHander.OnGetPoint()
    {
        // Returning null lets the small map skip this snake while it is dead, has no joints or has
        // no head loaded.
        if (this.IsDead || this.JointCount < 1 || m_headJoint.Show == null)
        {
            return null;
        }

        // The head is normalised by the first map shape's circle radius; for example, a head at
        // (50,0) on a radius-100 map gives (0.5,0).
        var radius = (m_battlingProcess.GameModeTemplate.MapShapes[0] as DevCommon.Snake.Config.Snake.GameModeTemplate.Circle).Radius;
        return m_headJoint.Show.transform.position / radius;
    }

	/// <summary>
	/// Updates the lerp move.
	/// </summary>
	void UpdateLerpMove(float deltaTime)
	{
        // The controller starts from the rendered head, so prediction continues from what is on
        // screen rather than from its own last state.
        m_snakeCtrl.HeadCurrentPosition = BattleHelper.ToFVector2(CurrentPos);

        DevCommon.Common.Lib.FVector2 outDir;
        // m_speedOffset scales both linear and angular speed; it is set by sync corrections and by
        // the overshoot check below.
        m_snakeCtrl.ApplyMove(CalSpeed() * m_speedOffset, CalAngularSpeed() * m_speedOffset, deltaTime, out outDir);

        Vector3 newPosition = BattleHelper.ToVector3(m_snakeCtrl.HeadCurrentPosition);
        float sqrDistPredicted = (CurrentPos - newPosition).sqrMagnitude;
        float sqrDistSync = (CurrentPos - m_syncPos).sqrMagnitude;

        // Compares squared lengths: if this step is longer than the remaining distance to the sync
        // point, speed drops to half until the next sync. For example, a 0.5 step with the sync
        // point 0.3 away triggers this.
        if (sqrDistPredicted > sqrDistSync)
        {
            if (!m_isOutSyncPos)
            {
                m_isOutSyncPos = true;
            }

            m_speedOffset = 0.5f;
        }

        // checkMax true trims the trail to Length during live movement.
        UpdateHeadMesh(newPosition, CurrentPos, true);
        CurrentPos = newPosition;
    }

	/// <summary>
	/// Sets direction.
	/// </summary>
	/// <param name="dir">notUsed.</param>
	public void SetDir(Vector2 dir)
	{ }

    #region ##### SnakeComponent.IHandler interface implement
    /// <summary>
    /// Steers toward the server position and picks a multiplier from the squared distance against
    /// 0.04 and 0.16. Up to 0.2 away gives 0.9, 0.2 to 0.4 gives 1.1, and farther gives 1.5. For
    /// example, 0.3 away gives 0.09, so 1.1.
    /// </summary>
    void DevCommon.Snake.Battle.SnakeComponent.IHandler.OnSyncHeadDirPos(DevCommon.Common.Lib.FVector2 pos)
    {
        m_isOutSyncPos = false;

        Vector3 newPosition = BattleHelper.ToVector3(pos);
        m_syncDir = (newPosition - CurrentPos).normalized;
        m_syncPos = newPosition;

        float sqrDistToSyncPos = (CurrentPos - newPosition).sqrMagnitude;
        float speedAdjustDist = 0.2f;

        if (sqrDistToSyncPos > speedAdjustDist * speedAdjustDist)
        {
            if (sqrDistToSyncPos < speedAdjustDist * speedAdjustDist * 4)
            {
                m_speedOffset = 1.1f;
            }
            else
            {
                m_speedOffset = 1.5f;
            }
        }
        else
        {
            m_speedOffset = 0.9f;
        }
        
        //update snakeCtrl
        m_snakeCtrl.SetDir(BattleHelper.ToFVector2(m_syncDir), false);
    }
    #endregion


    /// <summary>
    /// Uses exact float equality. isReser is computed only when the test holds, and is true for a
    /// positive dot product.
    /// </summary>
    public bool IsCommonLine(Vector3 l, Vector3 r, out bool isReser)
    {
        var result = (l.x * r.y + l.y * r.x == 0);
        isReser = false;
        if (result)
        {
            isReser = Vector3.Dot(l, r) > 0;
        }
        return result;
    }

    /// <summary>
    /// Exact cross-product equality in x and y plus a bounding-box check; z is ignored. For
    /// example, l(0,0), r(2,2) and c(1,1) give 1*2 == 2*1 inside the box, so true.
    /// </summary>
    public bool IsPointInSeg(Vector3 l, Vector3 r, Vector3 c)
    {
        if (((c.x - l.x) * (r.y - l.y) == (r.x - l.x) * (c.y - l.y))
           && Mathf.Min(l.x, r.x) <= c.x && c.x <= Mathf.Max(l.x, r.x)
           && Mathf.Min(l.y, r.y) <= c.y && c.y <= Mathf.Max(l.y, r.y))
        {
            return true;
        }
        return false;
    }

	#region #### SnakeComponent.IHandler interface implement

	/// <summary>
	/// Raises the update head position event.
	/// serverSide Only
	/// </summary>
	/// <param name="pos">Position.</param>
    void DevCommon.Snake.Battle.SnakeComponent.IHandler.OnUpdateHeadPos(DevCommon.Common.Lib.FVector2 pos)
    {}
	#endregion

	/// <summary>
	/// Raises the update head position event.
	/// </summary>
	/// <param name="newPoint">New point.</param>
	/// <param name="dir">Direction.</param>
	/// <param name="deltaDist">Delta dist.</param>
	/// <param name="angle">Angle.</param>
	void OnUpdateHeadPos(Vector3 newPoint,Vector3 dir, float deltaDist, float angle, bool checkMaxLength)
	{
		// Dead snakes do not grow their trail, which is why OnRecv clears m_isDead before
		// rebuilding.
		if (this.IsDead)
		{
			return;
		}
		
		// Rejects zero-length steps, whose direction from UpdateHeadMesh would not be a number.
		if (Mathf.Approximately(deltaDist,0))
		{
			return;
		}

        float? maxLength;
        maxLength = null;

		// Without a limit (null) the trail keeps every replayed point; live moves cap it at
		// Length.
		if(checkMaxLength)
        {
            maxLength = Length;
        }
        
        //update body mesh.
        m_trailMeshRenderer.AddPoint(newPoint, BattleHelper.GetUpByDir(dir), deltaDist , maxLength, Width);

        //update head mesh.
		m_headJoint.SetPosAngle(angle, newPoint);
		m_cacheHeadDir = angle;

        //update tail mesh
		var newTailPos = m_trailMeshRenderer.TailPos;
		// The tail piece is re-angled only when the trail's tail moved, using the direction from
		// the old tail point to the new one.
		if (newTailPos != m_cacheTailPos)
		{
			var pitchPos = m_cacheTailPos; 
			var tailAngle = BattleHelper.GetAngleByDir((newTailPos - pitchPos));		
			m_tailJoint.SetPosAngle(tailAngle, newTailPos);
			m_cacheTailPos = newTailPos;
			m_cacheTailDir = tailAngle;
        }
        
        //update buff & debuff showObjs
        foreach (var buffObj in m_buffObjects.Values)
        {
            if (buffObj != null)
            {
                buffObj.transform.position = newPoint;
                buffObj.transform.localScale = SnakeHead.localScale;
            }
        }

        foreach (var deBuffObj in m_deBuffObjects.Values)
        {
            if (deBuffObj != null)
            {
                deBuffObj.Show.transform.position = newPoint;
                deBuffObj.Show.transform.localScale = SnakeHead.localScale;
            }
        }

        // The world view is recentred only when the camera follows this snake.
        if (m_battlingProcess.BattleCamera.Target == SnakeHead)
        {
            m_battlingProcess.WorldPawn.ResetPosition(newPoint);
        }

        //update extTab
        if (m_isVip)
        {
            ChangeEffectState(ref m_vipEffect, EffectType.Vip, newPoint, true);
        }

        if (m_isEatAntidote)
        {
            ChangeEffectState(ref m_antidoteEffect, EffectType.Antidote, newPoint, true);
        }
    }

    /// <summary>
    /// Called on the killer. Tips need a started battle and a known victim: a streak of 8 or more
    /// gives Legendary, 2 to 7 is cast straight to TipsType (for example, 3 becomes TipsType 3),
    /// and a single kill gives FirstBlood only while the total kill count is still below 1.
    /// </summary>
    void DevCommon.Snake.Battle.SnakeComponent.IHandler.OnWhoSkillWho(uint murdererKillNum, uint continuousKillNum, uint killedId)
	{
        if (IsClientSnake())
        {
            m_battlingProcess.BattlePanel.SetKillNumValue(murdererKillNum);
            // dead audio.
            Client.Main.Instance.AudioManager.PlayAudio(Client.Main.Instance.AudioConfig.DeadAudioName,
                AudioManager.AudioGroupType.Battle, false, false, "MainAudioMixer");
        }

		m_continuousKillNum = continuousKillNum;
		var killed = m_battlingProcess.FindSnakePawnById(killedId);

        UIBattleTipsMessage.TipsType tipsEnum = UIBattleTipsMessage.TipsType.None;

        if (m_battlingProcess.BattleStarted && killed != null)
        {
            if (continuousKillNum >= 8)
            {
                tipsEnum = UIBattleTipsMessage.TipsType.Legendary;
            }
            else if (continuousKillNum > 1)
            {
                tipsEnum = (UIBattleTipsMessage.TipsType)(int)continuousKillNum;
            }
            else if (m_battlingProcess.TotalkillCount < 1)
            {
                tipsEnum = UIBattleTipsMessage.TipsType.FirstBlood;
            }

            if (tipsEnum != UIBattleTipsMessage.TipsType.None)
            {
                UIBattleTipsMessage.Create(m_battlingProcess.GameObjectPool, new UIBattleTipsMessage.Content()
                {
                    TipsType = tipsEnum,
                    PlayerAName = SnakeName,
                    PlayerBName = killed.SnakeName,
                    PlayerAId = UserId,
                    PlayerBId = killed.UserId
                }, m_battlingProcess.BattlePanel);
            }
        }

        // dead audio.
        if (killed != null && killed.IsClientSnake())
        {
            Client.Main.Instance.AudioManager.PlayAudio(Client.Main.Instance.AudioConfig.DeadAudioName,
                AudioManager.AudioGroupType.Battle, false, false, "MainAudioMixer");
        }

        // Counted after the tips, so the FirstBlood check sees the total before this kill.
        m_battlingProcess.CelTotalkillCount(1);
    }

	/// <summary>
	/// Raises the update event.
	/// </summary>
	/// <param name="deltaTime">Delta time.</param>
	public void OnUpdate(float deltaTime)
    {
        // Returning while dead also holds queued UI actions until the snake is revived.
        if (IsDead)
        {
            return;
        }
        // excute main thread call.
        if (m_battlingProcess.ClientSnake != null)
        {
            while (m_creatExtraEvtByClient.Count > 0)
            {
                m_creatExtraEvtByClient.Dequeue().Invoke();
            }
        }

        m_flyPawns.Update(deltaTime);

        if (m_reverseDirectorBuff != null)
        {
            m_reverseDirectorBuff.OnUpdate(deltaTime);
        }

        if (m_eneryDrainbuff != null)
        {
            m_eneryDrainbuff.OnUpdate(deltaTime);
        }
		
		// Movement runs last, after queued UI, missiles and buffs have updated.
		UpdateLerpMove(deltaTime);
	}

	/// <summary>
	/// Creats the snake.
	/// </summary>
	/// <param name="energy">energy.</param>
	/// <param name="pos">Position.</param>
	/// <param name="dir">Dir.</param>
	private void CreatSnake(uint energy, Vector2 pos, Vector2 dir)
	{
		CreatSnake(energy, new Vector2[]{pos}, dir);
	}

    /// <summary>
    /// Sets the invincible.
    /// </summary>
    /// <param name="newValue">If set to <c>true</c> new value.</param>
    private void SetInvincible(bool newValue)
    {
        // Invincibility shows as 0.3 alpha on the "_CodeColor" property; leaving it restores full
        // opacity.
        transform.SetColorAlphaProperty("_CodeColor", newValue ? 0.3f : 1);
    }

	/// <summary>
	/// Clears the move data.
	/// </summary>
	private void ClearMoveData()
	{
        // ReturnSkinGameObject also caches the trail mesh, so callers that rebuild after this keep
        // the body shape unless CreatSnake resets the cache.
        ReturnSkinGameObject();
		
		foreach (var go in m_decorateInfos)
		{
            m_battlingProcess.ReturnGameObject(go);
		}

		m_decorateInfos.Clear();
	}

    /// <summary>
    /// Changes the effect state.
    /// </summary>
    /// <param name="pos">Position.</param>
    void ChangeEffectState(ref GameObject effectGameObject, EffectType type, Vector2? pos = null, bool isLoop = false)
    {
        // Shows the effect only when a position is given inside the camera bounds. Otherwise the
        // object goes back to the pool and the ref field is nulled, which is why callers pass the
        // field by ref.
        if (pos.HasValue && WorldPawn.CameraAABB.Contains(pos.Value))
        {
            if (effectGameObject == null)
            {
                effectGameObject = m_battlingProcess.LoadGameObject("Effects/Prefabs/" + GetEffectName(type), transform);
                effectGameObject.transform.SetRenderQueue(RenderQueue());
            }

            if (effectGameObject != null)
            {
                effectGameObject.transform.position = pos.Value;
                effectGameObject.transform.localScale = Scale * Vector3.one;
                // Toggling active off and on restarts a one-shot effect that was already showing;
                // looping effects are just moved.
                if (!isLoop)
                {
                    effectGameObject.SetActive(false);
                    effectGameObject.SetActive(true);
                }
            }
        }
        else if (effectGameObject != null)
        {
            m_battlingProcess.ReturnGameObject(effectGameObject);
            effectGameObject = null;
        }
    }

    /// <summary>
    /// Vip and Antidote read the game mode template cast to the VIP and Infect templates. Any other
    /// type throws.
    /// </summary>
    string GetEffectName(EffectType type)
    {
        switch (type)
        {
            case EffectType.Relive:
                return string.IsNullOrEmpty(m_snakeSkinTemplate.ReliveEffectResource) ? DataConfig.Instance.DefaultReliveEffectName : m_snakeSkinTemplate.ReliveEffectResource;
            case EffectType.Dead:
                return string.IsNullOrEmpty(m_snakeSkinTemplate.DeadEffectResource) ? DataConfig.Instance.DefaultDeadEffectName : m_snakeSkinTemplate.DeadEffectResource;
            case EffectType.Vip:
                return (m_battlingProcess.GameModeTemplate as VipGameModeTemplate).VipItemEffectResource;
            case EffectType.Antidote:
                return (m_battlingProcess.GameModeTemplate as InfectGameModeTemplate).AntidoteEffectResources;
        }

        throw new Exception("Unknow EffectType" + type); 
    }
    
	/// <summary>
	/// Sets the scale.
	/// </summary>
	/// <param name="scale">Scale.</param>
	private void SetScale(float scale)
	{
		// Scale changes are ignored while dead; the next LoadSnakeSkin applies the current scale.
		if (this.IsDead)
		{
			return;
		}
		
		var target = Vector3.one*scale;
		
		// Only the head wrapper is checked, because LoadSnakeSkin always creates the tail wrapper
		// along with it.
		if (m_headJoint != null)
		{
			m_headJoint.Show.transform.localScale = target;
			m_tailJoint.Show.transform.localScale = target;
		}

		if (IsClientSnake())
		{
            // The client camera zooms with the snake's scale.
            m_battlingProcess.BattleCamera.SetOrthoSize(scale);
		}

        // change vip effect size.
        if (m_vipEffect != null)
        {
            m_vipEffect.transform.localScale = target;
        }
	}

    /// <summary>
    /// Gets a value indicating whether this <see cref="SnakePawn"/> speed up.
    /// </summary>
    public bool SpeedUping { get; private set; }

    public List<SnakePawn> AllSnake
    {
        get
        {
            return m_battlingProcess.AllSnake;
        }
    }

    /// <summary>
    /// Sets the speed check.
    /// </summary>
    /// <param name="speedUping">If set to <c>true</c> speed up.</param>
    void SetSpeedCheck(bool speedUping)
	{
		// Does nothing while dead or when the state is unchanged, so the trail, UI and head image
		// update only on real transitions.
		if (this.IsDead || SpeedUping == speedUping)
		{
			return;
		}

        SpeedUping = speedUping;
        m_trailMeshRenderer.SetSpeedup(SpeedUping);

        if (IsClientSnake())
        {
            m_battlingProcess.BattlePanel.SetSpeedupEffect(SpeedUping);
        }

        ChangeHeadImage(SpeedUping);
    }

    public uint ContinuousKillNum
    {
        get
        {
            return m_continuousKillNum;
        }
    }

    public SnakeController SnakeCtrl
    {
        get
        {
            return m_snakeCtrl;
        }
    }

    #region ##### BuffController.IHandler interface implent.
    void DevCommon.Snake.Battle.BuffEnery.BuffController.IHandler.OnBuffStart(uint id, uint leftCount)
    {
        if (IsClientSnake())
        {
            m_battlingProcess.BattlePanel.SetSkillNum(id, leftCount);
        }

        Debug.Log("OnBuffStart: " + id + "  leftCount: " + leftCount);
        OnSyncBuff(id);
    }

    /// <summary>
    /// Shows the buff object and creates the matching client-side buff object from the item
    /// template type.
    /// </summary>
    public void OnSyncBuff(uint id)
    {
        var itemTem = DataConfig.Instance.ItemTemplate[id];
        ShowBuffObj(id, itemTem.Resource, true);
        if (itemTem is ReverseDirectorItemTemplate)
        {
            m_reverseDirectorBuff = new ReverseDirectorBuff(this, itemTem);
        }
        else if (itemTem is EnergyDrainItemTemplate)
        {
            m_eneryDrainbuff = new EneryDrainbuff(this, itemTem);
        }
    }

    void ShowBuffObj(uint buffId, bool value)
    {
        ShowBuffObj(buffId, null, value);
    }

    /// <summary>
    /// Objects are created only when a buff is being shown. Hiding a buff that was never shown does
    /// nothing, so the null resource from the two-argument overload is never loaded.
    /// </summary>
    void ShowBuffObj(uint buffId, string reource, bool value)
    {
        GameObject buffObj;
        if (!m_buffObjects.TryGetValue(buffId, out buffObj) && value)
        {
            buffObj = m_battlingProcess.LoadGameObject("Effects/Prefabs/" + reource, transform);
            m_buffObjects.Add(buffId, buffObj);
        }

        if (buffObj != null)
        {
            buffObj.SetActive(value);
        }
    }

    void ShowDeBuffObj(uint whoId, uint buffId, bool value)
    {
        ShowDeBuffObj(whoId, buffId, null, value);
    }

    /// <summary>
    /// Looked up by buffId only; whoId is passed to the DebuffObj on every show or hide.
    /// </summary>
    void ShowDeBuffObj(uint whoId, uint buffId, string reource, bool value)
    {
        DebuffObj debuffObj;
        if (!m_deBuffObjects.TryGetValue(buffId, out debuffObj) && value)
        {
            debuffObj = new DebuffObj()
            {
                Show = m_battlingProcess.LoadGameObject("Effects/Prefabs/" + reource, transform),
                Debuff = new Debuff(),
            };

            m_deBuffObjects.Add(buffId, debuffObj);
        }
        if (debuffObj != null)
        {
            debuffObj.SetActive(whoId, value);
        }
    }

    /// <summary>
    /// The id lambdas run only when their buff field is non-null, because the Clear methods test
    /// null first.
    /// </summary>
    void DevCommon.Snake.Battle.BuffEnery.BuffController.IHandler.OnBuffEnd(uint id)
    {
        ShowBuffObj(id, false);
        Debug.Log("OnBuffEnd: " + id);
        ClearReverseDirectorBuff(() => { return id == m_reverseDirectorBuff.Id; });
        ClearEneryDrainbuff(() => { return id == m_eneryDrainbuff.Id; });
    }

    void ClearReverseDirectorBuff(Func<bool> func)
    {
        if (m_reverseDirectorBuff != null && func.Invoke())
        {
            m_reverseDirectorBuff.Remove();
            m_reverseDirectorBuff = null;
        }
    }

    void ClearEneryDrainbuff(Func<bool> func)
    {
        if (m_eneryDrainbuff != null && func.Invoke())
        {
            m_eneryDrainbuff.Remove();
            m_eneryDrainbuff = null;
        }
    }
    #endregion

    #region #####FlyController.IHandler interface implent
    /// <summary>
    /// Only missile templates make a pawn; any other item type throws. The target is found by snake
    /// id and the missile starts at this snake's head.
    /// </summary>
    void DevCommon.Snake.Battle.FlyEnery.FlyController.IHandler.OnFlyStart(uint id, uint target, uint flyId, uint leftCount)
    {
        MissileFlyPawn pawn = null;
        var itemTemp = DataConfig.Instance.ItemTemplate[id];

        if (itemTemp is MissileItemTemplate)
        {
            pawn = MissileFlyPawn.Creat(this, new MissileFlyPawn.MissileContent(flyId, itemTemp as MissileItemTemplate, m_battlingProcess.FindSnakePawnById(target), SnakeHead.position), m_battlingProcess);
        }

        if (pawn == null)
        {
            throw new ArgumentNullException();
        }

        m_flyPawns.Add(flyId, pawn);
        if (IsClientSnake())
        {
            m_battlingProcess.BattlePanel.SetSkillNum(id, leftCount);
        }
    }

    /// <summary>
    /// Rebuilds a missile already in flight from a watch-sync record: current X and Y, original
    /// start, angle and status, plus an optional target.
    /// </summary>
    public void OnSyncFlyData(StartWatchBattleMessage.MissleFlySyncData missleFlySyncData)
    {
        MissileFlyPawn pawn = null;
        var itemTemp = DataConfig.Instance.ItemTemplate[missleFlySyncData.Id];

        if (itemTemp is MissileItemTemplate)
        {
            pawn = MissileFlyPawn.Creat(this, new MissileFlyPawn.MissileContent(missleFlySyncData.FlyId, itemTemp as MissileItemTemplate, missleFlySyncData.Target != null ? m_battlingProcess.FindSnakePawnById(missleFlySyncData.Target.Value) : null, new Vector2(missleFlySyncData.X, missleFlySyncData.Y))
            {
                SyncStartPostion = new Vector2(missleFlySyncData.OrignalX, missleFlySyncData.OrignalY),
                Angle = missleFlySyncData.Angle,
                SyncStatus = missleFlySyncData.Status,
            }, m_battlingProcess);
        }

        if (pawn == null)
        {
            throw new ArgumentNullException();
        }
        m_flyPawns.Add(missleFlySyncData.FlyId, pawn);
    }

    /// <summary>
    /// The missile is removed whether or not isAck is set.
    /// </summary>
    void DevCommon.Snake.Battle.FlyEnery.FlyController.IHandler.OnFlyEnd(uint flyId, bool isAck)
    {
        m_flyPawns.Remove(flyId);
    }

    void DevCommon.Snake.Battle.FlyEnery.FlyController.IHandler.OnFlyUpdate(uint flyId, DevCommon.Common.Lib.FVector2 pos, float angle)
    {}
    #endregion

    #region #### ItemPawn.IHandler interface implement
    /// <summary>
    /// A null count makes SetItemId fall back to the template's Num.
    /// </summary>
    void DevCommon.Snake.Battle.SnakeComponent.IHandler.OnSetItemId(uint itemId)
    {
        SetItemId(itemId, null);
    }

    /// <summary>
    /// Deferred to OnUpdate, and only the client snake updates the skill icon and count.
    /// </summary>
    public void SetItemId(uint itemId, uint? num)
    {
        // enqueue main thread call.
        m_creatExtraEvtByClient.Enqueue(() =>
        {
            if (IsClientSnake())
            {
                var itemTemp = DataConfig.Instance.ItemTemplate[itemId];
                m_battlingProcess.BattlePanel.SetSkillIcon(itemId, AssetBundleManager.LoadAsset<Sprite>("UI/Image/weapon/" + itemTemp.Icon, m_battlingProcess.AssetParameter));
                m_battlingProcess.BattlePanel.SetSkillNum(itemId, num ?? itemTemp.Num);
            }
        });
    }
    #endregion

    /// <summary>
    /// For the client snake, quitting when not the last one calls YouQuit(true); a one-entry end
    /// message is built either way, with user id 0 when no user is logged in. Every quitting snake
    /// lowers the survivor count.
    /// </summary>
    void DevCommon.Snake.Battle.SnakeComponent.IHandler.OnYouQuit(SurvivalYourSnakeQuitMessage survivalSnakeQuitMessage)
    {
        if (IsClientSnake())
        {
            if (!survivalSnakeQuitMessage.IsLastOne)
            {
                m_battlingProcess.YouQuit(true);
            }
            m_battlingProcess.SurvivalBattleEndMessage = new SurvivalBattleEndMessage()
            {
                SnakeDatas = new SurvivalBattleEndMessage.SnakeData[]
                {
                    new SurvivalBattleEndMessage.SnakeData
                    {
                        Rank = survivalSnakeQuitMessage.Rank,
                        PlayerName = SnakeName,
                        TotalKillNum = 0,
                        UserId = Client.Main.Instance.User == null ? 0 : Client.Main.Instance.User.Entry.UserId,
                        LeftTime = 0,
                    },
                }
            };
        }

        m_battlingProcess.SetSubSurvivorCount();
    }


    #region ##### SmailMapFlag.IHander interface implent
    /// <summary>
    /// Checked in priority order: Self, then VIP, then a teammate in Infect mode, otherwise Enemy.
    /// </summary>
    SmailMapFlag.Flag SmailMapFlag.IHander.OnGetFlagType()
    {
        if (IsClientSnake())
        {
            return SmailMapFlag.Flag.Self;
        }
        if (m_isVip)
        {
            return SmailMapFlag.Flag.VipItem;
        }
        // In Infect mode, snakes with the same infection state as the client snake are teammates.
        if (m_battlingProcess.GameModeTemplate.Mode == GameModeTemplate.GameMode.Infect)
        {
            if ((m_isInjected && m_battlingProcess.ClientSnake.IsInjected)
            || (!m_isInjected && !m_battlingProcess.ClientSnake.IsInjected))
            {
                return SmailMapFlag.Flag.TeamMate;
            }
        }

        return SmailMapFlag.Flag.Enemy;
    }
    #endregion

    #region #### PlayerInfoItem.IHandler interface implement
    Vector2 PlayerInfoItem.IHandler.GetHeadPos { get { return CurrentPos; } }
    #endregion

    /// <summary>
    /// A debuff display appears only when a resource is given. An energy drain also spawns an
    /// energy point at this snake's head, sized by Scale, and hands it to MovePoint with the other
    /// snake's id.
    /// </summary>
    internal void AddDebuff(Type type, uint buffId, string debuffRes, SnakePawn who)
    {
        if (!string.IsNullOrEmpty(debuffRes))
        {
            ShowDeBuffObj(who.Id, buffId, debuffRes, true);
        }

        if (type == typeof(EneryDrainbuff))
        {
            var energy = m_battlingProcess.LoadGameObject(DataConfig.Instance.MapPointEnergyResource);
            energy.transform.position = CurrentPos;
            energy.transform.localScale = Vector3.one * Scale;
            m_battlingProcess.MovePoint(who.Id, energy);
        }
    }

    
    /// <summary>
    /// The head prefab may have children "S" and "N"; the swap happens only when both exist.
    /// </summary>
    void ChangeHeadImage(bool speedUping)
    {
        var s = SnakeHead.Find("S");
        var n = SnakeHead.Find("N");

        if (s != null && n != null)
        {
            s.gameObject.SetActive(speedUping);
            n.gameObject.SetActive(!speedUping);
        }
    }

    public void Destroy()
    {
    }

    /// <summary>
    /// type is not used; the display is found by buffId and hidden for the given snake id.
    /// </summary>
    internal void RemoveDebuff(Type type, uint buffId, uint id)
    {
        ShowDeBuffObj(id, buffId, false);
    }

    /// <summary>
    /// For example, with MinRadius 1, GrowRadio 0.05, JointNum 10 and 30 joints: grow is 0.05,
    /// result is 1 + 0.05*20 = 2, then clamped to [MinRadius, MaxRadius].
    /// </summary>
    float CurrentRadius
    {
        get
        {
            var num = (float)JointCount - DataConfig.Instance.JointNum;
            var grow = DataConfig.Instance.MinRadius * DataConfig.Instance.GrowRadio;
            var result = DataConfig.Instance.MinRadius + grow * num;

            //different
            return Mathf.Clamp(result, DataConfig.Instance.MinRadius, DataConfig.Instance.MaxRadius);
        }
    }

    uint JointCount
    {
        get
        {
            return m_cacheJointNum;
        }
    }

    /// <summary>
    /// For example, MaxRadius 3, MinRadius 1 and GrowRadio 0.05 give (3-1)/0.05 = 40, truncated to
    /// int.
    /// </summary>
    int MaxJointCount
    {
        get
        {
            return (int)((DataConfig.Instance.MaxRadius - DataConfig.Instance.MinRadius) / DataConfig.Instance.GrowRadio);
        }
    }

    public uint Id
    {
        get
        {
            return m_id;
        }
    }

	int RenderQueue()
	{
        return (int)m_id * RenderQueueV;
	}

    /// <summary>
    /// Write-only. The same HP handling as the Hp attribute is queued for OnUpdate.
    /// </summary>
    public uint HP
    {
        set
        {
            uint hp = value;

            // enqueue main thread call.
            m_creatExtraEvtByClient.Enqueue(() =>
            {
                if (IsClientSnake())
                {
                    m_battlingProcess.SetSurvivorHpCount(hp);
                }

                if (m_battlingProcess.WatchingSnakeId == Id && hp < 1)
                {
                    m_battlingProcess.BattlePanel.Invoke("OnWatchNextButtonClick", 2);
                }
            });
        }
    }

    /// <summary>
    /// Gets or sets the energy.
    /// </summary>
    /// <value>The energy.</value>
    public uint Energy
    {
        get
        {
            return m_energy;
        }

        // For example, PerJointEnergy 10 and energy 95 give 9 joints. Scale is recomputed only
        // when that count changes.
        set
        {
            m_energy = value;
            var num = m_energy / DataConfig.Instance.PerJointEnergy;
            if (m_cacheJointNum != num)
            {
                m_cacheJointNum = num;
                SetScale(Scale);
            }
        }
    }

    public string SnakeName
    {
        get;
        private set;
    }

    /// <summary>
    /// Null when no skin is loaded, for example after death or during a skin swap.
    /// </summary>
    public Transform SnakeHead
    {
        get
        {
            if (m_headJoint == null)
            {
                return null;
            }
            if (m_headJoint.Show == null)
            {
                return null;
            }
            return m_headJoint.Show.transform;
        }
    }

	public bool IsDead
	{
		get
		{
			return m_isDead;
		}
	}

    public bool IsInjected
    {
        get
        {
            return m_isInjected;
        }
    }

	/// <summary>
	/// For example, radius 2 with 30 joints gives 2*29 = 58. This is the trail length cap used by
	/// OnUpdateHeadPos.
	/// </summary>
	float Length
	{		
		get
		{
			return CurrentRadius*(float)(JointCount-1);
		}
	}

	float Width
	{
		get
		{
			return Scale*ScaleRadio;
		}
	}

	/// <summary>
	/// Equals the clamped radius divided by MinRadius. For example, MinRadius 1, GrowRadio 0.05,
	/// JointNum 10 and 30 joints give a target of 2, so scale 1 + (2-1)/1 = 2.
	/// </summary>
	public float Scale
	{
		get 
		{
			var num = ((float)JointCount-DataConfig.Instance.JointNum);
			var target = FMathf.Clamp(DataConfig.Instance.MinRadius+DataConfig.Instance.MinRadius*DataConfig.Instance.GrowRadio*num,DataConfig.Instance.MinRadius,DataConfig.Instance.MaxRadius);
			return 1+(target-DataConfig.Instance.MinRadius)/DataConfig.Instance.MinRadius;
		}
	}

    #region InterestAreaPawnInterface
    /// <summary>
    /// Determines whether this instance is client snake.
    /// </summary>
    /// <returns><c>true</c> if this instance is client snake; otherwise, <c>false</c>.</returns>
    public bool IsClientSnake()
    {
        // Reference comparison with the process's client snake, which is null until the process
        // sets it.
        return m_battlingProcess.ClientSnake == this;
    }

	#endregion

    public uint? UserId
    {
        get
        {
            return m_userId;
        }

        set
        {
            m_userId = value;
        }
    }
}
