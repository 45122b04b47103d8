#pragma warning disable 0108

namespace Refetched
{
    /// <summary>
    /// The module's state; callers treat anything but REF_S_DONE as not installed.
    /// </summary>
    public enum REF_STATE
    {
        REF_S_DONE = 0,
        REF_S_NOINSTALL = 1
    }
}
