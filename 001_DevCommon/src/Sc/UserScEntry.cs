/*
 * Holds a user's base data, created in the constructor so OwnedUserBaseData is non-null until
 * someone reassigns it.
 */
namespace DevCommon.Sc
{
    public class UserScEntry
    {
        public UserScEntry()
        {
            OwnedUserBaseData = new UserBaseData();
        }
        public UserBaseData OwnedUserBaseData
        {
            get;
            set;
        }

        public class UserBaseData
        {
            public uint UserId;
        }
    }
}
