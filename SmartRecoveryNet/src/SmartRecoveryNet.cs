/*
 * Wraps partition rows from an external Refetched.PartitionInfo source as managed objects, and
 * turns error codes from the same module into readable messages. PartitionInfoList keeps the
 * source and, at construction and on each Refersh call, empties itself, asks the source to
 * refresh, then copies each indexed row into a new PartitionInfo. The copies do not follow later
 * changes in the source until Refersh runs again. RefetErrorsDictionary masks a COMException's
 * ErrorCode to its low 16 bits, casts the result to RefetErrors and looks it up in a static
 * message table, with a generic text as the fallback.
 */
using System.Collections.Generic;
using System.Linq;
using Refetched;
using log4net;
using System.Runtime.InteropServices;


namespace SmartRecoveryNet
{
    /// <summary>
    /// Used for C# representation of one partition row in reco partition info
    /// </summary>
    public class PartitionInfo
    {
        /// <summary>
        /// The fields hold values fixed when the object is built; only _volume can change later,
        /// through the Volume setter.
        /// </summary>
        string _drive;
        string _fs;
        bool _protected;
        double _totalCpacity;
        double _usedCpacuty;
        string _volume;

        /// <summary>
        /// Construct PartitionInfo from given parameters
        /// </summary>
        public PartitionInfo(string drive, string fs, bool @protected, double totalCpacity, double usedCpacuty, string volume)
        {
            // The values are stored as given, with no checks, so null strings or a used capacity
            // larger than the total are kept unchanged.
            _drive = drive;
            _volume = volume;
            _usedCpacuty = usedCpacuty;
            _totalCpacity = totalCpacity;
            _protected = @protected;
            _fs = fs;
        }

        /// <summary>
        /// Contruct PartitionInfo from given row and index in RefetLib partition
        /// </summary>
        public PartitionInfo(Refetched.PartitionInfo refPartitionInfo, int index)
        {
            // Reads row index through the source's per-index accessors, so index must be valid for
            // the source's current rows. The values are a snapshot taken at this moment.
            this._drive = refPartitionInfo.get_Drive(index);
            this._fs = refPartitionInfo.get_Fs(index);
            this._protected = refPartitionInfo.get_Protected(index);
            this._totalCpacity = refPartitionInfo.get_TotalCapacity(index);
            this._usedCpacuty = refPartitionInfo.get_UsedCapacity(index);
            this._volume = refPartitionInfo.get_Volume(index);
        }

        public string Drive
        {
            get { return _drive; }
        }

        public string Fs
        {
            get { return _fs; }
        }

        public bool Protected
        {
            get { return _protected; }
        }

        public double TotalCpacity
        {
            get { return _totalCpacity; }
        }

        public double UsedCpacuty
        {
            get { return _usedCpacuty; }
        }

        /// <summary>
        /// Volume is the only writable property. The setter changes only this object's copy and
        /// writes nothing back to the source row.
        /// </summary>
        public string Volume
        {
            get { return _volume; }
            set
            {
                _volume = value;
            }
        }


    }
    /// <summary>
    /// List holding PartitionInfo rows mirroring the ones in ref-fets module.
    /// </summary>
    public class PartitionInfoList : List<PartitionInfo>
    {
        /// <summary>
        /// Kept so that Refersh can read the same source again; it is set only in the constructor.
        /// </summary>
        Refetched.PartitionInfo _refPartitionInfo;

        /// <summary>
        /// Construct from given Refetched.PartitionInfo
        /// </summary>
        public PartitionInfoList(Refetched.PartitionInfo refPartitionInfo)
        {
            _refPartitionInfo = refPartitionInfo;
            // Filling the list here means a new list already mirrors the source, and callers do
            // not need a separate Refersh first.
            Refersh();
        }

        /// <summary>
        /// Refreshes the values from ref module.
        /// </summary>
        public void Refersh()
        {
            // Clearing first stops repeated refreshes from adding the same rows twice.
            // PartitionInfo objects that callers already hold keep their old values.
            this.Clear();
            // The source is refreshed before Count is read, so the loop bound and every row come
            // from the same refreshed state.
            _refPartitionInfo.Refresh();
            // Index i runs from 0 to Count - 1, so a source with no rows leaves the list empty.
            for (int i = 0; i < _refPartitionInfo.Count; i++)
            {
                Add(new PartitionInfo(_refPartitionInfo, i));
            }
        }
    }

    /// <summary>
    /// Maps numeric error codes from the Refetched module to fixed English messages through the
    /// enum and the static table below.
    /// </summary>
    public class RefetErrorsDictionary
    {
        /// <summary>
        /// Each value is compared with a code masked to 16 bits, so it has to fit in 0 to 0xFFFF,
        /// and all of them do. Lookup goes by value, so the order of the members does not matter.
        /// </summary>
        public enum RefetErrors : int
        {
            //recovery status
            E_FET_INSTALLMODE = 0x1001,
            E_FET_REINSTALLING = 0x1002,
            E_FET_MUTIOSINSTALLING = 0x1003,
            E_FET_NOINSTALLRE = 0x1004,
            E_FET_NOFREELEVEL = 0x1005,

            //level operation status
            E_FET_INVALIDLEVELNAME = 0x1112,
            E_FET_READLEVELINFO = 0x1113,
            E_FET_CALCDISKINFO = 0x1114,
            E_FET_INVALIDDATE = 0x1115,
            E_FET_NOTEXSITLEVEL = 0x1116,
            E_FET_FAILEDCHANGELEVELINFO = 0x1117,
            E_FET_SAVELEVEL0 = 0x1118,
            E_FET_DELETELEVEL = 0x1119,

            E_FET_EXISTLEVELNAME = 0x1120,
            E_FET_PASSWORDTOOLENGTH = 0x1121,
            E_FET_CALLINSTALLSHELLFAILED = 0x1122,
            E_FET_NOINSTALLMODE = 0x1123,
            E_FET_REPOINT_IS_LOCKED = 0x1202,
            E_FET_TRIALPERIOD_EXPIRED = 0x1301,
            E_FET_ALREADY_REGISTERD = 0x1302,
            E_FET_INVALID_FILE = 0x2,
            E_FET_INVALID_DATA = 0xd,

            // Protect folder, 
            E_FET_INVALID_DETECT_PATH = 0x1401,
            E_FET_DETECT_PATH_ROOT = 0x1402,
            E_FET_DETECT_PATH_NOTINPROTECTED = 0x1403,
            E_FET_FOLDERSYNC_EXISTTASKNAME = 0x1501,
            E_FET_FOLDERSYNC_EXISTSYNCPATH = 0x1502,
            E_FET_FOLDERSYNC_SAMETYPE = 0x1503,
            E_FET_FOLDERSYNC_ENDLESSLOOPPATH = 0x1504,

            E_FET_FOLDERSET_FOLDERLOCKED = 0x1601,
            E_FET_FOLDERSET_SPECIALFOLDER = 0x1602,
            E_FET_FOLDERSET_FOLDER_NOTINPROTECTEDAREA = 0x1603,
            E_FET_FOLDERSET_FOLDER_NOTENOUGHSPACE = 0x1604,
        }

        /// <summary>
        /// Example: an ErrorCode of 0x80041117 masks to 0x1117, which is
        /// E_FET_FAILEDCHANGELEVELINFO, and the method returns that entry's message.
        /// </summary>
        public static string GetRefetErrorString(COMException comEx)
        {
            RefetErrors error;
            // Casting an int to an enum does not check it, so an unlisted code such as 0x1234
            // still becomes a RefetErrors value. The lookup then fails, which is handled below.
            error = (RefetErrors)CRefetErrorValueToInt(comEx);
            string val;
            // When no entry matches, the fallback puts comEx.Message in brackets, so the caller
            // still sees the module's own text.
            if (refetDictionary.TryGetValue(error, out val))
            {
                return val;
            }
            else
                return string.Format("Error not recognized[{0}]",comEx.Message);
        }

        /// <summary>
        /// Convenience overload that passes the exception's ErrorCode to the integer mask below.
        /// </summary>
        public static int CRefetErrorValueToInt(COMException comEx)
        {
            return CRefetErrorValueToInt(comEx.ErrorCode);
        }

        public static int CRefetErrorValueToInt(int intEx)
        {
            // Keeps only the low 16 bits and drops the upper HRESULT bits. For example, 0x80070002
            // becomes 0x2 (E_FET_INVALID_FILE). A negative input still gives a result from 0 to
            // 65535.
            return (intEx & 0xFFFF);
        }

        /// <summary>
        /// Has one message for each of the 33 RefetErrors members, so a masked code matching any
        /// member is found. A duplicate key would throw when the type is first used. As a public
        /// static field, the table is shared by every caller of GetRefetErrorString.
        /// </summary>
        public static Dictionary<RefetErrors, string> refetDictionary = new Dictionary<RefetErrors, string>() {    { RefetErrors.E_FET_INSTALLMODE, "Currently under Install Mode. No recovery point information is available." },
                                                                                                                   { RefetErrors.E_FET_REINSTALLING, "Installing Recovery..." },
                                                                                                                   { RefetErrors.E_FET_MUTIOSINSTALLING,"Installing recovery module in multi-boot environment."},
                                                                                                                   { RefetErrors.E_FET_NOINSTALLRE, "Recovery module is not installed."},
                                                                                                                   {RefetErrors.E_FET_NOFREELEVEL, "Exceeded the maximum number of recovery points"},
                                                                                                                   {RefetErrors.E_FET_INVALIDLEVELNAME, "The new recovery point name is invalid."},
                                                                                                                   {RefetErrors.E_FET_READLEVELINFO, "failed to read level information!"},
                                                                                                                   {RefetErrors.E_FET_CALCDISKINFO, "failed to calc disk infomation!"},
                                                                                                                   {RefetErrors.E_FET_INVALIDDATE, "invalid reocvery point date!"},
                                                                                                                   {RefetErrors.E_FET_NOTEXSITLEVEL, "Recovery point doesnt exist"},
                                                                                                                   {RefetErrors.E_FET_FAILEDCHANGELEVELINFO, "faild to change recovery point name!"},
                                                                                                                   {RefetErrors.E_FET_SAVELEVEL0, "can't update primary recovery point based on primary recovery point!"},
                                                                                                                   {RefetErrors.E_FET_DELETELEVEL, "Recovery point cant be deleted"},
                                                                                                                   {RefetErrors.E_FET_EXISTLEVELNAME, "recovery point name already exists"},
                                                                                                                   {RefetErrors.E_FET_PASSWORDTOOLENGTH, "Password is too long, over 8 chars!"},
                                                                                                                   {RefetErrors.E_FET_CALLINSTALLSHELLFAILED, "Call CallUnInstallShell failed!" },
                                                                                                                   {RefetErrors.E_FET_NOINSTALLMODE, "Current is not install-mode state!" },
                                                                                                                   { RefetErrors.E_FET_REPOINT_IS_LOCKED,"Recovery point is locked."},
                                                                                                                   { RefetErrors.E_FET_TRIALPERIOD_EXPIRED,"The trial period is expired."},
                                                                                                                   {RefetErrors.E_FET_ALREADY_REGISTERD, "The product has been registerd already!" },
                                                                                                                   {RefetErrors.E_FET_INVALID_FILE, "The system cannot find the file specified." },
                                                                                                                   {RefetErrors.E_FET_INVALID_DATA, "The data is invalid." },
                                                                                                                   {RefetErrors.E_FET_INVALID_DETECT_PATH, "The detected path is invalid." },
                                                                                                                   {RefetErrors.E_FET_DETECT_PATH_ROOT, "The detected path is root directory." },
                                                                                                                   {RefetErrors.E_FET_DETECT_PATH_NOTINPROTECTED,"The detected path is not in protected sub areas." },
                                                                                                                   { RefetErrors.E_FET_FOLDERSYNC_EXISTTASKNAME,"The FolderSync taskName is exist."},
                                                                                                                   { RefetErrors.E_FET_FOLDERSYNC_EXISTSYNCPATH,"The FolderSync Path is exist in other task."},
                                                                                                                   { RefetErrors.E_FET_FOLDERSYNC_SAMETYPE,"The FolderSync Exclude type set is the same as Include type."},
                                                                                                                   { RefetErrors.E_FET_FOLDERSYNC_ENDLESSLOOPPATH,"The path set may lead to Endless loop."},
                                                                                                                   { RefetErrors.E_FET_FOLDERSET_FOLDERLOCKED,"The folder set is locked."},
                                                                                                                   { RefetErrors.E_FET_FOLDERSET_SPECIALFOLDER,"The folder set is a special folder."},
                                                                                                                   { RefetErrors.E_FET_FOLDERSET_FOLDER_NOTINPROTECTEDAREA,"The folder is not in the protected area."},
                                                                                                                   {RefetErrors.E_FET_FOLDERSET_FOLDER_NOTENOUGHSPACE, "There is not enough space to set unprotected folder."},
                                                                                                                   };
    }

}
