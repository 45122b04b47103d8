// Stand-in for the recovery module (a Windows disk-restore driver and service, which can't run
// here). It keeps no disk: all its state lives in one file, recovery-module.xml in the stand-ins'
// folder (environment variable SMARTRECOVERY_STUBS, default <temp>/SmartRecoveryStubs), so that each
// run of a program sees what the runs before it did. First use: installed, baseline key 0
// "First Setup", manual restore, empty admin password, trial started. Errors are COMExceptions whose
// low 16 bits are the module's error codes. The licence side stays unregistered: Register always
// refuses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using Refetched;

namespace OUTPROCSITELib
{
    public class RecoveryPointState
    {
        public int Key;
        public string Name;
        public string Detail;
        public DateTime Date;
    }

    public class RecoveryModuleState
    {
        public bool Installed;
        public string Password;
        public REF_CONF_RM Remode;
        public ReAutoType AutoType;
        public int AutoDays, AutoHour, AutoMinutes;
        public int WarningScale;
        public DateTime TrialStart;
        public int CurrentRp;
        public List<RecoveryPointState> Points;

        private const int E_FET_NOINSTALLRE = 0x1004;
        private const int E_FET_NOTEXSITLEVEL = 0x1116;
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(RecoveryModuleState));

        private static string FilePath
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("SMARTRECOVERY_STUBS")
                    ?? Path.Combine(Path.GetTempPath(), "SmartRecoveryStubs");
                Directory.CreateDirectory(folder);
                return Path.Combine(folder, "recovery-module.xml");
            }
        }

        public static RecoveryModuleState Load()
        {
            if (!File.Exists(FilePath))
            {
                var first = new RecoveryModuleState
                {
                    Installed = true,
                    Password = "",
                    Remode = REF_CONF_RM.REF_CONF_RM_MANUAL,
                    TrialStart = DateTime.Now,
                    Points = new List<RecoveryPointState> { new RecoveryPointState { Key = 0, Name = "First Setup", Detail = "", Date = DateTime.Now } }
                };
                first.Store();
                return first;
            }
            using (var stream = File.OpenRead(FilePath))
                return (RecoveryModuleState)serializer.Deserialize(stream);
        }

        /// <summary>
        /// Loads the state, refuses when the module is not installed, applies the change and
        /// stores the state again.
        /// </summary>
        public static void Change(Action<RecoveryModuleState> change)
        {
            var state = Load();
            if (!state.Installed)
                throw Error(E_FET_NOINSTALLRE, "The recovery module is not installed.");
            change(state);
            state.Store();
        }

        private void Store()
        {
            using (var stream = File.Create(FilePath))
                serializer.Serialize(stream, this);
        }

        public RecoveryPointState Point(int key)
        {
            var point = Points.FirstOrDefault(p => p.Key == key);
            if (point == null)
                throw Error(E_FET_NOTEXSITLEVEL, "Recovery point " + key + " does not exist.");
            return point;
        }

        public static COMException Error(int code, string message)
        {
            return new COMException(message, unchecked((int)0x80040000) | code);
        }
    }

    public class RecoveryModule : IRefetch
    {
        public const int MaxRpCount = 8;
        private const int TrialDays = 30;
        private const int E_FET_NOFREELEVEL = 0x1005;
        private const int E_FET_DELETELEVEL = 0x1119;

        public Configuration Configuration { get { return new ModuleConfiguration(); } }

        public PartitionInfo PartInfo { get { return new ModulePartitions(); } }

        public RePoint RecoveryPoint { get { return new ModulePoints(); } }

        public REF_STATE State
        {
            get { return RecoveryModuleState.Load().Installed ? REF_STATE.REF_S_DONE : REF_STATE.REF_S_NOINSTALL; }
        }

        public REF_TRIAL Trial { get { return REF_TRIAL.REF_TRIAL_UNREGISTERED; } }

        public string RegisterInfo
        {
            get
            {
                int used = (int)(DateTime.Now - RecoveryModuleState.Load().TrialStart).TotalDays;
                return string.Format("Unregistered trial version: it expires in {0} days.\r\n", Math.Max(0, TrialDays - used));
            }
        }

        public string VersionInfo { get { return GetType().Assembly.GetName().Version.ToString(); } }

        public bool CheckPassword(string bstrPassword)
        {
            return RecoveryModuleState.Load().Password == bstrPassword;
        }

        public void Register(string bstrOrgName, string bstrSerialCode)
        {
            throw new COMException("The licence server refused the registration.", unchecked((int)0x80070005));
        }

        public void Uninstall(int nKey, bool bRestart)
        {
            RecoveryModuleState.Change(s =>
            {
                if (nKey != -1)
                    s.CurrentRp = s.Point(nKey).Key;
                s.Installed = false;
            });
        }

        public void Delete(int nKey, bool bRestart)
        {
            RecoveryModuleState.Change(s =>
            {
                if (nKey == 0)
                    throw RecoveryModuleState.Error(E_FET_DELETELEVEL, "The baseline can't be deleted.");
                s.Points.Remove(s.Point(nKey));
                if (s.CurrentRp == nKey)
                    s.CurrentRp = 0;
            });
        }

        public void Recover(int nKey, bool bRestart)
        {
            RecoveryModuleState.Change(s =>
            {
                if (nKey != -1)
                    s.CurrentRp = s.Point(nKey).Key;
            });
        }

        public void Save(REF_ACTION action, string bstrName, string bstrDetail, int nKey, bool bRestart)
        {
            RecoveryModuleState.Change(s =>
            {
                if (action == REF_ACTION.REF_ACTION_UPDATE)
                {
                    if (nKey != -1)
                        s.Point(nKey);
                    var baseline = s.Point(0);
                    baseline.Name = bstrName;
                    baseline.Detail = bstrDetail;
                    baseline.Date = DateTime.Now;
                    s.CurrentRp = 0;
                    return;
                }
                var point = s.Points.FirstOrDefault(p => p.Key == nKey && nKey != -1);
                if (point == null)
                {
                    if (s.Points.Count >= MaxRpCount)
                        throw RecoveryModuleState.Error(E_FET_NOFREELEVEL, "No free recovery point.");
                    point = new RecoveryPointState { Key = nKey != -1 ? nKey : s.Points.Max(p => p.Key) + 1 };
                    s.Points.Add(point);
                    s.Points.Sort((a, b) => a.Key.CompareTo(b.Key));
                }
                point.Name = bstrName;
                point.Detail = bstrDetail;
                point.Date = DateTime.Now;
                s.CurrentRp = point.Key;
            });
        }

        public void SaveEx(REF_ACTION action, string bstrName, string bstrDetail, int nKey, uint nOption)
        {
            Save(action, bstrName, bstrDetail, nKey, false);
        }
    }

    public class ModuleConfiguration : Configuration
    {
        private const int E_FET_PASSWORDTOOLENGTH = 0x1121;

        public int MaxRpCount { get { return RecoveryModule.MaxRpCount; } }

        public string Password
        {
            set
            {
                if (value.Length > 8)
                    throw RecoveryModuleState.Error(E_FET_PASSWORDTOOLENGTH, "The password is over 8 characters.");
                RecoveryModuleState.Change(s => s.Password = value);
            }
        }

        public REF_CONF_RM Remode { get { return RecoveryModuleState.Load().Remode; } }

        public int ProtectAreaWarningScale
        {
            get { return RecoveryModuleState.Load().WarningScale; }
            set
            {
                if (value < 0 || value > 99)
                    throw new COMException("The warning scale must be 0 to 99.", unchecked((int)0x8007000D));
                RecoveryModuleState.Change(s => s.WarningScale = value);
            }
        }

        public void SetRemode(REF_CONF_RM mode, object vDays)
        {
            RecoveryModuleState.Change(s => s.Remode = mode);
        }

        public void SetAutoParam(ReAutoType type, int nDays, int nTimeHour, int nTimeMinutes)
        {
            RecoveryModuleState.Change(s =>
            {
                s.AutoType = type;
                s.AutoDays = nDays;
                s.AutoHour = nTimeHour;
                s.AutoMinutes = nTimeMinutes;
            });
        }

        public int GetAutoParam(out ReAutoType ptype, out int pnDays, out int pnTimeHour) { throw new NotImplementedException(); }

        public void AddDosKey(int nFunction, bool vbCheckPwd, int nKey, int nStateKey) { throw new NotImplementedException(); }

        public void DelDosKey(int nIndex) { throw new NotImplementedException(); }

        public void GetDosKey(int nIndex, out int pFunction, out int pKey, out int pStateKey, out bool pCheckPwd) { throw new NotImplementedException(); }
    }

    /// <summary>
    /// The partition table of this machine's fixed drives; the module protects all of them.
    /// </summary>
    public class ModulePartitions : PartitionInfo
    {
        private DriveInfo[] drives;

        public ModulePartitions()
        {
            Refresh();
        }

        public void Refresh()
        {
            drives = DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Fixed && d.IsReady).ToArray();
        }

        public int Count { get { return drives.Length; } }

        public string get_Drive(int nIndex) { return drives[nIndex].Name; }

        public string get_Volume(int nIndex) { return drives[nIndex].VolumeLabel; }

        public string get_Fs(int nIndex) { return drives[nIndex].DriveFormat; }

        public double get_TotalCapacity(int nIndex) { return drives[nIndex].TotalSize; }

        public double get_UsedCapacity(int nIndex) { return drives[nIndex].TotalSize - drives[nIndex].TotalFreeSpace; }

        public bool get_Protected(int nIndex) { return true; }
    }

    public class ModulePoints : RePoint
    {
        public int Count { get { return RecoveryModuleState.Load().Points.Count; } }

        public REF_REPOINT this[int nIndex]
        {
            get { return new REF_REPOINT { key = RecoveryModuleState.Load().Points[nIndex].Key }; }
        }

        public int CurrentRp { get { return RecoveryModuleState.Load().CurrentRp; } }

        public string QueryName(int nKey) { return RecoveryModuleState.Load().Point(nKey).Name; }

        public string QueryDetail(int nKey) { return RecoveryModuleState.Load().Point(nKey).Detail; }

        public string QueryDate(int nKey) { return RecoveryModuleState.Load().Point(nKey).Date.ToString(); }

        public void SetName(int nKey, string bstrName)
        {
            RecoveryModuleState.Change(s => s.Point(nKey).Name = bstrName);
        }

        public int Find(string bstrName)
        {
            var point = RecoveryModuleState.Load().Points.FirstOrDefault(p => p.Name == bstrName);
            if (point == null)
                throw new COMException("No recovery point named " + bstrName, unchecked((int)0x80004005));
            return point.Key;
        }
    }
}
