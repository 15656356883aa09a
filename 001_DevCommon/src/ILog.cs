/*
 * Logging contract at three severities, plus a tagged line-drawing hook between two points.
 */
using DevCommon.Common.Lib;

public interface ILog
{
    void Log(object obj);

    void LogWarning(object obj);

    void LogError(object obj);

    void DrawLine(FVector2 start, FVector2 end, int tag);
}
