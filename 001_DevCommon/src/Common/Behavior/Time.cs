/*
 * Shared clock holding the total elapsed time and the last delta. Only this assembly sets them.
 */
using System.Resources;
namespace DevCommon.Common.Behavior
{
    public class Time
    {
        public uint CurrentTime { get; internal set; }

        public uint DeltaTime { get; internal set; }
    }
}
