/*
 * Reports the platform the client runs on. PlatformStage is fixed to Android, so IsMobile returns
 * true and Android-only code paths run everywhere.
 */
using System;
using UnityEngine;

public class Platform:MonoBehaviour
{
    public enum Stage : int
    {
        PC,
        Ios,
        Android,
    }
    /// <summary>
    /// Throws for a Stage value outside the three known members.
    /// </summary>
    public static bool IsMobile
    {
        get
        {
            switch (PlatformStage)
            {
                case Stage.PC:
                    return false;
                case Stage.Ios:
                case Stage.Android:
                    return true;
                default:
                    throw new Exception("unknow stage");
            }
        }
    }
    public static Stage PlatformStage
    {
        get
        {
            return Stage.Android;
        }
    }
}
