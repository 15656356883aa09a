using System.Collections.Generic;

namespace Module.Log
{
    /// <summary>
    /// In-game log console: keeps the newest entries that Main hands over from the engine's log
    /// callback, for showing on screen. It must not log through Debug itself, as that would feed
    /// the same callback again.
    /// </summary>
    public static class DebugConsole
    {
        public const int MaxEntries = 200;

        private static readonly List<string> s_entries = new List<string>();

        public static void Log(string message)
        {
            lock (s_entries)
            {
                s_entries.Add(message);
                if (s_entries.Count > MaxEntries)
                {
                    s_entries.RemoveRange(0, s_entries.Count - MaxEntries);
                }
            }
        }
    }
}
