using System;
using System.Linq;
using OUTPROCSITELib;
using Xunit;
using static SmartRecovery.Tests.Harness;

namespace SmartRecovery.Tests
{
    /// <summary>
    /// SmartRecoveryCommandLineTool (CommandLineOptions.cs syntax), one test a job.
    /// </summary>
    public class CommandLineToolTests
    {
        public CommandLineToolTests()
        {
            // Fresh runs here because xUnit builds a new instance for every test, so every test
            // starts from whatever state Fresh leaves.
            Fresh();
        }

        [Fact]
        public void Help()
        {
            // An empty argument list and --help must both exit 0 and print the option list, which
            // is detected through its --snaplist entry.
            foreach (var args in new[] { new string[0], new[] { "--help" } })
            {
                var run = Run(Tool, args);
                Assert.Equal(0, run.Item1);
                Assert.Contains("--snaplist", run.Item2);
            }
        }

        [Fact]
        public void SnapshotListShowsTheBaseline()
        {
            var run = Run(Tool, "--snaplist");
            Assert.Equal(0, run.Item1);
            Assert.Matches(@"0\s+\|\s+First Setup", run.Item2);
        }

        [Fact]
        public void SnapshotTakesANamedPointOrOneNamedForNow()
        {
            Assert.Equal(0, Run(Tool, "--snapshot=A", "-p=").Item1);
            Assert.Equal(0, Run(Tool, "--snapshot", "-p=").Item1);
            var points = RecoveryModuleState.Load().Points;
            Assert.Equal("A", points[1].Name);
            // Without a name, the point is named with the time of the snapshot, so its name must
            // parse as a date less than a minute old.
            Assert.True(DateTime.Now - DateTime.Parse(points[2].Name) < TimeSpan.FromMinutes(1));
            Assert.Equal(2, RecoveryModuleState.Load().CurrentRp);
        }

        [Fact]
        public void RestoreGoesToTheNamedAndSpecialPoints()
        {
            // A becomes key 1 and B becomes key 2; these are the current-point values checked
            // below.
            Run(Tool, "--snapshot=A", "-p=");
            Run(Tool, "--snapshot=B", "-p=");
            Assert.Equal(0, Run(Tool, "--restore=A", "-p=", "--norestart").Item1);
            Assert.Equal(1, RecoveryModuleState.Load().CurrentRp);
            // latest must pick B (key 2) and baseline must pick key 0.
            Assert.Equal(0, Run(Tool, "--restore=latest", "-p=").Item1);
            Assert.Equal(2, RecoveryModuleState.Load().CurrentRp);
            Assert.Equal(0, Run(Tool, "--restore=baseline", "-p=").Item1);
            Assert.Equal(0, RecoveryModuleState.Load().CurrentRp);
        }

        [Fact]
        public void BaselineUpdateAndResetRedateFirstSetup()
        {
            Run(Tool, "--snapshot=B", "-p=");
            Run(Tool, "--restore=B", "-p=");
            foreach (var operation in new[] { "--baseline=reset", "--baseline=update" })
            {
                DateTime before = RecoveryModuleState.Load().Point(0).Date;
                Assert.Equal(0, Run(Tool, operation, "-p=").Item1);
                Assert.True(RecoveryModuleState.Load().Point(0).Date > before, operation);
            }
            RecoveryModuleState.Change(s => s.Point(0).Name = "First Setup-Acti");
            Assert.Equal(0, Run(Tool, "--baseline=update", "-p=").Item1);
            Assert.Equal("First Setup-Acti", RecoveryModuleState.Load().Point(0).Name);
        }

        [Fact]
        public void ScheduleSetsTheModeTellsTheTrayAndShowsIt()
        {
            Assert.Equal(0, Run(Tool, "--schedule=restart", "-p=").Item1);
            Assert.Contains("Recovery status: Auto restore", Run(Tool, "--schedule").Item2);
            Assert.Equal(0, Run(Tool, "--schedule=suspend", "-p=").Item1);
            Assert.Contains("Recovery status: Manual restore", Run(Tool, "--schedule").Item2);
            Assert.Equal("MessageAuto\nMessageManual", Read("ChannelRestoreModeChanged.txt").Replace("\r", ""));
            Assert.Equal(0, Run(Tool, "--schedule=weekly", "-p=").Item1);
            Assert.Contains("Recovery status: Auto restore", Run(Tool, "--schedule").Item2);
        }

        [Fact]
        public void ChangePasswordReplacesTheOldOne()
        {
            // After --cpass=abc, the old empty password fails with exit code 5 and the new
            // password works.
            Assert.Equal(0, Run(Tool, "--cpass=abc", "-p=").Item1);
            Assert.Equal(5, Run(Tool, "--snapshot=A", "-p=").Item1);
            Assert.Equal(0, Run(Tool, "--snapshot=A", "-p=abc").Item1);
            var tooLong = Run(Tool, "--cpass=123456789", "-p=abc");
            Assert.Equal(2, tooLong.Item1);
            Assert.Contains("Password is too long", tooLong.Item2);
        }

        [Fact]
        public void RegisterIsRefusedAndChecksItsFields()
        {
            var run = Run(Tool, "--register", "--orgname=X", "--serial=1-2");
            Assert.Equal(2, run.Item1);
            Assert.Contains("refused", run.Item2);
            Assert.Equal(6, Run(Tool, "--register", "--orgname=", "--serial=1").Item1);
            Assert.Equal(7, Run(Tool, "--register", "--orgname=X", "--serial=-").Item1);
        }

        [Fact]
        public void WarningScaleIsSetShownAndRangeChecked()
        {
            Assert.Equal(0, Run(Tool, "--warning=40", "-p=").Item1);
            Assert.Contains("Warning level: 40%", Run(Tool, "--warning").Item2);
            Assert.Equal(2, Run(Tool, "--warning=100", "-p=").Item1);
            Assert.Equal(4, Run(Tool, "--warning=ten", "-p=").Item1);
        }

        [Fact]
        public void UninstallLeavesEveryLaterRunNotInstalled()
        {
            // Uninstall clears Installed in the state file, so the next run finds the module not
            // installed and exits with 4.
            Assert.Equal(0, Run(Tool, "--uninstall=current", "-p=").Item1);
            var run = Run(Tool, "--snaplist");
            Assert.Equal(4, run.Item1);
            Assert.Contains("Recovery failed to load.\nNot installed?", run.Item2.Replace("\r", ""));
        }

        [Fact]
        public void RegistrationStatusShowsTheTrialDays()
        {
            var run = Run(Tool, "--regstatus");
            Assert.Equal(0, run.Item1);
            Assert.Contains("in 30 days", run.Item2);
        }

        [Fact]
        public void WrongPasswordAndUnknownSnapshotHaveTheirExitCodes()
        {
            // Exit 5 means a wrong password; exit 9 means a snapshot name that matches no point.
            var wrong = Run(Tool, "--restore=baseline", "-p=wrong");
            Assert.Equal(5, wrong.Item1);
            Assert.Contains("Wrong username or password!", wrong.Item2);
            var unknown = Run(Tool, "--restore=Nope", "-p=");
            Assert.Equal(9, unknown.Item1);
            Assert.Contains("Snapshot not found!", unknown.Item2);
        }

        [Fact]
        public void TheLastOperationWinsHelpWinsOverAllAndBadValuesAreArgumentErrors()
        {
            // Given two operations, only the last one (--regstatus) runs, so the snapshot list
            // heading is absent. --help overrides a restore, so the option list prints. A value
            // that --baseline does not know is an argument error with exit code 3.
            Assert.DoesNotContain("Snapshot List", Run(Tool, "--snaplist", "--regstatus").Item2);
            Assert.Contains("Options:", Run(Tool, "--restore=baseline", "--help").Item2);
            var run = Run(Tool, "--baseline=bogus", "-p=");
            Assert.Equal(3, run.Item1);
            Assert.Contains("Argument Error", run.Item2);
        }
    }
}
