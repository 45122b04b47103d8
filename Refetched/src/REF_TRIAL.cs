#pragma warning disable 0108

namespace Refetched
{
    /// <summary>
    /// Licence state: still in the trial, or registered.
    /// </summary>
    public enum REF_TRIAL
    {
        REF_TRIAL_UNREGISTERED = 0,
        REF_TRIAL_LEGAL = 1
    }
}
