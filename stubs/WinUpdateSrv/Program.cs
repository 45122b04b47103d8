// Stand-in for WinUpdateSrv.exe, which turns the Windows Update service on or off. There is no such
// service here: the state asked for (enablewu or disablewu) is recorded in winupdatesrv.txt in the
// stand-ins' folder (environment variable SMARTRECOVERY_STUBS, default <temp>/SmartRecoveryStubs).
using System;
using System.IO;

namespace WinUpdateSrv
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 1 || (args[0] != "/enablewu" && args[0] != "/disablewu"))
                return 1;
            string folder = Environment.GetEnvironmentVariable("SMARTRECOVERY_STUBS")
                ?? Path.Combine(Path.GetTempPath(), "SmartRecoveryStubs");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "winupdatesrv.txt"), args[0].Substring(1));
            return 0;
        }
    }
}
