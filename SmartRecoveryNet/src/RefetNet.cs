/*
 * Wraps a COM recovery engine, reached through an out-of-process site, behind a lazily created
 * singleton. InitRefetClass builds the connection under a lock. It caches the configuration,
 * partition list and snapshot list, then sets a manual-reset event; the cached getters and the
 * Refet property wait up to 20 s on that event. Refet probes the connection on each read and
 * rebuilds it after an RPC error, and the snapshot, restore, baseline, schedule and registration
 * methods go through it. Static helpers read the product's uninstall registry key and stop or
 * start its services and tray program around engine use.
 */
using System;
using System.Threading;
using log4net;
using Microsoft.Win32;
using OUTPROCSITELib;
using Refetched;
using System.ServiceProcess;
using SmartRecoveryNet.Exceptions;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace SmartRecoveryNet
{
    /// <summary>
    /// Single shared instance; the private constructors connect to the engine before Instance hands
    /// it out.
    /// </summary>
    public class RefetNet
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(RefetNet));

        #region Constatns
        /// <summary>
        /// Uninstall registry subkey names tried first, in this order, by GetUninstallRegistryKey;
        /// the first one that opens wins.
        /// </summary>
        private const string ORG_SETUP_LTE_GUID = "{EA316CBE-3B74-49E0-97E2-C7AE2E079C23}";
        private const string ORG_SETUP_EDU_GUID = "{DB715143-9EB8-4217-B143-5F70BD69AD16}";
        private const string ORG_SETUP_PRM_GUID = "{4CB8EC5A-E76E-4139-B65B-EDE3B4620800}";

        /// <summary>
        /// Baseline names that UpdateBaseline passes to Save. The "-Acti" name is tried only when
        /// no point has the first one.
        /// </summary>
        private const string BASELINE_NAME = "First Setup";
        private const string BASELINE_NAME_ACTI = "First Setup-Acti";
        private const string DEFAULT_USERNAME = "Admin";

        /// <summary>
        /// COMException.ErrorCode compared in the constructor, Refet and ChangePass; in Refet and
        /// ChangePass a match rebuilds the connection.
        /// </summary>
        public const int RPC_ERROR_CODE = -2147023174;
        private const int MAX_INIT_REFET_CLASS_ITERATIONS = 1;
        #endregion


        /// <summary>
        /// Derived by GetProductType from the engine's maximum recovery point count: 1, 2, or more
        /// than 2.
        /// </summary>
        public enum ProductType
        {
            Unknown = -1,
            Lte = 1,
            Edu = 2,
            Pro = 3
        }

        /// <summary>
        /// Created on the first Instance read; the setter replaces it without taking instanceLock.
        /// </summary>
        private static RefetNet instance;
        private static readonly object instanceLock = new object();

        /// <summary>
        /// Incremented by the constructor when its connection attempt ends with the RPC error code.
        /// </summary>
        private int _initRefetClassIteration;

        /// <summary>
        /// PRIVATE CONSTRUCTOR
        /// </summary>
        private RefetNet()
            : this(60)
        {
        }

       
        /// <summary>
        /// Serialises InitRefetClass; a caller waits at most 120 s for it before getting a
        /// TimeoutException.
        /// </summary>
        private readonly object InitRefetClassLock = new object();

        /// <summary>
        /// The event is created unset before the first connection attempt, so getters that run
        /// meanwhile block until it is set or 20 s pass. With the default 60 tries and 2000 ms
        /// between them, construction can take about two minutes. Non-COM exceptions are logged and
        /// rethrown, which leaves Instance unassigned so the next read tries again.
        /// </summary>
        private RefetNet(int tries)
        {
            try
            {
                eventWaitHandleRefetReady = new System.Threading.EventWaitHandle(false, System.Threading.EventResetMode.ManualReset);
                InitRefetClass(tries, 2000);
            }
            catch (COMException exception)
            {
                // Any COMException is caught here; only the RPC code increments the counter, and
                // construction still completes.
                if (exception.ErrorCode == RPC_ERROR_CODE)
                {
                    _initRefetClassIteration++;
                }
            }
            catch (Exception exception)
            {
                log.Error(exception);
                throw;
            }
        }

        /// <summary>
        /// Lazily creates the singleton under instanceLock, so concurrent first reads construct it
        /// once; a failed construction leaves it null for the next read.
        /// </summary>
        public static RefetNet Instance
        {
            get
            {
                lock (instanceLock)
                {
                    if (instance == null)
                        instance = new RefetNet();
                    return instance;
                }
            }
            set { instance = value; }
        }

        /// <summary>
        /// Replaced by each InitRefetClass attempt; read it through Refet, which waits for the
        /// ready event and probes the connection first.
        /// </summary>
        public Refetched.IRefetch _refet;

        /// <summary>
        /// Each read waits up to 20 s for the ready event, then probes the connection. A
        /// not-installed error becomes RefetNetExceptionNotInstalled, an RPC error triggers a full
        /// reconnect, and any other failure is logged and rethrown.
        /// </summary>
        public Refetched.IRefetch Refet
        {
            get
            {
                try
                {
                    // A timeout is only logged; the code still goes on to the probe with whatever
                    // _refet holds.
                    if (!eventWaitHandleRefetReady.WaitOne(20000, false))
                    {
                        log.Error("eventWaitHandleRefetReady timed out");
                    }
                    // doesn't do anything but check connection          
                    Object acti = _refet.Configuration.MaxRpCount;
                    return _refet;
                }
                catch (COMException exception)
                {
                    log.Error("TEMP");
                    // CRefetErrorValueToInt maps the exception to a value that is compared with
                    // the RefetErrors enum.
                    int refetError = SmartRecoveryNet.RefetErrorsDictionary.CRefetErrorValueToInt(exception);
                    if (refetError == (int) RefetErrorsDictionary.RefetErrors.E_FET_NOINSTALLRE)
                    {
                            log.Debug(RefetErrorsDictionary.GetRefetErrorString(exception));
                            throw new RefetNetExceptionNotInstalled();
                    }
                    if (exception.ErrorCode == RefetNet.RPC_ERROR_CODE)
                    {
                        try
                        {
                            log.DebugFormat("RPC error; trying to init refet again");
                            // Rebuilding resets the ready event and can block about 120 s with the
                            // default tries; the rebuilt object is returned without another probe.
                            InitRefetClass();
                            return _refet;
                        }
                        catch (RefetNetExceptionInitRefetClassIterationExceeded exceededException)
                        {
                            log.Error(exceededException);
                            throw;
                        }
                    }
                    log.Error(exception);
                    throw;
                }
                catch (Exception e)
                {
                    log.Error(e);
                    throw;
                }
            }
        }

        /// <summary>
        /// Manual-reset: set once a connection is ready and reset at the start of each rebuild, so
        /// readers block while InitRefetClass runs.
        /// </summary>
        private readonly System.Threading.EventWaitHandle eventWaitHandleRefetReady;

        private Refetched.Configuration globalConfiguration;
        /// <summary>
        /// Returns the configuration cached by the last successful connection, or null if none has
        /// succeeded; a 20 s timeout is logged and the cached value returned anyway.
        /// </summary>
        public Refetched.Configuration GlobalConfiguration
        {
            get
            {
                if (!eventWaitHandleRefetReady.WaitOne(20000, false))
                {
                    log.Error("eventWaitHandleRefetReady timed out");
                }
                return globalConfiguration;
            }
        }

        private PartitionInfoList partitionsInfo;
        /// <summary>
        /// Same wait as GlobalConfiguration; the list is built once per connection and is not
        /// refreshed here.
        /// </summary>
        public PartitionInfoList PartitionsInfo
        {
            get
            {
                if (!eventWaitHandleRefetReady.WaitOne(20000, false))
                {
                    log.Error("eventWaitHandleRefetReady timed out");
                }
                return partitionsInfo;
            }
        }

        private SnapshotList snapshotsInfo;
        /// <summary>
        /// Same wait; the list reflects the recovery points at connection time or at the last
        /// Refresh, such as after a rename by key.
        /// </summary>
        public SnapshotList SnapshotsInfo
        {
            get
            {
                if (!eventWaitHandleRefetReady.WaitOne(20000, false))
                {
                    log.Error("eventWaitHandleRefetReady timed out");
                }
                return snapshotsInfo;
            }
        }

        /// <summary>
        /// Holds the site created by the latest attempt, the one that produced _refet; each attempt
        /// creates a new one.
        /// </summary>
        private OUTPROCSITELib.OutProcComSiteClass outProcSite;

        private REF_STATE _state;
        /// <summary>
        /// These read-through properties go through Refet, so every read waits on the ready event
        /// and probes the connection.
        /// </summary>
        public REF_STATE State
        {
            get { return Refet.State; }
        }

        private REF_TRIAL _trial;
        public REF_TRIAL Trial
        {
            get { return Refet.Trial; }
        }

        private string _registerInfo;
        public string RegisterInfo
        {
            get { return Refet.RegisterInfo; }
        }

        private string _versionInfo;
        public string VersionInfo
        {
            get { return Refet.VersionInfo; }
        }

        /// <summary>
        /// Checks that the OutProcSite and Service is installed and running
        /// </summary>
        /// <returns></returns>
        public bool CheckForService()
        {
            // OutProcSite must be running first; if it is not, the product services are not
            // checked. A missing OutProcSite service is not caught here, so the exception from
            // Status reaches the caller.
            ServiceController serviceController = null;
            try
            {
                serviceController = new ServiceController("OutProcSite");
                if (serviceController.Status != ServiceControllerStatus.Running)
                {
                    return false;
                }
            }
            finally
            {
                if (serviceController != null) serviceController.Close();
            }

            // Then the first of the EDU, PRO and LTE services found running returns true; a
            // service that does not exist raises InvalidOperationException, which is ignored.
            ServiceController serviceControllerEDU = null;
            try
            {
                try
                {
                    serviceControllerEDU = new ServiceController("SmartRecovery EDU Service");
                    if (serviceControllerEDU.Status == ServiceControllerStatus.Running)
                    {
                        return true;
                    }
                }
                catch (InvalidOperationException)
                {
                    //do nothing
                }
            }
            finally
            {
                if (serviceControllerEDU != null) serviceControllerEDU.Close();
            }

            ServiceController serviceControllerPRO = null;
            try
            {
                try
                {
                    serviceControllerPRO = new ServiceController("SmartRecovery PRO Service");
                    if (serviceControllerPRO.Status == ServiceControllerStatus.Running)
                    {
                        return true;
                    }
                }
                catch (InvalidOperationException)
                {
                    //do nothing
                }
            }
            finally
            {
                if (serviceControllerPRO != null) serviceControllerPRO.Close();
            }

            ServiceController serviceControllerLTE = null;
            try
            {
                try
                {
                    serviceControllerLTE = new ServiceController("SmartRecovery LTE Service");
                    if (serviceControllerLTE.Status == ServiceControllerStatus.Running)
                    {
                        return true;
                    }
                }
                catch (InvalidOperationException)
                {
                    //do nothing
                }
            }
            finally
            {
                if (serviceControllerLTE != null) serviceControllerLTE.Close();
            }

            // Reached only when OutProcSite runs but none of the three product services does.
            return false;
        }

        /// <summary>
        /// A logon or logoff rebuilds the connection on the caller's thread, blocking it until a
        /// try succeeds or all fail; other reasons are ignored.
        /// </summary>
        public void OnSessionChange(SessionChangeDescription changeDescription)
        {
            if (changeDescription.Reason == SessionChangeReason.SessionLogon
                || changeDescription.Reason == SessionChangeReason.SessionLogoff)
            {
                log.Info("Session change!");
                InitRefetClass();
            }
        }

        #region Initialization

        /// <summary>
        /// Uses 60 tries with 2000 ms between them, about 120 s of sleeping at most, the same as
        /// the lock wait.
        /// </summary>
        public void InitRefetClass()
        {
            InitRefetClass(60, 2000);   // default values
        }

        /// <summary>
        /// Each try creates a fresh out-of-process site and asks it for the IRefetch object by
        /// interface GUID. It then caches the configuration, partition list and snapshot list
        /// before setting the ready event. A not-installed error ends the loop at once with
        /// RefetNetExceptionNotInstalled; every other failure is logged at debug level and retried.
        /// Example: tries 3 and sleep 500 give three attempts and about 1.5 s of sleeping before
        /// RefetNetExceptionInitRefetClassIterationExceeded.
        /// </summary>
        public void InitRefetClass(int tries, int sleepBetweenTries)
        {
            int currentTry = 0;
            // TryEnter rather than lock, so a caller stuck behind a long rebuild gets a
            // TimeoutException after 120 s.
            if (!Monitor.TryEnter(InitRefetClassLock, TimeSpan.FromSeconds(120)))
            {
                throw new System.TimeoutException();
            }
            try
            {
                // Resetting first makes Refet and the cached getters wait while the fields below
                // are replaced.
                eventWaitHandleRefetReady.Reset();
        
                currentTry = 0;

                while (currentTry < tries)
                {
                    try
                    {
                        outProcSite = new OutProcComSiteClass();
                        Guid refetGuid = typeof(IRefetch).GUID;
                        _refet = (IRefetch)outProcSite.GetComObject(ref refetGuid);
                        globalConfiguration = _refet.Configuration;
                        partitionsInfo = new PartitionInfoList(_refet.PartInfo);
                        snapshotsInfo = new SnapshotList(_refet.RecoveryPoint);
                        // Set only after all three caches are filled, so readers released by it
                        // see the new configuration and both lists.
                        eventWaitHandleRefetReady.Set();
                        log.DebugFormat("Refet ready({0})...", currentTry);
                        return;
                    }
                    catch (COMException comException)
                    {
                        log.Debug(comException);
                        int refetError = SmartRecoveryNet.RefetErrorsDictionary.CRefetErrorValueToInt(comException);
                        log.DebugFormat("refetError = {0}", refetError);
                        log.DebugFormat("(int) RefetErrorsDictionary.RefetErrors.E_FET_NOINSTALLRE = {0}", (int) RefetErrorsDictionary.RefetErrors.E_FET_NOINSTALLRE);
                        if (refetError == (int)RefetErrorsDictionary.RefetErrors.E_FET_NOINSTALLRE)
                        {
                            log.Debug(RefetErrorsDictionary.GetRefetErrorString(comException));
                            // Thrown from inside the loop while currentTry is below tries, so the
                            // outer finally releases the lock without replacing this exception.
                            throw new RefetNetExceptionNotInstalled();
                        }
                        if (comException.ErrorCode == RPC_ERROR_CODE)
                        {
                            log.Debug(comException);
                        }
                    }
                    catch (InvalidCastException castException)
                    {
                        log.Debug(castException);
                    }
                    catch (ArgumentException argumentException)
                    {
                        log.Debug(argumentException);
                    }
                    catch (Exception otherException)
                    {
                        log.Debug(otherException);
                    }
                    finally
                    {
                        // This finally also runs on the successful return, so even a successful
                        // attempt sleeps sleepBetweenTries before returning.
                        Thread.Sleep(sleepBetweenTries);
                    }
                    currentTry++;
                }

            }
            catch (Exception exception)
            {
                log.Error(exception);
                throw;
            }
            finally
            {
                Monitor.Exit(InitRefetClassLock);
                // currentTry reaches tries only when the loop ran out, so this throws only after
                // every attempt failed, and only once the lock is released.
                if (currentTry >= tries)
                    throw new RefetNetExceptionInitRefetClassIterationExceeded();
            }
        }

        #endregion

        /// <summary>
        /// Stops the product service (DisplayName from the uninstall key plus " Service") and
        /// OutProcSite through sc.exe, then runs the tray program with /stop. After 2 s it runs the
        /// tray program again without arguments and waits up to 12 s. One Process object is reused;
        /// each Start launches a new process from the current StartInfo, and the hidden window
        /// style applies to every launch.
        /// </summary>
        public static void BeforeStratUsingRefet()
        {
            Process process = new Process();
            process.StartInfo.FileName = string.Format("{0}\\{1}", Environment.SystemDirectory, "sc.exe");
            process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

            // SmartRecovery Service
            process.StartInfo.Arguments = string.Format("{0} \"{1} {2}\"", "stop", GetUninstallRegistryValue("DisplayName"), "Service");
            process.Start();
            process.WaitForExit();
            // SmartRecovery OutProcSite

            process.StartInfo.Arguments = string.Format("{0} {1}", "stop", "\"OutProcSite\"");
            process.Start();
            process.WaitForExit();

            // end tray
            process.StartInfo.FileName = string.Format("{0}\\{1}", GetUninstallRegistryValue("InstallLocation"), "\\yistart.exe");
            process.StartInfo.Arguments = "/stop";
            process.Start();
            process.WaitForExit();

            Thread.Sleep(2000);
            process.StartInfo.Arguments = "";       /* meaning start */
            process.Start();
            process.WaitForExit(12000);
            process.Dispose();
        }

        /// <summary>
        /// Reverses BeforeStratUsingRefet: stops the tray program, waiting at most 2 s, then starts
        /// the product service and OutProcSite through sc.exe. The hidden window style is set only
        /// after the tray launch, so it applies just to the two sc.exe runs.
        /// </summary>
        public static void AfterUsingRefet()
        {
            Process process = new Process();
            process.StartInfo.FileName = string.Format("{0}\\{1}", GetUninstallRegistryValue("InstallLocation"), "\\yistart.exe");
            process.StartInfo.Arguments = "/stop";
            process.Start();
            process.WaitForExit(2000);

            process.StartInfo.FileName = string.Format("{0}\\{1}", Environment.SystemDirectory, "sc.exe");
            process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            
            // SmartRecovery Service
            process.StartInfo.Arguments = string.Format("{0} \"{1} {2}\"", "start", GetUninstallRegistryValue("DisplayName"), "Service");
            process.Start();
            process.WaitForExit();

            // SmartRecovery OutProcSite
            process.StartInfo.Arguments = string.Format("{0} {1}", "start", "\"OutProcSite\"");
            process.Start();
            process.WaitForExit();
            process.Dispose();
        }

        /// <summary>
        /// Attempt to get ProgramFilesx86 folder (different for each OS)
        /// </summary>
        /// <returns>Returns the ProgramFilesx86 folder if this is a 64 bit OS; otherwise, returns Program Files</returns>
        private static string ProgramFilesx86()
        {
            // Counts as 32-bit when PROCESSOR_ARCHITECTURE is unset or empty, or its first three
            // characters equal "x86" ignoring case; "AMD64" gives false and so ProgramFiles(x86).
            bool is32Bit = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE")) ||
                           String.Compare(
                               Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE"),
                               0, "x86", 0, 3, true) == 0;
            if (!is32Bit)
            {
                log.Debug("ProgramFilesx86 -> " + Environment.GetEnvironmentVariable("ProgramFiles(x86)"));
                return Environment.GetEnvironmentVariable("ProgramFiles(x86)");
            }
            else
            {
                log.Debug("ProgramFilesx86 -> " + Environment.GetEnvironmentVariable("ProgramFiles"));
                return Environment.GetEnvironmentVariable("ProgramFiles");
            }
        }

        #region Login Methods

        /// <summary>
        /// Attempt to login using given password
        /// </summary>
        /// <param name="password"></param>
        public void Login(string password)
        {
            try
            {
                // Any failure, including RefetNetExceptionWrongPassword, passes unchanged through
                // the catch below.
                if (!Refet.CheckPassword(password)) throw new RefetNetExceptionWrongPassword();
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion


        #region Refet Methods

        /// <summary>
        /// The date and name overloads resolve the key first; a name that matches no point raises
        /// RefetNetExceptionSnapshotNotFound and nothing is deleted.
        /// </summary>
        public void Delete(DateTime closesDate, bool bRestart)
        {
            Delete(GetSnapshotKeyByClosestDate(closesDate), bRestart);
        }

        public void Delete(string rpName, bool bRestart)
        {
            Delete(GetSnapshotKeyByName(rpName), bRestart);
        }


        public void Delete(int reKey, bool bRestart)
        {
            Refet.Delete(reKey, bRestart);
        }

        /// <summary>
        /// Symbolic targets that the Restore and Uninstall overloads taking this enum turn into
        /// keys.
        /// </summary>
        public enum RestoreSpecialKeys
        {
            ToBaseline = 0,
            ToCurrent = 1,
            ToLatest = 2,
        }

        public void Restore(int reKey, bool bRestart)
        {
            Refet.Recover(reKey, bRestart);
        }

        /// <summary>
        /// ToBaseline maps to key 0 and ToCurrent to -1. ToLatest maps to Count - 1 of the live
        /// recovery point list, so with three points it restores key 2. Any other value does
        /// nothing.
        /// </summary>
        public void Restore(RestoreSpecialKeys reRestoreSpecialKey, bool bRestart)
        {
            if (reRestoreSpecialKey == RestoreSpecialKeys.ToBaseline)
            {
                Restore((int)REFRPKEY.REFRPKEY_BASERP, bRestart);
            }
            else if (reRestoreSpecialKey == RestoreSpecialKeys.ToLatest)
            {
                Restore(Refet.RecoveryPoint.Count - 1, bRestart);
            }
            else if (reRestoreSpecialKey == RestoreSpecialKeys.ToCurrent)
            {
                Restore((int)REFRPKEY.REFRPKEY_ANYBODY, bRestart);
            }
        }

        public void Restore(string rpName, bool bRestart)
        {
            Restore(GetSnapshotKeyByName(rpName), bRestart);
        }

        /// <summary>
        /// Picks the nearest-dated point in the cached SnapshotsInfo; ties are settled as in
        /// GetSnapshotKeyByClosestDate.
        /// </summary>
        public void Restore(DateTime closesDate, bool bRestart)
        {
            Restore(GetSnapshotKeyByClosestDate(closesDate), bRestart);
        }

        /// <summary>
        /// Edu products save into key 1, the slot after the baseline; other products pass -1
        /// (REFRPKEY_ANYBODY).
        /// </summary>
        public void TakeSnapshot(string name, string description, bool bRestart)
        {
            var productType = GetProductType();

            var reKey = (int)REFRPKEY.REFRPKEY_ANYBODY;
            if (productType == ProductType.Edu)
            {
                reKey = (int) REFRPKEY.REFRPKEY_BASERP + 1;
            }

            Refet.Save(REF_ACTION.REF_ACTION_NEW, name, description, reKey, bRestart);
        }

        /// <summary>
        /// Builds the numeric option passed to SaveEx from the flags; bRestart adds 1 only when
        /// bSaveOnSubsystem is true.
        /// </summary>
        public void TakeSnapshotEx(string name, string description, bool bSaveOnSubsystem = false, bool bLock = false, bool bRestart = false)
        {
            var productType = GetProductType();

            var reKey = (int)REFRPKEY.REFRPKEY_ANYBODY;
            uint option = 0;

            // Starts at 8 when saving on the subsystem, otherwise 24.
            option += (uint)(bSaveOnSubsystem ? 8 : 24);
            //Phase 2 : Keeps the dumb way to know if there is already a latest partition to overwrite.
            if (productType == ProductType.Edu && Refet.RecoveryPoint.Count - 1 == (int)REFRPKEY.REFRPKEY_BASERP + 1)
            {
                // An Edu product with exactly two points (latest key 1) overwrites key 1 and
                // removes 8. Example: not on the subsystem, no lock gives 24 - 8 + 6 = 22 with key
                // 1; on the subsystem with restart on a Pro product gives 8 + 1 + 6 = 15 with key
                // -1.
                reKey = (int)REFRPKEY.REFRPKEY_BASERP + 1;
                option -= 8;
            }
            if (bSaveOnSubsystem)
            {
                if (bRestart)
                    option += 1;
            }
            // bLock adds 512 whatever the other flags; with the default arguments on a non-Edu
            // product the option is 24 + 6 = 30.
            if (bLock)
                option += 512;
            option += 6;
            Refet.SaveEx(REF_ACTION.REF_ACTION_NEW, name, description, reKey, option);
        }

        /// <summary>
        /// If no point is named "First Setup" (RefetNetExceptionSnapshotNotFound), the update is
        /// tried once more under "First Setup-Acti". Any other exception leaves at once.
        /// </summary>
        public void UpdateBaseline(bool bRestart)
        {
            try
            {
                // The returned key is discarded; the call only decides, through
                // RefetNetExceptionSnapshotNotFound, which name gets saved.
                GetSnapshotKeyByName(BASELINE_NAME);
                // Passes -1 as the key, not the key just found.
                Refet.Save(REF_ACTION.REF_ACTION_UPDATE, BASELINE_NAME, "", (int)REFRPKEY.REFRPKEY_ANYBODY, bRestart);
            }
            catch (RefetNetExceptionSnapshotNotFound)
            {
                try
                {
                    Refet.Save(REF_ACTION.REF_ACTION_UPDATE, BASELINE_NAME_ACTI, "", (int)REFRPKEY.REFRPKEY_ANYBODY, bRestart);
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
        }

        /// <summary>
        /// Uses the engine's current recovery point as the key for the update.
        /// </summary>
        public void ResetBaseline(bool bRestart)
        {
            ResetBaseline(GetCurrentSnapshotKey(), bRestart);
        }

        /// <summary>
        /// Every ResetBaseline overload ends here; the point at reKey is updated under the name
        /// "First Setup", never the "-Acti" name.
        /// </summary>
        public void ResetBaseline(int reKey, bool bRestart)
        {
            Refet.Save(REF_ACTION.REF_ACTION_UPDATE, BASELINE_NAME, "", reKey, bRestart);
        }

        public void ResetBaseline(string rpName, bool bRestart)
        {
            ResetBaseline(GetSnapshotKeyByName(rpName), bRestart);
        }

        public void ResetBaseline(DateTime closesDate, bool bRestart)
        {
            ResetBaseline(GetSnapshotKeyByClosestDate(closesDate), bRestart);
        }

        public void ChangePass(string newPassword)
        {
            try
            {
                Refet.Configuration.Password = newPassword;
            }
            catch (COMException exception)
            {
                // On an RPC error the connection is rebuilt and the password set again on it.
                // Other COM errors are rethrown.
                if (exception.ErrorCode == RefetNet.RPC_ERROR_CODE)
                {
                    InitRefetClass();
                    System.Diagnostics.Debug.WriteLine("RPC Error");
                    Refet.Configuration.Password = newPassword;
                }
                else
                {
                    throw exception;
                }
            }
        }

        /// <summary>
        /// Validation happens before any change: AUTO without reAutoType throws and leaves the mode
        /// untouched. After SetRemode, the auto parameters are set only for AUTO or AUTO_CLEAR, and
        /// only when reAutoType has a value, so AUTO_CLEAR with null just changes the mode. nDays,
        /// nTimeHour and nTimeMinutes are passed on unchecked.
        /// </summary>
        public void Schedule(REF_CONF_RM scheduleMode, ReAutoType? reAutoType, int nDays, int nTimeHour,
                             int nTimeMinutes)
        {
            if (scheduleMode == REF_CONF_RM.REF_CONF_RM_AUTO)
            {
                if (!reAutoType.HasValue)
                    throw new RefetNetExceptionInvalidNullReAutoType();
            }

            Refet.Configuration.SetRemode(scheduleMode);

            if ( ( scheduleMode == REF_CONF_RM.REF_CONF_RM_AUTO ) || ( scheduleMode == REF_CONF_RM.REF_CONF_RM_AUTO_CLEAR ) )
            {
                if (reAutoType.HasValue)
                {
                    Refet.Configuration.SetAutoParam(reAutoType.Value, nDays, nTimeHour, nTimeMinutes);
                }
            }
        }

        /// <summary>
        /// Passes null, so calling this with REF_CONF_RM_AUTO throws
        /// RefetNetExceptionInvalidNullReAutoType.
        /// </summary>
        public void Schedule(REF_CONF_RM scheduleMode)
        {
            Schedule(scheduleMode, null, 0, 0, 0);
        }

        /// <summary>
        /// orgName is rejected only when exactly empty, so whitespace or null passes. serialCode is
        /// trimmed before its check, and a null serialCode makes Trim throw NullReferenceException.
        /// </summary>
        public void Register(string orgName, string serialCode)
        {
            if (orgName == "") throw new RefetNetExceptionEmptyOrganizationName();
            if (serialCode.Trim() == "") throw new RefetNetExceptionEmptySerialCode();

            Refet.Register(orgName, serialCode);
        }

        public void Uninstall(int reKey, bool bRestart)
        {
            Refet.Uninstall(reKey, bRestart);
        }

        /// <summary>
        /// Same key mapping as Restore with RestoreSpecialKeys: 0, Count - 1 of the live list, or
        /// -1.
        /// </summary>
        public void Uninstall(RestoreSpecialKeys reRestoreSpecialKey, bool bRestart)
        {
            switch (reRestoreSpecialKey)
            {
                case RestoreSpecialKeys.ToBaseline:
                    Uninstall((int)REFRPKEY.REFRPKEY_BASERP, bRestart);
                    break;
                case RestoreSpecialKeys.ToLatest:
                    Uninstall(Refet.RecoveryPoint.Count - 1, bRestart);
                    break;
                case RestoreSpecialKeys.ToCurrent:
                    // Values outside the enum do nothing.
                    Uninstall((int)REFRPKEY.REFRPKEY_ANYBODY, bRestart);
                    break;
                default:
                    break;
            }
        }

        public void Uninstall(string rpName, bool bRestart)
        {
            Uninstall(GetSnapshotKeyByName(rpName), bRestart);
        }

        public void Uninstall(DateTime closesDate, bool bRestart)
        {
            Uninstall(GetSnapshotKeyByClosestDate(closesDate), bRestart);
        }


        #endregion

        /// <summary>
        /// Only the int overload refreshes SnapshotsInfo; the name and date overloads rename
        /// through the engine and leave the cached list as it was.
        /// </summary>
        public void RenameSnapshotName(string rpOldName, string rpNewName)
        {
            Refet.RecoveryPoint.SetName(GetSnapshotKeyByName(rpOldName), rpNewName);
        }

        public void RenameSnapshotName(int reKey, string rpNewName)
        {
            Refet.RecoveryPoint.SetName(reKey, rpNewName);
            SnapshotsInfo.Refresh();
        }

        public void RenameSnapshotName(DateTime closesDate, string rpNewName)
        {
            Refet.RecoveryPoint.SetName(GetSnapshotKeyByClosestDate(closesDate), rpNewName);
        }

        /// <summary>
        /// Asks the engine's live list, not the cached SnapshotsInfo. The COM error code below and
        /// a returned -1 both become RefetNetExceptionSnapshotNotFound; the first also carries the
        /// name and the original exception.
        /// </summary>
        public int GetSnapshotKeyByName(string rpName)
        {
            int reKey = 0;
            try
            {
                reKey = Refet.RecoveryPoint.Find(rpName);
            }
            catch (COMException exception)
            {
                log.Debug("Error code: " + exception.ErrorCode);
                if (exception.ErrorCode == unchecked((int)0x80004005))
                {
                    throw new RefetNetExceptionSnapshotNotFound(exception, rpName);
                }
                else
                    throw;
            }

            if (reKey == -1)
                throw new RefetNetExceptionSnapshotNotFound();

            return reKey;
        }

        /// <summary>
        /// Scans the cached SnapshotsInfo from its first element, and the strict &lt; keeps the
        /// earlier point on a tie. Example: searching 10:00 with points at 09:00 (key 0) and 11:00
        /// (key 1) gives key 0. An empty list makes SnapshotsInfo[0] throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public int GetSnapshotKeyByClosestDate(DateTime date)
        {
            long closestTickDiff = Math.Abs(date.Ticks - SnapshotsInfo[0].Date.Ticks);
            long currentTickDiff;
            int closestReKey = SnapshotsInfo[0].Key;

            foreach (var snapshot in SnapshotsInfo)
            {
                currentTickDiff = Math.Abs(date.Ticks - snapshot.Date.Ticks);
                if (currentTickDiff < closestTickDiff)
                {
                    closestTickDiff = currentTickDiff;
                    closestReKey = snapshot.Key;
                }
            }
            return closestReKey;
        }

        public int GetCurrentSnapshotKey()
        {
            return Refet.RecoveryPoint.CurrentRp;
        }

        /// <summary>
        /// Returns the point in the cached list dated nearest to the current local time, with the
        /// same tie rule.
        /// </summary>
        public int GetLatestSnapshotKey()
        {
            return GetSnapshotKeyByClosestDate(System.DateTime.Now);
        }

        #region SmartRecovery Registry

        #region Registry

        /// <summary>
        /// On a 64-bit OS looks under Wow6432Node. Tries six product GUID subkeys in a fixed order
        /// and returns the first that opens, or null; the caller owns the returned key and disposes
        /// it.
        /// </summary>
        private static RegistryKey GetUninstallRegistryKey()
        {
            RegistryKey item = null;

            var softwarePath = Environment.Is64BitOperatingSystem ? @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\" : @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";

            item = Registry.LocalMachine.OpenSubKey(softwarePath + ORG_SETUP_LTE_GUID);
            if (item != null) return item;

            item = Registry.LocalMachine.OpenSubKey(softwarePath + ORG_SETUP_EDU_GUID);
            if (item != null) return item;

            item = Registry.LocalMachine.OpenSubKey(softwarePath + ORG_SETUP_PRM_GUID);
            if (item != null) return item;

            item = Registry.LocalMachine.OpenSubKey(softwarePath + @"{B3985F70-8BE5-4158-A215-0A5D15EBA01A}");
            if (item != null) return item;

            item = Registry.LocalMachine.OpenSubKey(softwarePath + @"{05723B33-E4E2-4480-838A-26273A3E6A38}");
            if (item != null) return item;

            item = Registry.LocalMachine.OpenSubKey(softwarePath + @"{642A6DBF-F1E5-4944-977B-4B27604F71EA}");
            if (item != null) return item;

            return null;
        }

        /// <summary>
        /// Null when no key is found or the value is absent; any exception, such as a non-string
        /// value failing the cast, is logged and also gives null.
        /// </summary>
        public static string GetUninstallRegistryValue(string valueName)
        {
            try
            {
                using (RegistryKey item = GetUninstallRegistryKey())
                {
                    if (item != null) return (string)item.GetValue(valueName);
                    return null;
                }
            }
            catch (Exception exception)
            {
                log.Error(exception);
                return null;
            }
        }

        /// <summary>
        /// For unregistered trials, RegisterInfo is split on "in " and "days" and piece 1 is
        /// parsed, so a text ending "... in 12 days" yields " 12 ", which Convert.ToInt16 reads as
        /// 12. Other trial states give 0; any failure, such as a missing piece, is logged and gives
        /// -1.
        /// </summary>
        public int GetTrialRemainDays()
        {
            try
            {
                if (RefetNet.Instance.Trial == REF_TRIAL.REF_TRIAL_UNREGISTERED)
                {
                    string[] splitRegInfo = RefetNet.Instance.RegisterInfo.Split(new[] {"in ", "days"}, StringSplitOptions.None);
                    return Convert.ToInt16(splitRegInfo[1]);
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception exception)
            {
                log.Error(exception);
                return -1;
            }
        }

        /// <summary>
        /// Indexes into the pieces made by SplitRegistrationData; if each line has the form
        /// label:value, the pieces alternate label and value, so 1, 3 and 5 are the values of the
        /// first three lines.
        /// </summary>
        private enum RegisterStringData
        {
            NumOfLicenses = 1,
            OrgName = 3,
            LicenseStartDate = 5,
        }

        public string GetRegisterOrgName()
        {
            return SplitRegistrationData(RegisterStringData.OrgName);
        }

        public int GetRegisterNumOfLicenses()
        {
            // An empty string from a failed split makes Convert.ToInt32 throw FormatException.
            return Convert.ToInt32(SplitRegistrationData(RegisterStringData.NumOfLicenses));
        }

        public string GetRegisterLicenseStartDate()
        {
            // TrimStart removes leading whitespace, such as a space after the colon.
            return SplitRegistrationData(RegisterStringData.LicenseStartDate).TrimStart();
        }

        /// <summary>
        /// Reads RegisterInfo only for legal registrations; other states raise
        /// RefetNetExceptionNotRegistered, which the catch passes on. Any other failure, such as an
        /// index past the last piece, is logged and returns an empty string.
        /// </summary>
        private string SplitRegistrationData(RegisterStringData registerStringData)
        {
            try
            {
                if (RefetNet.Instance.Trial == REF_TRIAL.REF_TRIAL_LEGAL)
                {
                    string[] splitRegInfo = RefetNet.Instance.RegisterInfo.Split(new[] { "\r\n", ":" }, StringSplitOptions.None);
                    return splitRegInfo[(int)registerStringData];
                }
                else
                {
                    throw new RefetNetExceptionNotRegistered();
                }
            }
            catch (Exception exception)
            {
                if (exception is RefetNetExceptionNotRegistered) throw exception;
                log.Error(exception);
                return "";
            }
        }

        /// <summary>
        /// A COMException becomes a plain Exception with the dictionary's message and the original
        /// as inner exception; anything else, or a failed lookup, returns the argument unchanged.
        /// </summary>
        public static Exception ToRefetException(Exception exception)
        {
            try
            {
                log.Debug("Convertiong to Refet exception: " + exception);
                if (exception is COMException)
                {
                    string refetError =
                        SmartRecoveryNet.RefetErrorsDictionary.GetRefetErrorString((COMException)exception);
                    return new Exception(refetError, exception);
                }
            }
            catch (Exception whateverException)
            {
                log.Error(whateverException);
            }
            return exception;
        }

        /// <summary>
        /// Reads MaxRpCount up to three times, each through Refet with its wait and probe: 1 gives
        /// Lte, 2 Edu, more than 2 Pro, and 0 or less Unknown.
        /// </summary>
        public ProductType GetProductType()
        {
            try
            {
                if (RefetNet.Instance.Refet.Configuration.MaxRpCount == 1)
                    return ProductType.Lte;
                if (RefetNet.Instance.Refet.Configuration.MaxRpCount == 2)
                    return ProductType.Edu;
                if (RefetNet.Instance.Refet.Configuration.MaxRpCount > 2)
                    return ProductType.Pro;
                return ProductType.Unknown;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string GetProductTypeString()
        {
            return GetProductType().ToString();
        }

        /// <summary>
        /// True only when an uninstall key opens and holds a ProductGuid value; registry errors are
        /// logged and give false.
        /// </summary>
        public static bool IsInstalled()
        {
            try
            {
                using (RegistryKey item = GetUninstallRegistryKey())
                    return (item != null && item.GetValue("ProductGuid") != null);
            }
            catch (Exception exception)
            {
                log.Error(exception);
                return false;
            }
        }

        #endregion

        /// <summary>
        /// 0 is the baseline point; -1 is passed where no specific point is named.
        /// </summary>
        private enum REFRPKEY
        {
            REFRPKEY_BASERP = 0,
            REFRPKEY_ANYBODY = -1
        }
    }

    #endregion
}
