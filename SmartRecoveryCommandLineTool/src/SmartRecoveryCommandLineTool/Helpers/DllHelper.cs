using System.Diagnostics;
using SmartRecoveryNet;

namespace SmartRecoveryCommandLineTool.Helpers
{
    public static class DllHelper
    {
        /// <summary>
        /// The file version of the DLL that implements the recovery module (the assembly of
        /// RefetNet's _refet object); defVersion when there is none or it has no version.
        /// </summary>
        public static string GetVersion(string defVersion)
        {
            object refet = RefetNet.Instance._refet;
            if (refet == null)
                return defVersion;
            string version = FileVersionInfo.GetVersionInfo(refet.GetType().Assembly.Location).FileVersion;
            return string.IsNullOrEmpty(version) ? defVersion : version;
        }
    }
}
