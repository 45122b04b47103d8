#pragma warning disable 0108

namespace Refetched
{
    /// <summary>
    /// When an automatic restore runs: at every restart, or on the days and time SetAutoParam gives.
    /// </summary>
    public enum ReAutoType
    {
        ReA_Restart = 0,
        ReA_DayWeek = 1
    }
}
