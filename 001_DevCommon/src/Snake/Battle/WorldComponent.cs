/*
 * Runs the battle map as a square grid of cells that hold energy beans. The constructor picks a
 * random point layout for the game mode and fills each cell's bean list. Update then works in
 * order: colliders eat nearby beans, the circular map edge is checked, snake-to-snake hits are
 * resolved, reverse-direction range is reported and eaten world beans are shown again after a
 * delay. Colliders are registered through AddColliderHandler and queried through IColliderHandler,
 * and every map change goes out through IHandler. Subclasses choose the post-battle stage and can
 * resize the map through LengthOffset and the virtual edge hooks.
 */
using DevCommon.Common.Behavior;
using DevCommon.Common.Lib;
using DevCommon.Message.Battle;
using DevCommon.Snake.Config;
using DevCommon.Snake.Config.Snake;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevCommon.Snake.Battle
{
    // World 组件.
    public abstract class WorldComponent :Component, WorldComponent.MapPointRefresh.IHandler
    {
        /// <summary>
        /// Trigger names are passed as the name argument of IColliderHandler.OnCollisionPoint; this
        /// class itself sends MapPoint, Edge and SnakeToSnake.
        /// </summary>
        public const string MapPointTrigger = "MapPoint";
        public const string DeadPointTrigger = "DeadPoint";
        public const string EdgeTrigger = "Edge";
        public const string SnakeToSnakeTrigger = "SnakeToSnake";
        public const string TrapTrigger = "Trap";
        public const string TempOutEdgeTrigger = "TempOutEdge";
        public const string InfectTag = "Injected";
        public const string EatAntidoteTag = "EatAntidoteTag";
        public const string EatVipTag = "EatVipTag";
        public const string VipEnergyAdditionTag = "VipEnergyAdditionTag";
        public const string YouPersistenceQuit = "YouPersistenceQuit";

        GameModeTemplate m_gameModeTemplate;
        const float MapPointRadius = 0.2f;
        const float DeadPointRadius = 0.2f;
        /// <summary>
        /// Multiplies a dead bean's scale, together with the dead snake's radius, in
        /// CreatDeadEnergyPoint.
        /// </summary>
        const float ScaleRadio = 8f;
        /// <summary>
        /// Beans keyed by grid cell id from CalId. An eaten world bean keeps its slot with a null
        /// position so MapPointRefresh can refill it by index, while eaten dead beans are removed.
        /// </summary>
        Dictionary<int, List<Bean>> m_worldBeans;
        IHandler m_handler;//主要用于与外部交互
        List<IColliderHandler> m_handlers;
        List<MapPointRefresh> m_mapPointRefresh;
        uint m_seed;

        /// <summary>
        /// Stage returned by OnBattleEnd for what the battle moves to next.
        /// </summary>
        public enum Stage
        {
            Null,
            CountDown,
            Condition,
        }

        /// <summary>
        /// Per-cell delay queue for eaten world beans: indices wait here until the mode's ShowTime
        /// has built up, then go to IHandler.Show to be placed again.
        /// </summary>
        public class MapPointRefresh
        {
            public interface IHandler
            {
                void Show(int id, int index);
            }

            private int m_id;
            private uint m_startTime ;
            private Queue<int> m_showQueue;
            private GameModeTemplate m_gameModeTemplate;
            private IHandler m_handler;
            public MapPointRefresh(int id, GameModeTemplate gameModeTemplate , IHandler handler)
            {
                m_id = id;
                m_gameModeTemplate = gameModeTemplate;
                m_handler = handler;
                m_showQueue = new Queue<int>();
            }

            public void Enqueue(int index)
            {
                // The timer restarts only when the queue was empty, so a later eat in the same
                // cell does not delay a bean that is already waiting.
                if (m_showQueue.Count == 0)
                    m_startTime = 0;
                m_showQueue.Enqueue(index);
            }

            /// <summary>
            /// Returns true when nothing is left to show, and UpdateMapRefreshPoint then drops this
            /// refresh from its list.
            /// </summary>
            public bool Update(uint deltaTime)
            {
                if (m_showQueue.Count == 0)
                    return true;

                m_startTime += deltaTime;
                if (m_startTime >= m_gameModeTemplate.MapShapes[0].ShowTime)
                {
                    // After a reveal the timer moves back by one step, so the next queued index
                    // shows on the next update. For example, with ShowTime 3000 and delta 1000,
                    // reveals come on the third and fourth updates.
                    m_startTime -= deltaTime;
                    m_handler.Show(m_id, m_showQueue.Dequeue());
                }
                return false;
            }

            public int Id
            {
                get
                {
                    return m_id;
                }
            }

            public Queue<int> ShowQueue 
            {
                 get
                {
                    return m_showQueue;
                }
            }
        }

        /// <summary>
        /// Subclasses return the stage that follows the end of a battle.
        /// </summary>
        public abstract Stage OnBattleEnd();

        /// <summary>
        /// The handler and template must be set before CreatWorldPoint runs, because it reads the
        /// game mode and reports the seed through the handler.
        /// </summary>
        internal WorldComponent(IHandler handler, GameModeTemplate gameModeTemplate )
        {
            m_handler = handler;
            m_gameModeTemplate = gameModeTemplate;
            m_handlers = new List<IColliderHandler>();
            CreatWorldPoint();
        }

        /// <summary>
        /// Rebuilds the bean dictionary and the refresh list from scratch, so a second call
        /// discards every current bean and pending refresh.
        /// </summary>
        internal void CreatWorldPoint()
        {
            m_worldBeans = new Dictionary<int, List<Bean>>();
            m_mapPointRefresh = new List<MapPointRefresh>();
            WorldPointCollectionTemplate collectionTemplate = null;
            m_seed = 0;
            switch (m_gameModeTemplate.Mode)
            {
                case GameModeTemplate.GameMode.Tradition:
                    collectionTemplate = DataConfig.Instance.TraditionWorldTemplate.GetRandom( out m_seed);
                    break;
                case GameModeTemplate.GameMode.Survival:
                    collectionTemplate = DataConfig.Instance.SurvivalWorldTemplate.GetRandom(out m_seed);
                    break;
                case GameModeTemplate.GameMode.Infect:
                    collectionTemplate = DataConfig.Instance.InfectWorldTemplate.GetRandom(out m_seed);
                    break;
                case GameModeTemplate.GameMode.Vip:
                    collectionTemplate = DataConfig.Instance.VipWorldTemplate.GetRandom(out m_seed);
                    break;
                case GameModeTemplate.GameMode.Item:
                    collectionTemplate = DataConfig.Instance.ItemWorldTemplate.GetRandom(out m_seed);
                    break;
                default:
                    // A mode with no world template here stops construction with an exception.
                    throw new ArgumentNullException("unknow game mode type: " + m_gameModeTemplate.Mode);
            }

            for (int index = 0; index < collectionTemplate.WorldPointTemplateList.Count; index++)
            {
                var point = collectionTemplate.WorldPointTemplateList[index];
                // Points whose row or column lies outside the grid are skipped. A point's XList
                // and YList are read as parallel coordinate arrays, giving one world bean of scale
                // 1 per pair.
                int? id = CalId((int)point.Row, (int)point.Col);
                if (id == null)
                    continue;
                if (m_worldBeans.ContainsKey(id.Value) == false)
                    m_worldBeans.Add(id.Value, new List<Bean>());
                for (int i = 0; i < point.XList.Length; i++)
                    m_worldBeans[id.Value].Add(new Bean(Bean.BeanType.WorldBean, new FVector2(point.XList[i], point.YList[i]), 1));
            }
  
            // The seed from the random layout pick is reported once all world beans exist.
            m_handler.OnCreatAllWorldPoint(m_seed);
        }

        internal virtual void OnReclayVipItem ()
        {
        }

        internal void AddColliderHandler( IColliderHandler handler )
        {
            m_handlers.Add(handler);
        }

        FVector2 GetEnergyRandomPos(int row, int col)
        {
            // Returns the cell origin plus a random offset of up to one GridSize on each axis. For
            // example, GridSize 10, GridLength 100, row 3 and col 7 give origin (-20, 20) and a
            // point within (-20..-10, 20..30).
            var center = ShowOnePoint( row,  col);
            var offsetX = FMathf.Range(0f, GridSize);
            var offsetY = FMathf.Range(0f, GridSize);
            return center + new FVector2(offsetX, offsetY);
        }

        internal virtual void OnBattleStart()
        {
        }

        internal void RemoveCollider(  SnakeComponent sc )
        {
            m_handlers.Remove( sc);
  
        }

        /// <summary>
        /// 显示一个点
        /// </summary>
        /// <param name="row"> 第 几行, </param>
        /// <param name="col">第几列</param>
        FVector2 ShowOnePoint(int row, int col)
        {
            // The first index runs along X and the second along Y, with the grid corner at
            // (-GridLength/2, -GridLength/2); GridLength/2 is integer division.
            return new FVector2(row, col) * GridSize + new FVector2(-GridLength / 2, -GridLength / 2);
        }

        int? CalId(int row, int col)
        {
            if (row >= GridNum || row < 0)
                return null;

            if (col >= GridNum || col < 0)
                return null;

            // Id = row * GridNum + col, as the client's grids number them; GetRowCol(int) inverts
            // it with the same stride, so both must stay in step.
            return row * GridNum + col;
        }

        /// <summary>
        /// Inverse of CalId with the same stride: with GridNum 10, id 37 gives [3, 7].
        /// </summary>
        int[] GetRowCol(int id)
        {
            int[] val =new int[2];
            val[0] = id / GridNum;
            val[1] = id % GridNum;
            return val;
        }

        /// <summary>
        /// Beans are eaten before edge and snake-to-snake deaths are checked. The refresh step runs
        /// last, so a bean eaten this frame already counts this frame's time.
        /// </summary>
        protected override void Update()
        {
            UpdateCollisionWorldPoint();
            UpdateCheckOutEdge();
            UpdateSnakeToSnake();
            UpdateDirResvweBuff();
            UpdateMapRefreshPoint();
        }

        void UpdateSnakeToSnake()
        {
            switch (m_gameModeTemplate.Mode)
            {
                case GameModeTemplate.GameMode.Tradition:
                case GameModeTemplate.GameMode.Survival:
                case GameModeTemplate.GameMode.Infect:
                case GameModeTemplate.GameMode.Vip:
                case GameModeTemplate.GameMode.Item:
                    UpdateTraditionSnakeToSnake();
                    break;
                default:
                    throw new ArgumentNullException("unknow game mode type: " + m_gameModeTemplate.Mode);
            }
        }


        /// <summary>
        /// 传统的蛇与蛇碰撞
        /// </summary>
        void UpdateTraditionSnakeToSnake ()
        {
            IColliderHandler first;
            IColliderHandler second;
            // Only colliders with both collision flags set take part, on either side, and each is
            // tested against every joint of every other such collider.
            for( int firstIndex = 0; firstIndex < m_handlers.Count; firstIndex++ )
            {
                first = m_handlers[firstIndex];
                if ( first.IsCheckMapPointCollision == false)
                    continue;

                if (first.IsCheckSnakeToSnakeCollision == false)
                    continue;

                float sqrDist = 0 ;
                float sqrDistMin = float.MaxValue;
                float sqrRadiusSum = 0;
                FVector2? FirstEatPoint = null;

                for ( int secondIndex = 0; secondIndex < m_handlers.Count; secondIndex++)
                {
                    second = m_handlers[secondIndex];
                    if( first == second)
                        continue;

                    if ( second.IsCheckMapPointCollision == false)
                        continue;

                    if ( second.IsCheckSnakeToSnakeCollision == false)
                        continue;
                    bool isBreak = false;
                    var pos = second.JointPositions;
                    for (int posIndex = 0;  posIndex < pos.Count; posIndex++ )
                    {
                        sqrDist = (first.Pos - pos[posIndex]).SqrMagnitude;
                        // Contact means a joint lies within the sum of both head radii; the test
                        // compares squared values to avoid a square root.
                        sqrRadiusSum = (first.HeadRadius + second.HeadRadius) * (first.HeadRadius + second.HeadRadius);
                        // The nearest joint is tracked across all other colliders, not reset for
                        // each one.
                        if ( sqrDist <= sqrDistMin )
                        {
                            sqrDistMin = sqrDist;
                            FirstEatPoint = pos[posIndex];
                        }
                        if ( sqrDist <= sqrRadiusSum )
                        {
                            // 哪个死亡
                            IColliderHandler deadHandler = first;
                            IColliderHandler eatHandler = second;
                            // By default first dies for running into second's body. When the hit
                            // joint is second's joint 0, the one with more energy survives and
                            // ties go to first; for example, energy 10 against 8 kills second.
                            if (posIndex == 0)
                            {
                                if(first.HasEnergy >= second.HasEnergy)
                                {
                                    deadHandler = second;
                                    eatHandler = first;
                                }
                            }

                            // Dead energy is dropped only when the dying collider's
                            // OnCollisionPoint returns true.
                            if ( deadHandler.OnCollisionPoint( eatHandler, SnakeToSnakeTrigger))
                                CreatDeadEnergyPoint(deadHandler.JointPositions, deadHandler.HeadRadius, deadHandler.Who);
                            isBreak = true;
                            break;
                        }
                    }

                    // After a hit, first stops checking the remaining colliders this frame, and no
                    // nearest-obstacle report is sent for it.
                    if( isBreak)
                    {
                        break;
                    }
                    // Without a hit, first gets the running nearest joint after each other
                    // collider, along with the radius sum of the collider just checked.
                    if (FirstEatPoint.HasValue)
                        first.OnNearestObstract( sqrDistMin, FirstEatPoint, sqrRadiusSum );     
                }
            }
        }

        void UpdateCheckOutEdge ()
        {
            for (int firstIndex = 0; firstIndex < m_handlers.Count; firstIndex++)
            {
                if (m_handlers[firstIndex].IsCheckMapPointCollision == false)
                    continue;
                float currentDist = 0;
                float currentDistMin = float.MaxValue;
                // Squared dead-edge radius measured from the world origin, compared with the
                // head's squared distance from the origin.
                float currentDistMax = GetMapDeadEdge();
                currentDist = m_handlers[firstIndex].Pos.SqrMagnitude;
                // currentDistMin starts at float.MaxValue for each collider, so any finite
                // distance passes and OnNearestEdge is called for every checked collider.
                if (currentDist <= currentDistMin)
                {
                    currentDistMin = currentDist;
                    m_handlers[firstIndex].OnNearestEdge( currentDist, currentDistMax);
                }

                // At or beyond the dead edge, the collider's body becomes dead energy from its
                // current joints first, and only then is it told it hit the edge. Inside the edge,
                // the subclass hook OnTempEnterEdge gets the distance.
                if ( currentDist >= currentDistMax)
                {
                    CreatDeadEnergyPoint(m_handlers[firstIndex].JointPositions, m_handlers[firstIndex].HeadRadius, m_handlers[firstIndex].Who);
                    m_handlers[firstIndex].OnCollisionPoint(null, EdgeTrigger);
                }else
                {
                    OnTempEnterEdge(currentDist, m_handlers[firstIndex]);
                }
            }
        }

        protected virtual float GetMapDeadEdge()
        {
            // Squared radius of the playable circle; for example, GridLength 100 and LengthOffset
            // 0 give 50*50 = 2500. Radius holds the unsquared value.
            return (GridLength + LengthOffset ) / 2 * ((GridLength + LengthOffset) / 2) ;
        }

        protected virtual float GetOffsetMapReductEdge()
        {
            return 0f;
        }

        protected virtual void OnTempEnterEdge( float tempDist , IColliderHandler handler)
        {
        }

        /// <summary>
        /// 更新反向Buff
        /// </summary>
        void UpdateDirResvweBuff()
        {
            // A zero ItemIntervalTime turns this check off.
            if (m_gameModeTemplate.ItemIntervalTime == 0)
                return;
            IColliderHandler first;
            IColliderHandler second;

            for( int firstIndex = 0; firstIndex < m_handlers.Count; firstIndex++)
            {
                first = m_handlers[firstIndex];
                for ( int secondIndex =0;  secondIndex < m_handlers.Count; secondIndex ++ )
                {
                    second = m_handlers[secondIndex];

                    // 如果是自己 不进行处理
                    if (second == first)
                        continue;

                    // Every ordered pair is reported, in range or not, so each collider hears from
                    // every other collider both on entering and on leaving its reverse range. For
                    // example, range 5 and squared distance 16 report true.
                    float currentDist = (( first.Pos - second.Pos).SqrMagnitude);
                    float dirRange = first.GetDirResvweRange;
                    second.OnApplyResverDirBuff(first.Who, currentDist <= dirRange * dirRange);
                }

            }
        }

        /// <summary>
        /// Overload that drops dead energy along a collider's joints, using its head radius.
        /// </summary>
        public void CreatDeadEnergyPoint (IColliderHandler colliderHandler)
        {
            CreatDeadEnergyPoint(colliderHandler.JointPositions, colliderHandler.HeadRadius, colliderHandler.Who);
        }
        //死亡时创建能量点
        protected void CreatDeadEnergyPoint(List<FVector2> list, float radius, uint who)
        {
            List<Bean> deadObjs = new List<Bean>();
            for (int index = 0; index < list.Count; index++)
            {
                float randomC = FMathf.Range(0, radius);
                float randomA = FMathf.Range(0, 6.283186f);
                float deadPointScale = FMathf.Range(DataConfig.Instance.DeadEnergyScale[0], DataConfig.Instance.DeadEnergyScale[1]) * radius * ScaleRadio;
                // Each joint yields one bean placed exactly radius away in a random direction. Its
                // scale is a random value between DeadEnergyScale[0] and [1], times radius, times
                // ScaleRadio; for example, radius 0.5 and range 0.2 to 0.4 give 0.8 to 1.6.
                Bean obj = new Bean(Bean.BeanType.DeadBean, list[index] + new FVector2(FMathf.Cos(randomA), FMathf.Sin(randomA)) * radius, deadPointScale);
                int? gridId = GetGridId(obj.Postion.Value);
                // A bean landing outside the grid is dropped and left out of the list reported to
                // the handler.
                if( gridId == null)
                {
                    continue;
                }
                int id = gridId.Value;
                if (m_worldBeans.ContainsKey(id) == false)
                {
                    m_worldBeans.Add(id, new List<Bean>());
                }
                m_worldBeans[id].Add(obj);
                deadObjs.Add(obj);
            }
            m_handler.OnCreatDeadPoint(who, deadObjs);
        }

        void UpdateCollisionWorldPoint()
        {
            IColliderHandler first = null;

            for( int firstIndex = 0; firstIndex < m_handlers.Count; firstIndex++)
            {
                float sqrDistMin = float.MaxValue;
                float sqrDistMinDead = float.MaxValue;
                float sqrDist2 = 0;
                float sqrDist3 = 0;
                FVector2? FirstEatPoint = null;
                FVector2? FirstEatDeadPoint = null;
                first = m_handlers[firstIndex];

                if (first.IsCheckMapPointCollision == false)
                    continue;

                // Only the head's cell and its up to eight neighbours are searched, so beans are
                // found only within about one cell of the head.
                var ids = GetRowCol(first.Pos );
                float radius = first.EatEnergyPointRadius;
                // Squared eating range: bean radius plus the collider's eating radius plus the
                // configured PointRange.
                float range = (MapPointRadius + radius + DataConfig.Instance.PointRange) * (MapPointRadius + radius + DataConfig.Instance.PointRange);
                for( int idIndex = 0; idIndex < ids.Count; idIndex ++)
                {
                    var validId = ids[idIndex];
                    List<Bean> beans = null;
                    // A cell with no bean list yet is logged and skipped.
                    if (m_worldBeans.TryGetValue(validId, out beans) == false)
                    {
                        Game.Log(validId);
                        continue;
                    }
                    for (int beanIndex = 0; beanIndex < beans.Count ; beanIndex++ )
                    {
                        var bean = beans[beanIndex];
                        if (bean.Postion.HasValue == false)
                            continue;
                        float sqrDist = (bean.Postion.Value - first.Pos).SqrMagnitude;
                        if (bean.Type == Bean.BeanType.WorldBean)
                        {

                            sqrDist2 = sqrDist;
                            if (sqrDist2 <= sqrDistMin)
                            {
                                sqrDistMin = sqrDist2;
                                FirstEatPoint = bean.Postion;
                            }
                        }
                        else if (bean.Type == Bean.BeanType.DeadBean)
                        {
                            sqrDist3 = sqrDist;
                            if (sqrDist3 <= sqrDistMinDead)
                            {
                                sqrDistMinDead = sqrDist3;
                                FirstEatDeadPoint = bean.Postion;
                            }
                        }

                        // An eaten bean keeps its slot with a null position. The handler learns
                        // the cell and index, world beans are queued for respawn, and the loop
                        // stops, so at most one bean per cell is eaten per frame.
                        if (sqrDist <= range)
                        {
                            bean.Postion = null;
                            if (m_handler != null)
                                m_handler.OnRemovePoint(validId, beanIndex, first.Who);
                            if (bean.Type == Bean.BeanType.WorldBean)
                                EnqueueMapRefresh(validId, beanIndex);
                            first.OnCollisionPoint(null, MapPointTrigger);
                            break;
                        }
                    }

                    // The nearest-point report is sent after each cell with the minima so far, so
                    // the frame's last call carries the nearest beans across all searched cells.
                    first.OnNearestPoint(FirstEatPoint, sqrDistMin, FirstEatDeadPoint, sqrDistMinDead);
                    // Only eaten dead beans are removed. World beans are added before any dead
                    // bean and never removed, so their indices stay valid for the refresh queue.
                    beans.RemoveAll((Bean b) => b.Postion.HasValue == false && b.Type == Bean.BeanType.DeadBean);
                }
  
            }
        }

        int? GetGridId(FVector2 pos)
        {
            int col = -1;
            int row = -1;
            // Shifts the grid corner to the origin and truncates by GridSize, with the X-derived
            // index first as in ShowOnePoint. For example, GridLength 100, GridSize 10 and pos
            // (-45, 12) become (5, 62), giving CalId(0, 6) = 6. Truncation toward zero maps points
            // up to one cell past the lower edges to index 0.
            pos -= new FVector2(-GridLength / 2, -GridLength / 2);
            col = (int)(pos.X / GridSize);
            row = (int)(pos.Y / GridSize);
            return CalId(col, row);
        }

        /// <summary>
        /// Collects the ids of the 3x3 block of cells around pos, leaving out any that CalId
        /// rejects, so a corner cell yields 4 ids and an edge cell 6.
        /// </summary>
        List<int> GetRowCol (FVector2 pos)
        {
            int col = -1;
            int row = -1;
            pos -= new FVector2(-GridLength / 2, -GridLength / 2);
            col = (int)(pos.X / GridSize);
            row = (int)(pos.Y / GridSize);
            var leftToptId = CalId(col - 1, row - 1);
            var leftMiddleId = CalId(col - 1, row);
            var leftBottomId = CalId(col - 1, row + 1);
            var middleTopId = CalId(col, row - 1);
            var middleMiddleId = CalId(col, row);
            var middleBottomId = CalId(col, row + 1);
            var rightTopId = CalId(col + 1, row - 1);
            var rightMiddleId = CalId(col + 1, row);
            var rightBottomId = CalId(col + 1, row + 1);

            List<int> gridIds = new List<int>();

            if (leftToptId != null)
                gridIds.Add(leftToptId.Value);
            if (leftMiddleId != null)
                gridIds.Add(leftMiddleId.Value);
            if (leftBottomId != null)
                gridIds.Add(leftBottomId.Value);
            if (middleTopId != null)
                gridIds.Add(middleTopId.Value);
            if (middleMiddleId != null)
                gridIds.Add(middleMiddleId.Value);
            if (middleBottomId != null)
                gridIds.Add(middleBottomId.Value);
            if (rightTopId != null)
                gridIds.Add(rightTopId.Value);
            if (rightMiddleId != null)
                gridIds.Add(rightMiddleId.Value);
            if (rightBottomId != null)
                gridIds.Add(rightBottomId.Value);

            return gridIds;
        }

        /// <summary>
        /// Called by MapPointRefresh when a delay ends: the bean at index in cell id gets a new
        /// random position inside that cell, and the position is reported.
        /// </summary>
        void MapPointRefresh.IHandler.Show(int id, int index)
        {
            int[] rowCol = GetRowCol(id);
            FVector2 newPos = GetEnergyRandomPos(rowCol[0], rowCol[1]);
            Bean bean = m_worldBeans[id][index];
            bean.Postion = newPos;
            if (m_handler != null)
                m_handler.OnUpdateWorldPoint(index, newPos);
        }

        void UpdateMapRefreshPoint()
        {
            // Each refresh advances its timer here, and refreshes whose Update returns true (empty
            // queue) are removed.
            m_mapPointRefresh.RemoveAll((MapPointRefresh s) => s.Update(Time.DeltaTime));
        }

        void EnqueueMapRefresh(int id, int index)
        {
            // There is one refresh per cell id; a new one is created when none exists, or when an
            // earlier one was removed after emptying.
            MapPointRefresh refresh = m_mapPointRefresh.FirstOrDefault((MapPointRefresh s) => s.Id == id);
            if (refresh == null)
            {
                refresh = new MapPointRefresh(id, m_gameModeTemplate, this);
                m_mapPointRefresh.Add(refresh);
            }
            refresh.Enqueue(index);
        }

        public interface IColliderHandler
        {
            uint Who { get; }
            FVector2 Pos { get; }
            float HeadRadius { get;  }
            float EatEnergyPointRadius { get; }
            List<FVector2> JointPositions { get;  }
            bool IsCheckMapPointCollision { get; }
            bool IsCheckSnakeToSnakeCollision { get;  }
            bool OnCollisionPoint(IColliderHandler whoKillYou,string name);
            uint HasEnergy { get; }
            float GetDirResvweRange { get; }
            float GetEnergyDrainRange { get; }
            bool IsInject { get; }
            bool IsRootInject { get; }
            void OnApplyResverDirBuff ( uint who, bool value);
            void OnChangeTag(string tag, TagParam tagParam);
            void OnNearestPoint(FVector2? wordPoint, float? sqrDistToWorldPoint, FVector2? deadPoint, float? sqrDistToDead);
            void OnNearestObstract( float sqrDist, FVector2? pos,float deadDist);
            void OnNearestEdge( float sqrDist ,float deadDist);
            void OnNearestTrapEdge( float sqrDist, float trapDist, FVector2 pos);

        }

        public class TagParam
        {
            public uint Addition;
            public SurvivalGameModeTemplate SurvivalGameModeTemplate;
        }

        public interface IHandler
        {
            void OnUpdateWorldPoint(int index ,FVector2 newPos);
            void OnCreatAllWorldPoint( uint seed);
            void OnRemovePoint(int gridId,int index, uint whoEat);
            void OnCreatDeadPoint( uint id ,List<Bean> deadObjs );
            void OnReduceMapRadius(float nextRadius);
            void OnReduceMapRadiusOk(float currentRadius);
            void OnShowAntidoteReresh(uint id, float pX, float pY, float angle);
            void OnRemoveAntidote(uint who, uint id);
            void OnShowVipItem(FVector2 vipItemPos);
            void OnActiveVipItem();
            void OnTrapShow(FVector2 pos, byte status);
        }

        /// <summary>
        /// Grid geometry and limits come from the template's first map shape.
        /// </summary>
        internal int GridNum { get { return this.m_gameModeTemplate.MapShapes[0].GridNum; } }
        internal int GridLength { get { return this.m_gameModeTemplate.MapShapes[0].GridLength; } }
        internal int GridSize { get { return this.m_gameModeTemplate.MapShapes[0].GridSize; } }
        internal int MaxPoint { get { return this.m_gameModeTemplate.MapShapes[0].MaxPoint; } }
        public uint Seed { get { return this.m_seed; } }
        protected float LengthOffset { get; set;  }
        protected IHandler Handler { get { return this.m_handler; } }
        protected List<IColliderHandler> Handlers { get { return this.m_handlers; } }
        public float Radius { get { return (GridLength + LengthOffset) / 2; } }
          
        /// <summary>
        /// Snapshot of every world bean for a watcher, with eaten ones included as null X and Y.
        /// </summary>
        public StartWatchBattleMessage.WorldPointSync[] WorldPointSyncs
        {
            get
            {
                float? nullFloat = null;
                return m_worldBeans.SelectMany(
                    kvp => kvp.Value.Where(s => s.Type == Bean.BeanType.WorldBean).Select(s =>
                        new StartWatchBattleMessage.WorldPointSync() { Id = kvp.Key, X = s.Postion.HasValue ? s.Postion.Value.X : nullFloat, Y = s.Postion.HasValue ? s.Postion.Value.Y : nullFloat})
                ).ToArray();
            }
        }

        /// <summary>
        /// Dead beans are read with Postion.Value, which depends on UpdateCollisionWorldPoint
        /// removing eaten dead beans in the same pass that eats them.
        /// </summary>
        public StartWatchBattleMessage.DeadPointSync[] DeadPointSyncs
        {
            get
            {
                return m_worldBeans.SelectMany(
                    kvp => kvp.Value.Where(s => s.Type == Bean.BeanType.DeadBean).Select(s => new StartWatchBattleMessage.DeadPointSync()
                    { X = s.Postion.Value.X, Y = s.Postion.Value.Y, Scale =  s.Scale })
                ).ToArray();
            }
        }
 
        internal virtual void OnRadiusOffsetChange()
        {
        }

        public GameModeTemplate GameModeTemplate
        {
            get
            {
                return m_gameModeTemplate;
            }
        }
    }

    public abstract class WorldComponent<T> : WorldComponent where T : GameModeTemplate
    {
        protected T Template { get; private set; }

        /// <summary>
        /// The base constructor, including CreatWorldPoint, runs before Template is assigned. A
        /// template of another type makes the cast throw InvalidCastException.
        /// </summary>
        public WorldComponent( IHandler handler, GameModeTemplate gameModeTemplate) : base(handler, gameModeTemplate)
        {
            Template = (T)gameModeTemplate;
        }
    } 
}
