using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using Microsoft.Win32;
using OUTPROCSITELib;
using Refetched;
using SmartRecoveryNet;
using SmartRecoveryNet.Exceptions;
using Xunit;
using static SmartRecovery.Tests.Harness;

namespace SmartRecovery.Tests
{
    /// <summary>
    /// The SmartRecoveryNet calls that no program makes, and the rules under the programs' jobs,
    /// through RefetNet.Instance on the recovery module stand-in or on a test's own FakeRefetch.
    /// </summary>
    public class LibraryTests : IDisposable
    {
        /// <summary>
        /// A single instance that outlives each test: whatever a test leaves in its fields, later
        /// tests see.
        /// </summary>
        readonly RefetNet net = RefetNet.Instance;
        readonly IRefetch module;

        public LibraryTests()
        {
            Fresh();
            // Saved so that Dispose can undo Fake() and the reconnects in
            // ReconnectOnInitAndOnLogonOrLogoff.
            module = net._refet;
        }

        public void Dispose()
        {
            // Without this, the next test would talk to this test's fake or to a connection it
            // replaced.
            net._refet = module;
        }

        FakeRefetch Fake()
        {
            var fake = new FakeRefetch();
            net._refet = fake;
            return fake;
        }

        /// <summary>
        /// Takes the named points and dates the baseline and them an hour apart, the last one
        /// hours ago (the module dates to the second).
        /// </summary>
        Snapshot[] Dated(params string[] names)
        {
            foreach (var name in names)
                net.TakeSnapshot(name, "", false);
            // Date = now + (Key − 10) hours. For A to D (keys 1 to 4 after the baseline's 0), the
            // baseline is 10 hours ago and D is 6 hours ago, so points[i] is the point with key i.
            RecoveryModuleState.Change(s => s.Points.ForEach(p => p.Date = DateTime.Now.AddHours(p.Key - 10)));
            return Points();
        }

        Snapshot[] Points()
        {
            // Re-reads the list so that the array shows the points after the last change.
            net.SnapshotsInfo.Refresh();
            return net.SnapshotsInfo.ToArray();
        }

        [Fact]
        public void DeleteAndRenameByKeyNameAndClosestDate()
        {
            var points = Dated("A", "B", "C", "D");
            // The same rename and delete are reached three ways: by key 1 (A), by name "B", and by
            // C's date (points[3]).
            net.RenameSnapshotName(1, "A1");
            net.RenameSnapshotName("B", "B1");
            net.RenameSnapshotName(points[3].Date, "C1");
            Assert.Equal(new[] { "First Setup", "A1", "B1", "C1", "D" }, Points().Select(p => p.Name));
            net.Delete(1, false);
            net.Delete("B1", false);
            net.Delete(points[3].Date, false);
            Assert.Equal(new[] { "First Setup", "D" }, Points().Select(p => p.Name));
        }

        [Fact]
        public void RestoreUninstallAndResetBaselineByClosestDate()
        {
            var points = Dated("A", "B");
            // The baseline plus A and B gives keys 0 to 2.
            Assert.Equal(2, net.GetLatestSnapshotKey());
            net.Restore(points[1].Date, false);
            Assert.Equal(1, net.GetCurrentSnapshotKey());
            // Resetting the baseline at B's date returns to key 0 and gives the baseline a newer
            // date than it had.
            net.ResetBaseline(points[2].Date, false);
            Assert.Equal(0, net.GetCurrentSnapshotKey());
            Assert.True(Points()[0].Date > points[0].Date);
            net.Uninstall(points[1].Date, false);
            Assert.Equal(1, net.GetCurrentSnapshotKey());
            // After Uninstall, the module's state is expected to be anything but REF_S_DONE.
            Assert.NotEqual(REF_STATE.REF_S_DONE, net.State);
        }

        [Fact]
        public void SpecialKeysOfRestoreAndUninstall()
        {
            net.TakeSnapshot("A", "", false);
            net.TakeSnapshot("B", "", false);
            var fake = Fake();
            foreach (var key in new[] { RefetNet.RestoreSpecialKeys.ToBaseline, RefetNet.RestoreSpecialKeys.ToCurrent, RefetNet.RestoreSpecialKeys.ToLatest })
            {
                net.Restore(key, false);
                net.Uninstall(key, false);
            }
            // Each special key is passed straight on as a key: ToBaseline as 0, ToCurrent as −1
            // and ToLatest as 2.
            Assert.Equal(new[] { "Recover 0", "Uninstall 0", "Recover -1", "Uninstall -1", "Recover 2", "Uninstall 2" }, fake.Calls);
        }

        [Fact]
        public void RegistrationDetailsAndTrialDays()
        {
            Assert.Equal(30, net.GetTrialRemainDays());
            var fake = Fake();
            fake.Trial = REF_TRIAL.REF_TRIAL_LEGAL;
            // The text is read as "Name:Value" lines. The space after the colon in the start-date
            // line does not appear in the result.
            fake.RegisterInfo = "Licenses:25\r\nOrganization:Acme School\r\nStart date: 2026-03-01\r\n";
            Assert.Equal(25, net.GetRegisterNumOfLicenses());
            Assert.Equal("Acme School", net.GetRegisterOrgName());
            Assert.Equal("2026-03-01", net.GetRegisterLicenseStartDate());
            // A legal licence leaves no trial days, so the count is 0.
            Assert.Equal(0, net.GetTrialRemainDays());
        }

        [Fact]
        public void UnregisteredAndUnreadableRegistrationTexts()
        {
            Assert.Throws<RefetNetExceptionNotRegistered>(() => net.GetRegisterOrgName());
            var fake = Fake();
            fake.RegisterInfo = "Trial version";
            // Registration text that can't be read gives −1 instead of an exception.
            Assert.Equal(-1, net.GetTrialRemainDays());
            fake.Trial = REF_TRIAL.REF_TRIAL_LEGAL;
            fake.RegisterInfo = "Licenses:25";
            // Without an Organization line, the name comes back empty.
            Assert.Equal("", net.GetRegisterOrgName());
        }

        [Fact]
        public void ProductTypeFromTheEdition()
        {
            Assert.Equal("Pro", net.GetProductTypeString());
            var fake = Fake();
            foreach (var edition in new[] { Tuple.Create(1, RefetNet.ProductType.Lte), Tuple.Create(2, RefetNet.ProductType.Edu), Tuple.Create(3, RefetNet.ProductType.Pro), Tuple.Create(0, RefetNet.ProductType.Unknown) })
            {
                // The edition follows MaxRpCount: 1 is Lte, 2 is Edu, 3 is Pro, and 0 is Unknown.
                fake.MaxRpCount = edition.Item1;
                Assert.Equal(edition.Item2, net.GetProductType());
            }
        }

        [Fact]
        public void SnapshotOptionsAndKeysByEdition()
        {
            var fake = Fake();
            net.TakeSnapshotEx("n", "");
            // The default call and (false, false, true) both send options 30. All three flags set
            // send 527.
            net.TakeSnapshotEx("n", "", true, true, true);
            net.TakeSnapshotEx("n", "", false, false, true);
            fake.MaxRpCount = 2;
            net.TakeSnapshotEx("n", "");
            net.TakeSnapshot("n", "", false);
            new RecoveryModule().Save(REF_ACTION.REF_ACTION_NEW, "A", "", -1, false);
            net.TakeSnapshotEx("n", "");
            Assert.Equal(new[] { "SaveEx -1 30", "SaveEx -1 527", "SaveEx -1 30", "SaveEx -1 30", "Save 1", "SaveEx 1 22" }, fake.Calls);
        }

        [Fact]
        public void ChangePassAfterAnRpcErrorReconnectsAndSetsThePassword()
        {
            Fake().RpcError = true;
            net.ChangePass("abc");
            Assert.True(new RecoveryModule().CheckPassword("abc"));
        }

        [Fact]
        public void ClosestDateKeepsTheEarlierPointOnATie()
        {
            var points = Dated("A", "B");
            // A and B are an hour apart, so 30 minutes after A is an exact tie, and the earlier
            // point, key 1, wins. One minute later, B is closer.
            Assert.Equal(1, net.GetSnapshotKeyByClosestDate(points[1].Date.AddMinutes(30)));
            Assert.Equal(2, net.GetSnapshotKeyByClosestDate(points[1].Date.AddMinutes(31)));
        }

        [Fact]
        public void ScheduleNeedsAnAutoTypeForAutoAndPassesItOnForAutoModesOnly()
        {
            // AUTO without an auto type throws before anything is stored, so the mode stays
            // MANUAL.
            Assert.Throws<RefetNetExceptionInvalidNullReAutoType>(() => net.Schedule(REF_CONF_RM.REF_CONF_RM_AUTO));
            Assert.Equal(REF_CONF_RM.REF_CONF_RM_MANUAL, net.GlobalConfiguration.Remode);
            net.Schedule(REF_CONF_RM.REF_CONF_RM_AUTO_CLEAR, ReAutoType.ReA_DayWeek, 2, 3, 4);
            net.Schedule(REF_CONF_RM.REF_CONF_RM_SCHEDULE, ReAutoType.ReA_Restart, 5, 6, 7);
            var state = RecoveryModuleState.Load();
            Assert.Equal(REF_CONF_RM.REF_CONF_RM_SCHEDULE, state.Remode);
            // The SCHEDULE call changed the mode only. The auto type and days are still those of
            // the AUTO_CLEAR call.
            Assert.Equal(ReAutoType.ReA_DayWeek, state.AutoType);
            Assert.Equal(2, state.AutoDays);
        }

        [Fact]
        public void PartitionListMirrorsTheModulesRows()
        {
            net.PartitionsInfo.Refersh();
            // Expects one row for each ready fixed drive of the machine running the test, in the
            // same order.
            var fixedDrives = DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Fixed && d.IsReady).Select(d => d.Name);
            Assert.Equal(fixedDrives, net.PartitionsInfo.Select(p => p.Drive));
            Assert.All(net.PartitionsInfo, p => Assert.True(p.Protected && p.UsedCpacuty <= p.TotalCpacity));
        }

        [Fact]
        public void ErrorTextsForModuleErrors()
        {
            var notFound = new COMException("x", unchecked((int)0x80041116));
            // A known module error gets its own text, and the COMException is kept as the inner
            // exception.
            var converted = RefetNet.ToRefetException(notFound);
            Assert.Equal("Recovery point doesnt exist", converted.Message);
            Assert.Same(notFound, converted.InnerException);
            Assert.Equal("The data is invalid.", RefetErrorsDictionary.GetRefetErrorString(new COMException("x", unchecked((int)0x8007000D))));
            // An unknown code gives "Error not recognized[" + the exception's message + "]".
            Assert.Equal("Error not recognized[odd]", RefetErrorsDictionary.GetRefetErrorString(new COMException("odd", unchecked((int)0x80047777))));
            var other = new InvalidOperationException();
            // Exceptions that aren't COM errors come back as the same object.
            Assert.Same(other, RefetNet.ToRefetException(other));
        }

        [Fact]
        public void InstalledCheckAndUninstallRegistryValues()
        {
            // On a 64-bit system, the key is under the 32-bit view (Wow6432Node).
            string path = (Environment.Is64BitOperatingSystem ? @"SOFTWARE\Wow6432Node" : "SOFTWARE") + @"\Microsoft\Windows\CurrentVersion\Uninstall\{4CB8EC5A-E76E-4139-B65B-EDE3B4620800}";
            Assert.False(RefetNet.IsInstalled());
            using (var key = Registry.LocalMachine.CreateSubKey(path))
                key.SetValue("DisplayName", "SmartRecovery PRO");
            try
            {
                // A DisplayName alone does not count as installed; IsInstalled turns true only
                // once ProductGuid is set.
                Assert.False(RefetNet.IsInstalled());
                Assert.Equal("SmartRecovery PRO", RefetNet.GetUninstallRegistryValue("DisplayName"));
                using (var key = Registry.LocalMachine.CreateSubKey(path))
                    key.SetValue("ProductGuid", "{4CB8EC5A-E76E-4139-B65B-EDE3B4620800}");
                Assert.True(RefetNet.IsInstalled());
            }
            finally
            {
                // Removed even when an assertion fails, so that later tests see the product as not
                // installed.
                Registry.LocalMachine.DeleteSubKeyTree(path);
            }
        }

        [Fact]
        public void ReconnectOnInitAndOnLogonOrLogoff()
        {
            net._refet = null;
            // With no connection and zero attempts allowed, InitRefetClass gives up and throws.
            // With one attempt, it connects.
            Assert.Throws<RefetNetExceptionInitRefetClassIterationExceeded>(() => net.InitRefetClass(0, 0));
            net.InitRefetClass(1, 0);
            var first = net._refet;
            Assert.NotNull(first);
            net.OnSessionChange(Session(SessionChangeReason.SessionLock));
            Assert.Same(first, net._refet);
            net.OnSessionChange(Session(SessionChangeReason.SessionLogon));
            Assert.NotSame(first, net._refet);
            Assert.Equal("First Setup", Points()[0].Name);
        }

        static SessionChangeDescription Session(SessionChangeReason reason)
        {
            // SessionChangeDescription has no public constructor, so it is built by reflection
            // from a reason and session id 1.
            return (SessionChangeDescription)Activator.CreateInstance(typeof(SessionChangeDescription),
                BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { reason, 1 }, null);
        }
    }
}
