/*
 * Client-side view of the battle world. Beans are stored in BeanGrid cells with id = column *
 * GridNum + row, worked out from the map's GridLength, GridSize and GridNum. As the camera's
 * handler, ResetPosition refreshes the static CameraAABB and flood-fills out from the camera's
 * cell through visible cells, re-checking only cells that joined or left the visible set. It also
 * drives the mode-specific pawns (the VIP item, antidotes and traps) and the survival circle,
 * whose line and poison particles follow WorldScaleRadio. Bean entities come from
 * BattlingProcess.LoadGameObject and go back through its GameObjectPool.
 */
using UnityEngine;
using DevCommon.Snake.Config;
using DevCommon.Snake.Config.Snake;
using System.Collections.Generic;
using DevCommon.Snake.Battle;
using DevCommon.Common.Lib;
using System;
using System.Linq;

internal class WorldPawn : CameraController.IHandler, ItemPawn.IHandler, ShowBean.IHandler
{
    /// <summary>
    /// The camera box is grown by one unit, so cells at the screen edge count as visible a little
    /// early.
    /// </summary>
    public const float AABBEnlargeV = 1f;
    BattlingProcess m_battlingProcess;
    VipPawn m_vipPawn;
    Dictionary<int, BeanGrid> m_beanGrids = new Dictionary<int, BeanGrid>();
    List<int> m_showingGrids = new List<int>();
    ItemPawnManagement<uint, AntidotePawn> m_antidotePawns = new ItemPawnManagement<uint, AntidotePawn>();
    LineRendererDrawRound m_lineRendererDrawRoundUp;
    GameObject m_mapObject;
    ParticleSystem[] m_poisonObjects;
    int lastCheckGridId = -1;
    Transform m_circle;
    Transform m_nextCircle;
    List<TrapPawn> m_trapObjects;

    #region 对外接口
    public WorldPawn(BattlingProcess battlingProcess)
    {
        this.m_battlingProcess = battlingProcess;
        // The depth counter is static, so each new world starts it from 0 again.
        BeanZ = 0;
    }

	public void CreatMap(GameModeTemplate template)
	{
		m_mapObject = m_battlingProcess.LoadGameObject("Area/Prefabs/" + template.Resources);
        m_circle = m_mapObject.transform.Find("Circle");
		// The survival setup runs only while no poison objects exist, so a repeated CreatMap keeps
		// the first ones.
		if (m_battlingProcess.GameModeTemplate.Mode == GameModeTemplate.GameMode.Survival && m_poisonObjects == null)
		{
			m_lineRendererDrawRoundUp = m_circle.Find("UpLine").GetComponent<LineRendererDrawRound>();
			var survivalConfig = (SurvivalGameModeTemplate)template;
			m_poisonObjects = m_battlingProcess.LoadGameObject("Area/Prefabs/poison").GetComponentsInChildren<ParticleSystem>();
			GameModeTemplate.Circle mapSize = (GameModeTemplate.Circle)survivalConfig.MapShapes[0];
			m_lineRendererDrawRoundUp.Radius = mapSize.Radius;
            m_circleRadius = mapSize.Radius;
            m_nextCircle = m_mapObject.transform.Find("Next");
            // The marker scale grows linearly with the radius: 25 gives 176.9 and 50 gives 353.8.
            m_nextCircle.GetChild(0).localScale = Vector3.one * 176.9f * (mapSize.Radius / 25);
            m_nextCircle.gameObject.SetActive(false);
            m_trapObjects = new List<TrapPawn>();
            // Because the line renderer is set by now, this updates the line and the poison
            // shapes; in other modes the setter scales Circle instead.
            WorldScaleRadio = 1;
	    }
	}

    public void CreatBean(Bean.BeanType type, FVector2? pos,Vector3 scale)
    {
        Vector2 postion=Vector2.zero;
        // A null position puts the bean at the origin, both for the grid lookup and for the bean
        // itself.
        if (pos.HasValue)
            postion = BattleHelper.ToVector2(pos.Value);
        int id = GetGridIdByPos(postion);
        if (m_beanGrids.ContainsKey(id) == false)
        {
            m_beanGrids.Add(id, new BeanGrid(id, GetAABBByGridId(id)));
        }
        var bean = new ShowBean(this,type,GetBeanResourceName(type), postion,scale);
        m_beanGrids[id].AddBean(bean);
        }

    /// <summary>
    /// Uses an explicit cell and stores the nullable position as given, so a bean with no position
    /// stays hidden until UpdateBean gives it one.
    /// </summary>
    public void CreatBean(int gridId, Bean.BeanType type, FVector2? pos, Vector3 scale)
	{
        if (m_beanGrids.ContainsKey(gridId) == false)
		{
			m_beanGrids.Add(gridId, new BeanGrid(gridId, GetAABBByGridId(gridId)));
		}
        var bean = new ShowBean(this, type, GetBeanResourceName(type), Vector3.zero, scale)
        {
            Postion = pos
        };
        m_beanGrids[gridId].AddBean(bean);
    }

    public void CreatBean(Bean bean)
    {
        // Dead beans are drawn 1.5 times larger; a scale of 2 becomes (3, 3, 3).
        CreatBean(bean.Type, bean.Postion, Vector3.one * bean.Scale * (bean.Type == Bean.BeanType.DeadBean ? 1.5f : 1));
    }

	public void CreatBean(Bean.BeanType type,float[] x,float[] y, Vector3 scale)
    {
        for (int i = 0; i < x.Length; i++)
        {
            CreatBean(type, new FVector2(x[i], y[i]), scale);
        }
    }

    public void CreatVipItem(Vector2 point)
    {
        if (m_vipPawn == null)
		{
			// The VIP pawn is created once; later calls restart that same pawn at the new point.
			m_vipPawn = VipPawn.Create(this, new VipPawn.VipContent(0, (VipGameModeTemplate)m_battlingProcess.GameModeTemplate, point, 1f), m_battlingProcess);
		}
		else
		{
			m_vipPawn.ReStart(point);
		}
    }


    public void ActiveVipItem()
    {
        if (m_vipPawn != null)
			m_vipPawn.ActiveVipItem();
    }

    public void HideVipItem()
    {
        if (m_vipPawn != null)
            m_vipPawn.OnOver();
    }

    public void UpdateAntidote(uint id, Vector2 position, float angle)
    {
        if (!m_antidotePawns.TryGetValue(id, out AntidotePawn antidotePawn))
        {
            // An antidote is created the first time its id is seen, and afterwards only moved and
            // turned.
            antidotePawn = AntidotePawn.Creat(this, new AntidotePawn.AntidoteContent(id, (InfectGameModeTemplate)m_battlingProcess.GameModeTemplate,position, angle),m_battlingProcess);
            m_antidotePawns.Add(id, antidotePawn);
        }
        else
        {
            antidotePawn.UpdatePositionAndAngle(position, angle);
        }
    }

    public GameObject OnAbsorbAntidote(uint id)
    {
        if (!m_antidotePawns.TryGetValue(id, out AntidotePawn antidotePawn))
            return null;

        return antidotePawn.OnReturnObject();
    }

    public void OnOverAntidote(uint id)
    {
        m_antidotePawns.Remove(id);
    }

    /// <summary>
    /// The cell is found from the new position, and index must refer to a slot in that cell's list;
    /// an unknown cell is ignored.
    /// </summary>
    public void UpdateBean(int index, FVector2 beansPos)
    {
        var id = GetGridIdByPos(beansPos.ToVector2());
        if (m_beanGrids.ContainsKey(id))
        {
            m_beanGrids[id].UpdateBean(index, beansPos);
        }
    }

    public string GetBeanResourceName(Bean.BeanType type)
    {
        switch (type)
        {
            case Bean.BeanType.WorldBean:
            case Bean.BeanType.DeadBean:
                // Random.Range with integers excludes 9, so the name ends in 1 through 8.
                return "mapPoint_" + UnityEngine.Random.Range(1, 9);
            default: throw new Exception("unknow  Bean.BeanType" + type);
        }
    }

    public GameObject RemoveBean(int gridId, int index, bool retureObj = false)
    {
        if (m_beanGrids.ContainsKey(gridId) == false) return null;

        // The entity is handed over only when the cell is visible; otherwise the bean is hidden or
        // removed and null is returned.
        if (retureObj && m_beanGrids[gridId].IsShow == true)
        {
            return m_beanGrids[gridId].MoveBean(index);
        }
        else
        {
            m_beanGrids[gridId].RemoveBean(index);
            return null;
        }
    }

    public void ClearBean()
    {
        // The camera box is replaced with a default one before the showing cells are re-checked,
        // and then every bean is hidden and every cell dropped.
        CameraAABB = new AABB();
        foreach (var item in m_showingGrids)
        {
            m_beanGrids[item].ShowCheck();
        }
        foreach (var item in m_beanGrids.Values)
        {
            item.RemoveAllBean();
        }
        m_beanGrids.Clear();
        m_showingGrids.Clear();
    }
    public void Destroy()
    {
        ClearBean();
    }

    public void ResetPosition(Vector3 newPoint)
    {
	    int nowGridId = m_battlingProcess.WorldPawn.GetGridIdByPos(newPoint);
        // The camera box is refreshed on every call, even when the cell has not changed.
        CameraAABB = MathUtility.Camra2DWorldAABB(m_battlingProcess.BattleCamera.Camera).Enlarge(AABBEnlargeV);

        // The visible set is recomputed only when the camera enters a different cell.
        if (nowGridId != lastCheckGridId)
        {
            int gridNum = m_battlingProcess.GameModeTemplate.MapShapes[0].GridNum;
            List<int> findedGridId = new List<int>();
            CheckGrid(nowGridId, gridNum, ref findedGridId);
            // This is the symmetric difference: showing {5,6} and finding {6,7} gives {7,5}, and
            // each of those re-checks itself against the new camera box.
            var u = findedGridId.Except(m_showingGrids).Union(m_showingGrids.Except(findedGridId));
            // Returning here leaves lastCheckGridId unchanged, so the next call from the same cell
            // searches again.
            if (u.Count() == 0) return;
            foreach (var item in u)
            {      
                m_beanGrids[item].ShowCheck();
            }
            lastCheckGridId = nowGridId;
            m_showingGrids = findedGridId;
        }
    }

    /// <summary>
    /// A recursive flood fill. It stops at cells already found, cells never created, and cells
    /// outside the camera box, then spreads to the row neighbours (±1) and the column neighbours
    /// (±gridNum).
    /// </summary>
    void CheckGrid(int gridId, int gridNum, ref List<int> findedGridId)
    {
		if (findedGridId.Contains(gridId)
			|| !m_beanGrids.ContainsKey(gridId)
			|| !m_beanGrids[gridId].IsShow)
		{
			return;
		}
        findedGridId.Add(gridId); ;
        int[] checkGrids = new int[] { gridId + 1, gridId - 1, gridId - gridNum, gridId + gridNum };
        for (int i = 0; i < checkGrids.Length; i++)
        {
            CheckGrid(checkGrids[i], gridNum, ref findedGridId);
        }
    }
    #endregion

    /// <summary>
    /// Shared with BeanGrid.IsShow; ResetPosition and ClearBean reassign it.
    /// </summary>
    public static AABB CameraAABB = new AABB();
    public static float BeanZ = 0;

    public void OnUpdate(float deltaTime)
    {
        if (m_vipPawn != null)
            m_vipPawn.OnUpdate(deltaTime);

        m_antidotePawns.Update(deltaTime);

        // Traps whose update returns false are dropped; the list exists only in survival mode,
        // hence the null check.
        m_trapObjects?.RemoveAll(m => !m.OnUpdate(deltaTime));
    }

    public int GetGridIdByPos(Vector2 pos)
    {
        int index1 = -1, index2 = -1;
        int gridNum = m_battlingProcess.GameModeTemplate.MapShapes[0].GridNum;
        int length = m_battlingProcess.GameModeTemplate.MapShapes[0].GridLength;
        int GridSize = m_battlingProcess.GameModeTemplate.MapShapes[0].GridSize;

        // Moves the map's lower-left corner to the origin. With length 100, size 10 and num 10,
        // (12,-45) becomes (62,5), giving column 6, row 0 and id 60.
        pos -= new Vector2(-length / 2, -length / 2);
        index1 = (int)(pos.x / GridSize);
        index2 = (int)(pos.y / GridSize);
        return index2 + index1 * gridNum;
    }

    public AABB GetAABBByGridId(int gridId)
    {
        int gridNum = m_battlingProcess.GameModeTemplate.MapShapes[0].GridNum;
        int length = m_battlingProcess.GameModeTemplate.MapShapes[0].GridLength;
        int GridSize = m_battlingProcess.GameModeTemplate.MapShapes[0].GridSize;

        var aabb = new AABB();
        // The reverse mapping: id 60 gives column 6 and row 0, so Min is (60,0) + (-50,-50) =
        // (10,-50) and Max is (20,-40).
        aabb.Min = new Vector2(gridId / gridNum * GridSize ,gridId % gridNum * GridSize)
                 + new Vector2(- length / 2, - length / 2);
        aabb.Max = aabb.Min + new Vector3(GridSize, GridSize);
        return aabb;
    }
    
    public AABB GetAABBByBean(Bean bean)
    {
        // A 0.4-unit square around the bean; the bean must have a position, because .Value throws
        // on null.
        return new AABB()
        {
            Min = BattleHelper.ToVector2(bean.Postion.Value) - new Vector2(0.2f, 0.2f),
            Max = BattleHelper.ToVector2(bean.Postion.Value) + new Vector2(0.2f, 0.2f),
        };
    }

    internal void ReduceMapRadius(float nextRadius)
    {
        // The next-circle marker is scaled directly by the new radius and stays visible until
        // ReduceMapRadiusOk.
        m_nextCircle.localScale = Vector3.one * nextRadius;
        m_nextCircle.gameObject.SetActive(true);
    }

    internal void ReduceMapRadiusOk(float radius)
    {
        if (m_nextCircle != null)
		{
			m_nextCircle.gameObject.SetActive(false);
		}
		WorldScaleRadio = radius;
        // Each shrink lowers both poison systems' particle caps by 35, for example 500 to 465 to
        // 430.
        var main = m_poisonObjects[0].main;
        main.maxParticles -= 35;
        main = m_poisonObjects[1].main;
        main.maxParticles -= 35;
    }

    GameObject ShowBean.IHandler.GetEntityObject(string resourceName)
    {
        return m_battlingProcess.LoadGameObject("Area/Prefabs/" + resourceName);
    }

    public void OnTrapShow(Vector2 point, int state)
    {
		if (state == 0)
		{
            // State 0 ends every existing trap and adds a new one at point; state 1 activates the
            // newest trap, creating one if there is none. Other states do nothing.
            m_trapObjects.ForEach(g => g.OnOver());
            m_trapObjects.Add(TrapPawn.Create(this, new TrapPawn.TrapContent(0, point, 0), m_battlingProcess));
		}
		else if (state == 1)
		{
			if (m_trapObjects.Count < 1)
			{
				m_trapObjects.Add(TrapPawn.Create(this, new TrapPawn.TrapContent(0, point, 0), m_battlingProcess));
			}
			m_trapObjects[m_trapObjects.Count - 1].ActiveItem(TrapPawn.Status.Actived);
		}
	}

    void ShowBean.IHandler.ReturnPointSelfRotateObject(GameObject gameObject)
    {
        // Bean entities go back to the battle pool, whose Return throws for objects it did not
        // create.
        m_battlingProcess.GameObjectPool.Return(gameObject);
    }

    float m_worldScaleRadio = 1;
    /// <summary>
    /// Defaults to 25 until a survival map sets the real radius.
    /// </summary>
    float m_circleRadius = 25;
    public float WorldScaleRadio
    {
        get
        {
            return m_worldScaleRadio;
        }
        set
        {
            m_worldScaleRadio = value;
            if (m_lineRendererDrawRoundUp != null)
            {
                m_lineRendererDrawRoundUp.RadiusScale = m_worldScaleRadio;
                var main1 = m_poisonObjects[0].shape;
                // The first poison shape is one unit wider than the second; a ratio of 0.5 with
                // radius 25 gives 13.5 and 12.5.
                main1.radius = m_worldScaleRadio * m_circleRadius + 1f;
                main1 = m_poisonObjects[1].shape;
                main1.radius = m_worldScaleRadio * m_circleRadius;
            }
            else
                m_circle.localScale = Vector3.one * m_worldScaleRadio;
        }
    }
}
