using System;
using OUTPROCSITELib;
using Xunit;
using static SmartRecovery.Tests.Harness;

namespace SmartRecovery.Tests
{
    /// <summary>
    /// The second command-line exe (CommandLineOptions.2.cs syntax).
    /// </summary>
    public class SecondToolTests
    {
        public SecondToolTests()
        {
            Fresh();
        }

        [Fact]
        public void OperationsInItsSyntax()
        {
            // A becomes key 1, the only point after the baseline.
            Assert.Equal(0, Run(Tool2, "-takesnapshot=A", "-noDosScreen", "-lockSnapshot", "-password=").Item1);
            Assert.Contains("A", Run(Tool2, "-snapshotslist").Item2);
            Assert.Equal(0, Run(Tool2, "-restore", "-restoreToBase", "-password=").Item1);
            Assert.Equal(0, RecoveryModuleState.Load().CurrentRp);
            // A -restore without a target ends on key 1.
            Assert.Equal(0, Run(Tool2, "-restore", "-password=").Item1);
            Assert.Equal(1, RecoveryModuleState.Load().CurrentRp);
            Assert.Equal(0, Run(Tool2, "-baseline=x", "-crm=update", "-password=").Item1);
            Assert.Equal(0, RecoveryModuleState.Load().CurrentRp);
            Assert.Equal(0, Run(Tool2, "-restore", "-restoreToSnapshot=A", "-password=").Item1);
            Assert.Equal(1, RecoveryModuleState.Load().CurrentRp);
            Assert.Equal(0, Run(Tool2, "-setSchedule", "-logon=5", "-password=").Item1);
            Assert.Contains("Auto restore", Run(Tool2, "-scheduleGet").Item2);
            // Options are accepted in either order, and a value can follow in the next argument.
            Assert.Equal(0, Run(Tool2, "-password=", "-warninglevel", "20").Item1);
            Assert.Equal(20, RecoveryModuleState.Load().WarningScale);
            Assert.Equal(0, Run(Tool2, "-warninglevel", "30", "-password=").Item1);
            Assert.Equal(30, RecoveryModuleState.Load().WarningScale);
            // With an empty value, the level is printed instead of set.
            Assert.Contains("Warning level: 30%", Run(Tool2, "-warninglevel=").Item2);
            Assert.Equal(0, Run(Tool2, "-changepass", "-newpass=abc", "-password=").Item1);
            // The tests expect exit code 2 for -register and 1 for -help.
            Assert.Equal(2, Run(Tool2, "-register", "-orgname=X", "-serialcode=Y").Item1);
            Assert.Equal(1, Run(Tool2, "-help").Item1);
            // The password is now "abc", so "abc" is passed here.
            Assert.Equal(0, Run(Tool2, "-uninstall", "-uninstallToBase", "-password=abc").Item1);
            Assert.Equal(0, RecoveryModuleState.Load().CurrentRp);
            Assert.Equal(4, Run(Tool2, "-snapshotslist").Item1);
        }

        [Fact]
        public void VersionIsTheModulesFileVersion()
        {
            var run = Run(Tool2, "-version");
            Assert.Equal(0, run.Item1);
            Assert.Equal(typeof(RecoveryModule).Assembly.GetName().Version.ToString(), run.Item2.Trim());
        }

        [Fact]
        public void DetectWindowsUpdateChecksThePasswordOnly()
        {
            Assert.Equal(0, Run(Tool2, "-detectWindowsUpdate=1", "-password=").Item1);
            // Only the password matters for value 1: a wrong one exits 5. Value 2 exits 3.
            Assert.Equal(5, Run(Tool2, "-detectWindowsUpdate=1", "-password=x").Item1);
            Assert.Equal(3, Run(Tool2, "-detectWindowsUpdate=2", "-password=").Item1);
        }

        [Fact]
        public void RestoreComesFirstAndBadValuesAreArgumentErrors()
        {
            Run(Tool2, "-takesnapshot=A", "-password=");
            // The restore is done even though -snapshotslist comes first.
            Assert.Equal(0, Run(Tool2, "-snapshotslist", "-restore", "-restoreToBase", "-password=").Item1);
            Assert.Equal(0, RecoveryModuleState.Load().CurrentRp);
            // The -crm value is case-sensitive: "Update" is an argument error, exit code 3.
            Assert.Equal(3, Run(Tool2, "-baseline=x", "-crm=Update", "-password=").Item1);
        }
    }
}
