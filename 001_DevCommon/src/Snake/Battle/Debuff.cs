/*
 * Keeps a set of user ids attached to one debuff. Adding an id that is already present changes
 * nothing, and IsValue reports whether any id remains. UserList returns the live set itself, so
 * changes made through it affect this debuff.
 */
using System.Collections.Generic;

namespace DevCommon.Snake.Battle {
    public class Debuff {
        private HashSet<uint> m_userList = new HashSet<uint>();

        public void AddUser(uint who) {
            m_userList.Add(who);
        }

        public void RemoveUser(uint who) {
            m_userList.Remove(who);
        }

        public void Clear() {
            m_userList.Clear();
        }

        public bool IsValue {
            get {
                return m_userList.Count > 0;
            }
        }

        public HashSet<uint> UserList {
            get {
                return m_userList;
            }
        }

    }
}
