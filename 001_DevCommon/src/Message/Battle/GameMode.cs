/*
 * Protobuf-net enums for game modes, valued 0 to 4, and for watch progress steps, numbered
 * implicitly from 0.
 */
using ProtoBuf;

namespace DevCommon.Message.Battle
{
    [ProtoContract]
    public enum GameMode : int
    {
        Tradition = 0,

        Survival = 1,

        Infect = 2,

        Vip = 3,

        Item = 4
    }

    [ProtoContract]
    public enum WatchProgress : int
    {
        First,

        EnterSc,

        EnterScOk
    }
}
