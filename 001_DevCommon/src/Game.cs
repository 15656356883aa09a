/*
 * Static logging front that forwards messages and debug lines to the ILog given to Initialize;
 * until then, or if null was passed, each call does nothing.
 */
using DevCommon.Common.Lib;

public static class Game
{
    /// <summary>
    /// 初始化游戏
    /// </summary>
    /// <param name="log"></param>
    public static void Initialize(ILog log) {
        s_log = log;
    }

    internal static void Log(object obj) {
        if (s_log != null)
            s_log.Log(obj);
    }

    internal static void LogWarning(object obj) {
        if (s_log != null)
            s_log.LogWarning(obj);
    }

    internal static void LogError(object obj) {
        if (s_log != null)
            s_log.LogError(obj);
    }
    internal static void DrawLine(FVector2 start, FVector2 end, int tag) {
        if (s_log != null)
            s_log.DrawLine(start, end, tag);
    }

    private static ILog s_log = null;
}
