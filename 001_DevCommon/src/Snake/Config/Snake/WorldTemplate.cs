/*
 * Protobuf contracts for world map data. A WorldTemplate holds several point collections, and each
 * collection is a list of WorldPointTemplate entries with an id, a row, a column and two float
 * lists. GetRandom picks one collection and hands back its index.
 */
using System.Collections.Generic;
using ProtoBuf;
using DevCommon.Common.Lib;

namespace DevCommon.Snake.Config.Snake
{
    [ProtoContract]
    public class WorldTemplate
    {
        /// <summary>
        /// 世界地图的点
        /// </summary>
        [ProtoMember(1)]
        public List<WorldPointCollectionTemplate> WorldPointCollectionTemplateList { get; set; }

        internal WorldPointCollectionTemplate GetRandom(out uint seed)
        {
            // The chosen index comes back through seed, so the same collection can be fetched from
            // the list again. An empty list leaves no valid index.
            seed = (uint)FMathf.Range(0, WorldPointCollectionTemplateList.Count);
            return WorldPointCollectionTemplateList[(int)seed];
        }
    }

    [ProtoContract]
    public class WorldPointCollectionTemplate
    {
        [ProtoMember(1)]
        public List<WorldPointTemplate> WorldPointTemplateList { get; set; }
    }

    [ProtoContract]
    public class WorldPointTemplate
    {
        [ProtoMember(1)]
        public uint Id { get; set; }

        [ProtoMember(2)]
        public uint Row { get; set; }

        [ProtoMember(3)]
        public uint Col { get; set; }

        [ProtoMember(4)]
        public float[] XList { get; set; }

        [ProtoMember(5)]
        public float[] YList { get; set; }
    }
}
