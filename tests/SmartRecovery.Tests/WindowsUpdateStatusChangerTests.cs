using System;
using System.IO;
using OUTPROCSITELib;
using Refetched;
using Xunit;
using static SmartRecovery.Tests.Harness;

namespace SmartRecovery.Tests
{
    /// <summary>
    /// WindowsUpdateStatusChanger on the display of the test run (Xvfb), xdotool answering its
    /// dialogs.
    /// </summary>
    public class WindowsUpdateStatusChangerTests
    {
        public WindowsUpdateStatusChangerTests()
        {
            Fresh();
        }

        [Fact]
        public void DisableRunsTheToolAndReportsSuccess()
        {
            Assert.Equal(1, RunChanger("Return", "--disablewu"));
            Assert.Equal("disablewu", Read("winupdatesrv.txt"));
            // Disabling opens no Settings page.
            Assert.Equal("", Read("settings.txt"));
        }

        [Fact]
        public void EnableInManualModeRunsTheToolAndOpensTheSettingsPage()
        {
            Assert.Equal(1, RunChanger("Return", "--enablewu"));
            Assert.Equal("enablewu", Read("winupdatesrv.txt"));
            Assert.Equal("ms-settings:windowsupdate", Read("settings.txt"));
        }

        [Fact]
        public void AToolThatFailsIsReportedAndOpensNoSettingsPage()
        {
            // With a folder where its file goes, the WinUpdateSrv stand-in can't record and exits 1.
            Directory.CreateDirectory(Path.Combine(Environment.GetEnvironmentVariable("SMARTRECOVERY_STUBS"), "winupdatesrv.txt"));
            // The failure is still shown in one dialog.
            Assert.Equal(1, RunChanger("Return", "--enablewu"));
            Assert.Equal("", Read("settings.txt"));
        }

        [Fact]
        public void EnableInAutoModeAsksForManualAndCancelQuits()
        {
            RecoveryModuleState.Change(s => s.Remode = REF_CONF_RM.REF_CONF_RM_AUTO);
            Assert.Equal(1, RunChanger("Escape", "--enablewu"));
            Assert.Equal("", Read("winupdatesrv.txt"));
        }

        [Fact]
        public void HelpAndNotInstalled()
        {
            // With no arguments, the changer prints its usage and exits 0.
            var run = Run(Changer);
            Assert.Equal(0, run.Item1);
            Assert.Contains("--enablewu", run.Item2);
            RecoveryModuleState.Change(s => s.Installed = false);
            // Not installed: one dialog, and nothing is run.
            Assert.Equal(1, RunChanger("Return", "--disablewu"));
            Assert.Equal("", Read("winupdatesrv.txt"));
        }
    }
}
