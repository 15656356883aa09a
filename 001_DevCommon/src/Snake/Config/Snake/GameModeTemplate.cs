/*
 * Settings for one game mode read from XML, with the survival, infection and VIP modes as
 * subclasses named in XmlContainType. Valid is virtual and each subclass calls it first. It
 * requires both resource strings, exactly one map shape (whose own virtual Valid is then run) and
 * a nonzero Time. Shape and its subclass Circle describe the map grid: Circle derives GridNum and
 * GridLength from its radius, while the base Shape returns 0 for both. GetRandomItemId draws one
 * entry from Items.
 */
using System.Xml.Serialization;
using Common.Config;
using Xml.Parse;
using DevCommon.Common.Lib;
using System;

namespace DevCommon.Snake.Config.Snake
{
    /// <summary>
    /// 普通模式
    /// </summary>
    [XmlContainType(typeof(SurvivalGameModeTemplate), typeof(InfectGameModeTemplate), typeof(VipGameModeTemplate))]
    public class GameModeTemplate : IConfigCheck
    {
        /// <summary>
        /// This enum is backed by byte. Tradition is 0, and Valid never checks Mode, so an unset
        /// Mode reads as Tradition instead of failing.
        /// </summary>
        public enum GameMode : byte
        {
            Tradition,
            Survival,
            Infect,
            Vip,
            Item
        }

        [XmlAttribute("Mode")]
        public GameMode Mode;

        [System.Xml.Serialization.XmlAttribute("Resources")]
        public string Resources;

        [System.Xml.Serialization.XmlAttribute("UIResources")]
        public string UIResources;

        [System.Xml.Serialization.XmlArray("MapShapes")]
        public Shape[] MapShapes;

        /// <summary>
        /// 单位 秒
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("Time")]
        public uint Time;

        /// <summary>
        /// GetRandomItemId draws from these ids. Valid does not check this array, so it may still
        /// be null or empty after loading.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("Items")]
        public uint[] Items;

        /// <summary>
        /// 物品间隔时间
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("ItemIntervalTime")]
        public uint ItemIntervalTime;

        public virtual void Valid()
        {
            if (string.IsNullOrEmpty(this.Resources))
                throw new System.NotSupportedException("GaneModeTemplate.Resources must not be Null Or Empty!");

            if (string.IsNullOrEmpty(this.UIResources))
                throw new System.NotSupportedException("GaneModeTemplate.UIResources must not be Null Or Empty!");

            // Exactly one shape is allowed, so a second shape fails even though the field is an
            // array.
            if (MapShapes == null || this.MapShapes.Length != 1)
                throw new System.NotSupportedException("GaneModeTemplate.MapShapes must not be Null and its length is zero!");
            // Shape.Valid is virtual, so a Circle element runs Circle.Valid, which includes the
            // radius checks.
            MapShapes[0].Valid();

            if (this.Time == 0)
                throw new System.NotSupportedException("GaneModeTemplate.Time must not be More than zero!");
        }

        public UInt32 GetRandomItemId()
        {
           // Any index into an empty array throws, so Items needs at least one entry before this
           // method is called.
           return Items[FMathf.Range(0, Items.Length)];                
        }

        /// <summary>
        /// 形状
        /// </summary>
        [XmlContainType(typeof(Circle))]
        public class Shape
        {
            /// <summary>
            /// 格子大小
            /// </summary>
            [System.Xml.Serialization.XmlAttribute("GridSize")]
            public int GridSize;

            /// <summary>
            /// 最大点数 目前是直径的格数*3，测试用
            /// </summary>
            [System.Xml.Serialization.XmlAttribute("MaxPoint")]
            public int MaxPoint;

            /// <summary>
            /// 显示时间
            /// </summary>
            [System.Xml.Serialization.XmlAttribute("ShowTime")]
            public uint  ShowTime;

            /// <summary>
            /// 网格大小
            /// </summary>
            public virtual int GridLength { get { return 0; } }

            /// <summary>
            /// 横纵轴格子数量
            /// </summary>
            public virtual int GridNum { get { return 0; } }

            public virtual void Valid()
            {
                if (this.GridSize <= 0)
                    throw new System.NotSupportedException("GaneModeTemplate.Circle.GridSize must not be more than 0!");

                if (this.MaxPoint <= 0)
                    throw new System.NotSupportedException("GaneModeTemplate.Circle.MaxPoint must not be more than 0!");

                if (this.ShowTime == 0)
                    throw new System.NotSupportedException("GaneModeTemplate.Circle.ShowTime must not be more than 0!");

            }
        }

        /// <summary>
        /// 圆形
        /// </summary>
        public class Circle : Shape
        {
            /// <summary>
            /// 半径
            /// </summary>
            [System.Xml.Serialization.XmlAttribute("Radius")]
            public int Radius;

            public override void Valid()
            {
                base.Valid();

                if (Radius <= 0)
                    throw new System.NotSupportedException("GaneModeTemplate.Circle.Radius must not be more than 0!");

                // base.Valid has already refused GridSize <= 0, so this modulo never divides by
                // zero. Radius must be a whole number of cells: Radius 100 passes with GridSize 10
                // and fails with GridSize 30. In the passing case GridNum is 2*100/10 = 20 and
                // GridLength is 200.
                if (Radius % this.GridSize != 0)
                    throw new System.NotSupportedException("GaneModeTemplate.Circle.Radius % GaneModeTemplate.Circle.GridSize must be 0!");
            }

            /// <summary>
            /// 横纵轴格子数量
            /// </summary>
            public override int GridNum { get { return 2 * Radius / this.GridSize; } }

            /// <summary>
            /// 网格大小
            /// </summary>
            public override int GridLength { get { return 2 * Radius; } }
        }
    }
}
