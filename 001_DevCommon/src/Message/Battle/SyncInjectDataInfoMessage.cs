/*
 * Protobuf-net payload holding a list of UInt32 ids in InjectList and a list of nested Antidote
 * records, each with an id, an X/Y position, an angle and a CurrentPassTime counter.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;

namespace DevCommon.Message.Battle
{
    [ProtoContract]
    public class SyncInjectDataInfoMessage
    {
        /// <summary>
        /// Either list may come back as null when it had no entries, since empty repeated fields
        /// are not written.
        /// </summary>
        [ProtoMember(1)]
        public  List<UInt32> InjectList { get; set; }

        [ProtoMember(2)]
        public List<Antidote> AntidoteList { get; set; }

        [ProtoContract]
        public class Antidote
        {
            [ProtoMember(1)]
            public UInt32 Id { get; set; }

            [ProtoMember(2)]
            public Single X { get; set; }

            [ProtoMember(3)]
            public Single Y { get; set; }

            [ProtoMember(4)]
            public Single Angle { get; set; }

            [ProtoMember(5)]
            public UInt32 CurrentPassTime { get; set; }
        }
    }

}
