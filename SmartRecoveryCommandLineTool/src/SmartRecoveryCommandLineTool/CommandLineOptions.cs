/*
 * Turns the process's command-line arguments into one shared options object that the rest of the
 * tool reads through Instance. ParseCommandLine first resets the operation enums to None and the
 * credentials to empty. It then registers NDesk.Options handlers, and each handler writes one or
 * more properties as its option is seen. Because several handlers overwrite RecOperation, the last
 * such option on the line decides the operation. If no arguments or a help switch are given, it
 * prints the option list and ends the process, so callers must run ParseCommandLine before reading
 * any property.
 */
using System;
using NDesk.Options;

namespace SmartRecoveryCommandLineTool
{
    public class CommandLineOptions
    {
        /// <summary>
        /// Backing field for the lazily created shared instance; Instance's setter can replace it
        /// or null it out.
        /// </summary>
        private static CommandLineOptions instance;
        EnumRecOperation _recOperation;
        string _userName;
        string _password;
        string _restoreToSnap;
        EnumScheduleMode _scheduleMode;
        EnumRestoreTo _restoreTo;
        EnumBaselineOperation _baselineOperation;
        string _newPassword;
        string _orgName;
        string _serialCode;
        String _snapshotName;
        string _setting;
        /// <summary>
        /// These flags start false and are only ever switched on by their options, never back off.
        /// </summary>
        bool _noRestart = false;
        bool _takeSnapshotOnDos = false;
        string _warningScale;
        string _DetectWindowsUpdate;
        bool _lockSnapshot = false;
        bool _debug = false;
        object _value;       
        /// <summary>
        /// Read-only; only the --debug switch sets it, through the field.
        /// </summary>
        public bool Debug { get { return _debug; } }
        /// <summary>
        /// On first read the getter creates the instance, and assigning null makes the next read
        /// build a fresh one with all fields at their defaults.
        /// </summary>
        public static CommandLineOptions Instance
        {
            get
            {
                if (instance == null)
                    instance = new CommandLineOptions();
                return instance;
            }
            set { instance = value; }
        }
        /// <summary>
        /// Private so that instances are only obtained through Instance.
        /// </summary>
        private CommandLineOptions()
        {

        }

        public void ParseCommandLine()
        {
            bool showHelp = false;
            // Only these six values are reset; SnapshotName, NewPassword, OrgName and the other
            // fields keep whatever an earlier parse left in them.
            ScheduleMode = EnumScheduleMode.None;
            RestoreTo = EnumRestoreTo.None;
            BaselineOperation = EnumBaselineOperation.None;
            RecOperation = EnumRecOperation.None;
            UserName = "";
            Password = "";
            // In NDesk syntax a trailing "=" makes the value required, ":" makes it optional and
            // passes null when it is absent, no suffix makes a plain flag, and "|" separates
            // aliases. For example, a bare --snapshot sets SnapshotName to "" rather than null.
            var p = new NDesk.Options.OptionSet(){
							{"restore=", "Restore to spacific snapshot.\n" + "VALUE =>\tbaseline/latest", v =>
							  {
							  // The three keywords map directly, and anything else counts as a
							  // snapshot name with its quotes removed. For example,
							  // --restore="Before update" gives SnapshotName Before update and
							  // RestoreTo Other. The keywords are compared before any quote
							  // stripping.
							  switch (v)
                              {
                                  case "latest": RestoreTo = EnumRestoreTo.Latest; break;    
                                  case "baseline": RestoreTo = EnumRestoreTo.Baseline; break;    
                                  case "current": RestoreTo = EnumRestoreTo.Current; break;    
                                  default: SnapshotName = v.Replace("\"",""); RestoreTo = EnumRestoreTo.Other; break;    
                              }
							     RecOperation = EnumRecOperation.Restore;
							  }	},
							{"snapshot:","Take a Snapshot on windows (no resatrt required).",v => {RecOperation = EnumRecOperation.TakeSnapshot ; SnapshotName = ""; if (v != null) SnapshotName = v.Replace("\"","");}},
                            { "dos", "(only with \"--snapshot\" paremeter) Take a snapshot on the sub-system (restart required).",v=> _takeSnapshotOnDos=true},
                            { "baseline=", "Baseline Managment.\n" + "VALUE =>\tupdate",v => {
                                // Only "update" and "reset" are recognised, and any other word
                                // becomes Other, so the consumer has to deal with an unknown
                                // baseline request.
                                switch (v)
                              {
                                  case "update": BaselineOperation = EnumBaselineOperation.Update;break;
                                  case "reset":  BaselineOperation = EnumBaselineOperation.Reset; break;
                                  default: BaselineOperation = EnumBaselineOperation.Other; break;    
                              }
                            RecOperation = EnumRecOperation.BaseLine;}},
							{ "schedule:", "Set/Get the Schedule recovery state.\n" + "VALUE =>\tdisable/restart",v =>  {
                            // With no value the schedule option is a query (ScheduleGet).
                            // "suspend" falls through to the same branch as "disable".
                            if (v == null){ RecOperation = EnumRecOperation.ScheduleGet;}
                            else{ switch (v)
                                {
                                    case "suspend":
							        case "disable": ScheduleMode = EnumScheduleMode.Disable; break;
                                    case "restart": ScheduleMode = EnumScheduleMode.Restart; break;
                                    default: ScheduleMode = EnumScheduleMode.Other; break;
                                }
                            RecOperation = EnumRecOperation.Schedule;}}},
							{ "cpass=|changepass=", "Change the Administrator password",v => {NewPassword = v.Replace("\"","");RecOperation = EnumRecOperation.ChangePass;}},
							{ "register", "Register(activate) the product",v => RecOperation = EnumRecOperation.Register},
                            { "orgname=", "Organization name",v => OrgName = v.Replace("\"","")},
		                    { "serial=", "Serial Code",v => SerialCode = v.Replace("\"","")},
                            { "snaplist", "Print the snhapshot list",v => RecOperation = EnumRecOperation.SnapshotList},
                            { "warning:", "Set/Get the minimum preset percentage of the alert for the free space of total protected partitions. Value range: 0~99.", v =>{
                                 // No value means a read of the current threshold. Otherwise the
                                 // text is stored as given, without parsing, so any numeric or
                                 // range check falls to whoever reads WarningScale.
                                 if ( v == null){
                                     RecOperation = EnumRecOperation.WarningScaleGet;}
                                 else {
                                     WarningScale = v.Replace("\"","");
                                     RecOperation = EnumRecOperation.WarningScale; }}},
                            { "uninstall=", "Uninstall.\n" + "VALUE =>\tbaseline/current/latest", v =>
							  {
							  // Uses the same mapping as --restore and writes the same RestoreTo
							  // and SnapshotName properties, so combining the two options leaves
							  // the later one's target in place.
							  switch (v)
                              {
                                  case "latest": RestoreTo = EnumRestoreTo.Latest; break;    
                                  case "baseline": RestoreTo = EnumRestoreTo.Baseline; break;    
                                  case "current": RestoreTo = EnumRestoreTo.Current; break;    
                                  default: SnapshotName = v.Replace("\"",""); RestoreTo = EnumRestoreTo.Other; break;    
                              }
							     RecOperation = EnumRecOperation.Uninstall;
							  }	},
							{ "regstatus", "Registration status",v => RecOperation = EnumRecOperation.TrialStatus},
							{ "username=|u=", "Username",v => UserName = v.Replace("\"","")},
							{ "password=|p=", "Password",v => Password = v.Replace("\"","")},
                            { "norestart", "No Restart", v => NoRestart = true},
                            { "debug", "", v => _debug = true},
							{ "?|h|help",  "show this message and exit", 
							   v =>
                                 {
                                    // Only records the request; the help is printed after parsing
                                    // finishes.
                                    showHelp = true;
                                 }
                            	}
                        };
            // The first element of GetCommandLineArgs is the program path, and it goes to Parse
            // along with the real options. The list of arguments Parse could not match is
            // discarded, so unknown options are silently ignored.
            p.Parse(Environment.GetCommandLineArgs());
            // A length of 1 means only the program path is present, so running with no options
            // shows the help.
            if (Environment.GetCommandLineArgs().GetLength(0) == 1)
                showHelp = true;
            if (showHelp)
            {
                Console.WriteLine("Options:");
                p.WriteOptionDescriptions(Console.Out);
                // Ends the process with code 0, so ParseCommandLine never returns to its caller in
                // this case.
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// None is the value ParseCommandLine sets before parsing, meaning no --baseline option was
        /// given.
        /// </summary>
        public enum EnumBaselineOperation
        {
            Reset,
            Update,
            Other,
            None
        }
        /// <summary>
        /// RecOperation holds exactly one of these after parsing; None means no option selected an
        /// operation.
        /// </summary>
        public enum EnumRecOperation
        {
            TakeSnapshot,
            Restore,
            BaseLine,
            ChangePass,
            Schedule,
            ScheduleGet,
            Register,
            Uninstall,
            SnapshotList,
            WarningScale,
            WarningScaleGet,
            DetectWindowsUpdate,
            TrialStatus,
            Lock,
            Unlock,
            None
        }

        /// <summary>
        /// Other means the target is the snapshot named in SnapshotName rather than a fixed point.
        /// </summary>
        public enum EnumRestoreTo
        {
            Baseline,
            Latest,
            Current,
            Other,
            None
        }

        /// <summary>
        /// Other marks an unrecognised --schedule value, and None means no schedule change was
        /// requested.
        /// </summary>
        public enum EnumScheduleMode
        {
            Disable,
            Restart,
            Other,
            None
        }

        public EnumRecOperation RecOperation
        {
            get { return _recOperation; }
            set { _recOperation = value; }
        }
        /// <summary>
        /// Null until a restore, uninstall or snapshot option sets it, and "" after a bare
        /// --snapshot.
        /// </summary>
        public String SnapshotName
        {
            get { return _snapshotName; }
            set { _snapshotName = value; }
        }
        /// <summary>
        /// Starts as "" on each parse and takes the --username or -u value with its quotes removed.
        /// </summary>
        public String UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }
        public String Password
        {
            get { return _password; }
            set { _password = value; }
        }
        public String RestoreToSnap
        {
            get { return _restoreToSnap; }
            set { _restoreToSnap = value; }
        }
        public EnumScheduleMode ScheduleMode
        {
            get { return _scheduleMode; }
            set { _scheduleMode = value; }
        }
        public EnumRestoreTo RestoreTo
        {
            get { return _restoreTo; }
            set { _restoreTo = value; }
        }
        public EnumBaselineOperation BaselineOperation
        {
            get { return _baselineOperation; }
            set { _baselineOperation = value; }
        }

        public String Setting
        {
            get { return _setting; }
            set { _setting = value; }
        }

        /// <summary>
        /// Filled by --cpass or --changepass, which also select the ChangePass operation.
        /// </summary>
        public String NewPassword
        {
            get { return _newPassword; }
            set { _newPassword = value; }
        }

        /// <summary>
        /// OrgName and SerialCode are gathered independently of --register, so they can appear in
        /// any order relative to it.
        /// </summary>
        public String OrgName
        {
            get { return _orgName; }
            set { _orgName = value; }
        }
        public String SerialCode
        {
            get { return _serialCode; }
            set { _serialCode = value; }
        }
        public String WarningScale
        {
            get { return _warningScale; }
            set { _warningScale = value; }
        }

        public object Value
        {
            get { return _value; }
            set { _value = value; }
        }
        /// <summary>
        /// Set by --norestart.
        /// </summary>
        public bool NoRestart
        {
            get { return _noRestart; }
            set { _noRestart = value; }
        }
        /// <summary>
        /// Set by --dos whether or not --snapshot appears, and in either order, since the flag and
        /// the operation are stored separately.
        /// </summary>
        public bool TakeSnapshotOnDos
        {
            get { return _takeSnapshotOnDos; }
            set { _takeSnapshotOnDos = value; }
        }
        public bool LockSnapshot
        {
            get { return _lockSnapshot; }
            set { _lockSnapshot = value; }
        }


    }
}
