#pragma warning disable 0108

namespace Refetched
{
    /// <summary>
    /// Restore mode. NORECVOERY is the same value as MANUAL: no restore until the user asks.
    /// </summary>
    public enum REF_CONF_RM
    {
        REF_CONF_RM_AUTO = 0,
        REF_CONF_RM_MANUAL = 1,
        REF_CONF_RM_NORECVOERY = 1,
        REF_CONF_RM_AUTO_CLEAR = 2,
        REF_CONF_RM_SCHEDULE = 3
    }
}
