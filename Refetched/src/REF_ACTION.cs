#pragma warning disable 0108

namespace Refetched
{
    /// <summary>
    /// What Save does: take a new recovery point, or update the baseline.
    /// </summary>
    public enum REF_ACTION
    {
        REF_ACTION_NEW = 0,
        REF_ACTION_UPDATE = 1
    }
}
