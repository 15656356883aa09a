/*
 * VIP game mode: one VIP pickup is placed at a random point, shown after VipItemRefreshTime and
 * made active after VipItemActiveTime. Once active, the first eligible snake that reaches it takes
 * it. The eater gets a tag and a periodic energy bonus, and the item is cleared. OnReclayVipItem
 * removes the current eater and puts a new item in play straight away. The battle always ends
 * through a countdown.
 */
using System;
using DevCommon.Common.App;
using DevCommon.Common.Lib;
using DevCommon.Snake.Config.Snake;

namespace DevCommon.Snake.Battle
{
    public class VipWorldComponent : WorldComponent<VipGameModeTemplate>
    {
        class VipItem
        {
            public FVector2 Position;
            public bool IsActive = false;
        }

        private VipItem CreatVipItem(FVector2 pos)
        {
            return new VipItem() { IsActive = false, Position = pos };
        }

        /// <summary>
        /// The current pickup. It is null after being eaten, until OnReclayVipItem creates a new
        /// one.
        /// </summary>
        private VipItem m_vipItem;

        /// <summary>
        /// Timer for the eater's repeated energy bonus. It is created at battle start and
        /// configured on each pickup.
        /// </summary>
        private TimeFixedIntervalRefresh m_vipSnakeAddition;


        private IColliderHandler m_whoEatVip;
        public VipWorldComponent(IHandler handler, GameModeTemplate gameModeTemplate)
            : base(handler, gameModeTemplate)
        {
        }

        internal override void OnBattleStart()
        {
            m_vipSnakeAddition = new TimeFixedIntervalRefresh();
            // The spawn point is a random direction times a random fraction up to RandomRange of
            // half the first map shape's GridLength.
            m_vipItem = CreatVipItem(FMathf.RangeFVector2() * FMathf.Range(0f,Template.RandomRange) * Template.MapShapes[0].GridLength * 0.5f);
            Invoke(ShowVipItem,Template.VipItemRefreshTime);
        }

        protected override void Update()
        {
            base.Update();

            if (m_whoEatVip != null)
            {
                // While a snake holds the VIP, the refresh periodically tags it with
                // VipEnergyAdditionTag and EnergyAddition.
                m_vipSnakeAddition.Update(Time.DeltaTime, () =>
                {
                    m_whoEatVip.OnChangeTag(VipEnergyAdditionTag, new TagParam()
                    {
                        Addition = Template.EnergyAddition,                        
                    });
                });
            }

            // An item that is shown but not yet active cannot be taken.
            if (m_vipItem == null || !m_vipItem.IsActive)
                return;

            for (int i = 0; i < Handlers.Count; i++)
            {
                IColliderHandler handler = Handlers[i];
                if (!handler.IsCheckMapPointCollision)
                    continue;

                // The squared distance is compared with the squared sum of head radius and
                // ColliderRange.
                if ((handler.Pos - m_vipItem.Position).SqrMagnitude <= (handler.HeadRadius + Template.ColliderRange) * (handler.HeadRadius + Template.ColliderRange))
                {
                    m_whoEatVip = handler;
                    handler.OnChangeTag(EatVipTag, null);
                    // The bonus timer runs for uint.MaxValue, so it keeps going until
                    // OnReclayVipItem clears the eater.
                    m_vipSnakeAddition.SetData(Template.EnergyAdditionInterval,uint.MaxValue, true);                    
                    // Clearing the item stops pickup checks, and Pos and IsActive then return
                    // null.
                    m_vipItem=null;
                    return;
                }                
            }            
        }

        /// <summary>
        /// The new item is shown immediately, without the initial refresh delay, but it still waits
        /// VipItemActiveTime before it can be taken.
        /// </summary>
        internal override void OnReclayVipItem()
        {
            m_whoEatVip = null;
            m_vipItem = CreatVipItem(FMathf.RangeFVector2() * FMathf.Range(0f, Template.RandomRange) * Template.MapShapes[0].GridLength * 0.5f);
            ShowVipItem();
        }

        private void ShowVipItem()
        {
            Handler.OnShowVipItem(m_vipItem.Position);
            Invoke(ActiveItemVipItem, Template.VipItemActiveTime);
        }

        private void ActiveItemVipItem()
        {
            m_vipItem.IsActive = true;
            Handler.OnActiveVipItem();
        }

        public override Stage OnBattleEnd()
        {
            return Stage.CountDown;
        }

        /// <summary>
        /// Pos and IsActive return null when there is no item, as after it has been eaten.
        /// </summary>
        public FVector2? Pos { get { return m_vipItem == null ? (FVector2?)null : m_vipItem.Position; } }
        public bool? IsActive { get { return m_vipItem == null ? (bool?)null : m_vipItem.IsActive; } }
    }
}
