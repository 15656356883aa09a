/*
 * Carries one achievement id; GetMessageId stays at the base default of 0.
 */
using ProtoBuf;

namespace DevCommon.Message.User
{
    [ProtoContract]
    public class GetAchievementMessgae:MessageBase
    {
        [ProtoMember(1)]
        public uint AchievementId { get; set; }
    }
}
