/*
 * Parses the process command line once into one shared CommandLineOptions instance, whose
 * read-only properties Program consults afterwards. ParseCommandLine registers NDesk option
 * handlers that fill this instance's fields and some local flags, runs the parser over
 * Environment.GetCommandLineArgs, then walks a precedence chain that decides the EnumRecOperation
 * and any sub-mode it needs (restore target, baseline action, schedule mode). Until that call the
 * properties return their initial defaults. A version request ends the process from inside
 * parsing, and a failed warning-level check or a bad detect flag throws out of it.
 */
using System;
using System.Linq;
using System.Diagnostics;

using NDesk.Options;
using log4net;
using Refetched;
using SmartRecoveryNet;

namespace SmartRecoveryCommandLineTool
{
    /// <summary>
    /// Singelton class that exposes the parsed command line options values
    /// </summary>
    class CommandLineOptions
    {
        /// <summary>
        /// Logger used by the warning-level check and the version request in ParseCommandLine.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(CommandLineOptions));

        /// <summary>
        /// Operation chosen by ParseCommandLine; Unknown is both the starting value and the result
        /// for help or for arguments that select nothing, and Program treats it as invalid input.
        /// </summary>
        public enum EnumRecOperation
        {
            Restore,
            BaseLine,
            SnapshotList,
            ChangePass,
            Schedule,
            ScheduleGet,
            TakeSnapshot,
            WarningScaleGet,
            WarningScale,
            TrialStatus,
            Uninstall,
            Register,
            DetectWindowsUpdate,
            Unknown
        }

        /// <summary>
        /// Decoded by the RestoreTo property from the lowercase word ParseCommandLine stores; Other
        /// means the snapshot held in SnapshotName.
        /// </summary>
        public enum EnumRestoreTo
        {
            Latest,
            Baseline,
            Current,
            Other
        }

        /// <summary>
        /// Chosen from the crm= value when the baseline option is present.
        /// </summary>
        public enum EnumBaselineOperation
        {
            Update,
            Reset
        }

        /// <summary>
        /// Chosen when setSchedule is present: crm=disable gives Disable, a non-empty logon= value
        /// gives Restart, a non-empty idle= value gives Idle, and anything else gives Other.
        /// </summary>
        public enum EnumScheduleMode
        { 
            Disable,
            Restart,
            Idle,
            Other

        }

        #region class attributes
        private bool help;
        /// <summary>
        /// Stays empty unless -password= is given; Program passes it to Login as is, so without the
        /// option the login uses an empty string.
        /// </summary>
        private string password = "";
        private string newPassword = "";
        /// <summary>
        /// Holds baseline, latest, other or current once a restore or uninstall is parsed;
        /// RestoreTo decodes it.
        /// </summary>
        private string restoreTo = "";

        /// <summary>
        /// Starts true; only -noDosScreen clears it, and that option also selects the take-snapshot
        /// operation.
        /// </summary>
        private bool takeSnapshotOnDos = true;
        private bool lockSnapshot = false;

        /// <summary>
        /// Program passes the negation of this flag to its restore, snapshot, baseline and
        /// uninstall calls, so a restart is requested unless -noRestart is given.
        /// </summary>
        private bool noRestart = false;
        private bool display = false;

        /// <summary>
        /// Filled from -orgname= and -serialcode= and read only by Register in Program.
        /// </summary>
        private string orgName = "";
        private string serialCode = "";

        /// <summary>
        /// When set, Program waits for a key press before the process exits.
        /// </summary>
        private bool debug = false;
        #endregion

        #region class properties

        public bool Help
        {
            get { return help; }
        }

        public bool Debug
        {
            get { return debug; }
        }


        public bool Display
        {
            get { return display; }
        }
        public string Password
        {
            get { return password; }
        }
        public string NewPassword
        {
            get { return newPassword; }
        }


        private EnumRecOperation recOperation = EnumRecOperation.Unknown;
        public EnumRecOperation RecOperation
        {
            get { return recOperation; }
        }


        /// <summary>
        /// Decodes restoreTo case-insensitively on every read, and any text it does not match,
        /// including the initial value, maps to Other. Example: after -restore -restoreToSnapshot=S
        /// the field holds "other", so this returns Other and Program restores the snapshot named
        /// S.
        /// </summary>
        public EnumRestoreTo RestoreTo
        {
            get
            {
                if (restoreTo.ToLower() == "baseline")
                    return EnumRestoreTo.Baseline;
                else if (restoreTo.ToLower() == "latest")
                    return EnumRestoreTo.Latest;
                else if (restoreTo.ToLower() == "current")
                    return EnumRestoreTo.Current;
                else 
                    return EnumRestoreTo.Other;

            }
        }

        /// <summary>
        /// Shared by -restoreToSnapshot=, -takesnapshot= and -uninstallToSnapshot=; when several
        /// appear, the handler that runs last decides the name.
        /// </summary>
        private string snapshotName = "";
        public string SnapshotName
        {
            get { return snapshotName; }
        }

        /// <summary>
        /// Reset is only the starting value; ParseCommandLine overwrites it or throws whenever the
        /// baseline operation is chosen.
        /// </summary>
        private EnumBaselineOperation baselineOperation = EnumBaselineOperation.Reset;
        public EnumBaselineOperation BaselineOperation
        {
            get { return baselineOperation; }
        }

        public bool NoRestart
        {
            get
            {
                return noRestart;
            }
        }

        public string OrgName
        {
            get
            {
                return orgName;
            }
        }

        /// <summary>
        /// Has a setter so Program can store the serial code with its dashes removed before
        /// registering.
        /// </summary>
        public string SerialCode
        {
            get
            {
                return serialCode;
            }
            set
            {
                serialCode = value;
            }

        }

        EnumScheduleMode scheduleMode = EnumScheduleMode.Other;
        public EnumScheduleMode ScheduleMode
        {
            get
            {
                return scheduleMode;
            }
        }

        public bool TakeSnapshotOnDos
        {
            get { return takeSnapshotOnDos; }
        }

        public bool LockSnapshot
        {
            get { return lockSnapshot; }
        }

        /// <summary>
        /// Kept as raw text; Program converts it to an integer only when setting a new level, so
        /// non-numeric input fails there and not during parsing.
        /// </summary>
        string warningScale = "";
        public string WarningScale
        {
            get { return warningScale; }
        }

        /// <summary>
        /// Taken from the first character of the -detectWindowsUpdate= value.
        /// </summary>
        private bool isInstalled = false;
        public bool IsInstalled
        {
            get { return isInstalled; }
        }

        /// <summary>
        /// Returns isInstalled boxed as object, so a reader must cast it back to bool.
        /// </summary>
        public object Value
        {
            get { return isInstalled; }
        }

        /// <summary>
        /// Runs from the option handler while the arguments are still being parsed. It refuses to
        /// run if a different operation is already recorded, then records DetectWindowsUpdate and
        /// looks only at the first character of value: "1" or "10" set the flag, "0" clears it, and
        /// something like "yes" throws ArgumentException.
        /// </summary>
        public void DetectWindowsUpdate(string value)
        {
            if (recOperation != EnumRecOperation.Unknown && recOperation != EnumRecOperation.DetectWindowsUpdate)
                throw new ArgumentException("No restore option is not applicable to this operation");

            recOperation = EnumRecOperation.DetectWindowsUpdate;

            if (value[0] == '1')
                isInstalled = true;
            else if (value[0] == '0')
                isInstalled = false;
            else
                throw new ArgumentException("DetectWindowsUpdate accepts only [0,1] flags");
                
        }



        #endregion

        #region singelton impl
        /// <summary>
        /// Created on the first read of Instance and reused afterwards, so every caller shares one
        /// parsed state.
        /// </summary>
        private static CommandLineOptions cmdLine;

        /// <summary>
        /// Private, so an instance can only be obtained through Instance.
        /// </summary>
        private CommandLineOptions()
        {
            
        }

        /// <summary>
        /// Returns the same field as RecOperation.
        /// </summary>
        public EnumRecOperation Operation
        {
            get
            {
                return recOperation;
            }
        }

        /// <summary>
        /// Creates the instance lazily on the first read, using a plain null check with no locking.
        /// </summary>
        public static CommandLineOptions Instance
        {
            get
            {
                if (cmdLine == null)
                {
                    cmdLine = new CommandLineOptions();
                }
                return cmdLine;
            }
        }
        #endregion

        #region NDesk options Implementation
        /// <summary>
        /// Options may appear together; the if/else chain below sets the precedence: help, restore,
        /// register, detect update, schedule get, baseline, change password, schedule, snapshot
        /// list, warning level, uninstall, take snapshot, version.
        /// </summary>
        public void ParseCommandLine()
        {
            OptionSet opts = new OptionSet();

            // Holds the most recent of the named actions; a later option overwrites an earlier
            // one, so -register -scheduleGet leaves scheduleGet and the chain below selects
            // ScheduleGet.
            string action = null;

            // These flags are set during parsing and examined only after Parse returns, so the
            // options can appear in any order.
            bool restore = false;
            bool uninstall = false;
            bool baseLine = false;
            bool newPass = false;

            bool warningLevelCommand = false;

            bool schedule = false;

            bool restoreToSnapshot = false;
            bool restoreToLatest = false;
            bool restoreToBase = false;
            bool restoreToCurrent = false;

            // Value of -crm=; it is read both as the baseline action (update or reset) and as the
            // schedule switch (disable).
            string useBase = "";

            // Set to latest, snapshot or baseline by the uninstall target options; left empty, the
            // uninstall uses the current state.
            string uninstallUseCurrent = "";

            // Values from -logon= and -idle=; only whether they are non-empty affects the chosen
            // ScheduleMode.
            string useLogon = "";
            string useIdleTime = "";
            string useDate = "";


            // A trailing '=' makes NDesk.Options require a value, given either inline or as the
            // next argument; names without it are flags, and their handlers here ignore the value.
            opts.Add("password=", "", val => this.password = val);
            opts.Add("newpass=", "", val => this.newPassword = val);

            // restore options
            opts.Add("restore", "", val => restore = true);
            // The target flags are read only when -restore is also present; on their own they
            // select nothing.
            opts.Add("restoreToLatest", "", val => restoreToLatest = true);
            opts.Add("restoreToSnapshot=", "", val => { restoreToSnapshot = true; this.snapshotName = val; }); // "Other" select use in gui
            opts.Add("restoreToBase", "", val => restoreToBase = true);
            opts.Add("restoreToCurrent", "", val => restoreToCurrent = true);
            opts.Add("noRestart", "", val => noRestart = true);


            // The value given to -baseline= is discarded, and update or reset comes from -crm=;
            // for example -baseline=x -crm=update selects BaseLine with Update.
            opts.Add("baseline=", "", val => baseLine = true); 

            opts.Add("changepass", "", val => newPass = true);


            opts.Add("warninglevel=", "", val => { warningLevelCommand = true; this.warningScale = val; });

            // schedule options
            opts.Add("setSchedule", "", val => schedule = true);// basic
            opts.Add("date=", "", val => useDate = val);//date
            opts.Add("logon=", "", val => useLogon = val);//logon
            opts.Add("idle=", "", val => useIdleTime = val);//idle
            opts.Add("crm=", "", val => useBase = val);

            // Note old schedule not supported
            // schedule
            // schedule date hh:mm
            // schedule logon  waiting time in minutes <= 300
            // schedule idle  idle time in seconds >= 600

            
            opts.Add("takesnapshot=", "", val => { action = "takesnapshot"; this.snapshotName = val; });
            // -noDosScreen and -lockSnapshot also select the take-snapshot action, so either one
            // alone takes a snapshot with an empty name, which Program replaces with a timestamp.
            opts.Add("noDosScreen", "", val => { action = "takesnapshot"; this.takeSnapshotOnDos = false; });
            opts.Add("lockSnapshot", "", val => { action = "takesnapshot"; this.lockSnapshot = true; });

            opts.Add("uninstall", "", val => uninstall = true);
            // Like the restore targets, these matter only when -uninstall is also present.
            opts.Add("uninstallLatest", "", val => uninstallUseCurrent = "latest");
            opts.Add("uninstallToSnapshot=", "", val => { uninstallUseCurrent = "snapshot"; this.snapshotName = val; });
            opts.Add("uninstallToBase", "", val => uninstallUseCurrent = "baseline");

            opts.Add("register", "", val => action = "register");
            opts.Add("orgname=", "", val => this.orgName = val);
            opts.Add("serialcode=", "", val => this.serialCode = val);

            // DetectWindowsUpdate runs immediately inside Parse, so a bad flag value throws before
            // the precedence chain below is reached.
            opts.Add("detectWindowsUpdate=", "", val => { action = "detectwindowsupdate"; DetectWindowsUpdate(val); });

            opts.Add("scheduleGet", "", val => action = "scheduleGet");


            opts.Add("snapshotslist", "", val => { action = "snapshotslist"; });

            opts.Add("version", "", val => { action = "version"; });
            opts.Add("help", "", val => action = "help");
            // -? is an alias for -help.
            opts.Add("?", "", val => action = "help");

            opts.Add("debug", "", val => this.debug = true);

            
            // GetCommandLineArgs includes the executable path as its first element; arguments
            // OptionSet does not recognise stay in the list Parse returns, and that list is not
            // kept.
            opts.Parse(Environment.GetCommandLineArgs());


            // Help overrides every other option and leaves the operation Unknown, which Program
            // reports as invalid arguments with exit code 1.
            if (action == "help")
            {
                recOperation = EnumRecOperation.Unknown;
                help = true;
                return;
            }

            // restore
            if (restore)
            {
                recOperation = EnumRecOperation.Restore;
                // Targets are tested in a fixed order, so -restoreToBase beats -restoreToLatest,
                // which beats -restoreToSnapshot and then -restoreToCurrent; with no target the
                // restore goes to the latest snapshot.
                if (restoreToBase)
                {
                    restoreTo = "baseline";
                }
                else if (restoreToLatest)
                {
                    restoreTo = "latest";
                }
                else if (restoreToSnapshot)
                {
                    restoreTo = "other";
                }
                else if (restoreToCurrent)
                {
                    restoreTo = "current";
                }
                else 
                {
                    restoreTo = "latest";
                }
            }
            // register
            else if(action == "register")
            {
                recOperation = EnumRecOperation.Register;
            }
            // detect windows update
            else if(action == "detectwindowsupdate")
            {
                // Repeats the value DetectWindowsUpdate stored during parsing; an earlier branch
                // such as restore would override it instead.
                recOperation = EnumRecOperation.DetectWindowsUpdate;
            } // schedule get
            else if (action == "scheduleGet")
            {
                recOperation = EnumRecOperation.ScheduleGet;
            }
            // base line
            else if (baseLine)
            {
                recOperation = EnumRecOperation.BaseLine;
                // The comparison is case-sensitive: -crm=Update matches neither word and ends in
                // ArgumentException, which Program reports with exit code 3.
                if (useBase == "update")
                {
                    baselineOperation = EnumBaselineOperation.Update;
                }
                else if(useBase == "reset") // reset
                {
                    baselineOperation = EnumBaselineOperation.Reset;
                }
                else
                {
                    throw new ArgumentException("Invalid Arguments", "base");
                }
            }
            // change pass
            else if (newPass)
            {
                recOperation = EnumRecOperation.ChangePass;
            }
            // schedule
            else if (schedule)
            {
                recOperation = EnumRecOperation.Schedule;
                // Tested in order: crm=disable first, then a non-empty logon value, then idle; for
                // example -setSchedule -logon=5 -idle=600 gives Restart.
                if (useBase == "disable")
                {
                    scheduleMode = EnumScheduleMode.Disable;
                }
                else if (!String.IsNullOrEmpty(useLogon))
                {
                    scheduleMode = EnumScheduleMode.Restart;
                }
                else if (!String.IsNullOrEmpty(useIdleTime))
                {
                    scheduleMode = EnumScheduleMode.Idle;
                }
                else
                {
                    scheduleMode = EnumScheduleMode.Other;
                }
            }
            else if(action == "snapshotslist")
            {
                recOperation = EnumRecOperation.SnapshotList;
            }
            else if (warningLevelCommand)
            {
                // The level is the option's value ("-warninglevel 80" or "-warninglevel=80"); an
                // empty value ("-warninglevel=") asks for the current level.

                if (RefetNet.Instance.State != REF_STATE.REF_S_DONE)
                {
                    // This state check runs before the operation is chosen, so both reading and
                    // setting the warning level fail with a plain Exception when the recovery
                    // component is not in its done state.
                    log.Info(new RefetMessage().GetMessage(RefetMessage.BackgroundRefetNotInstalled));
                    throw new Exception(new RefetMessage().GetMessage(RefetMessage.BackgroundRefetNotInstalled));
                }

                if (this.warningScale == "")
                {
                    recOperation = EnumRecOperation.WarningScaleGet;
                }
                else
                {
                    recOperation = EnumRecOperation.WarningScale;
                }

            }
            else if (uninstall)
            {
                recOperation = EnumRecOperation.Uninstall;

                // Unlike restore, an uninstall with no target option falls back to "current" and
                // not to "latest".
                if (uninstallUseCurrent == "baseline")
                    restoreTo = "baseline";
                else if (uninstallUseCurrent == "latest")
                    restoreTo = "latest";
                else if (uninstallUseCurrent == "snapshot")
                    restoreTo = "other";
                else 
                    restoreTo = "current";
                       
            }
            else if (action == "takesnapshot")
            {
                recOperation = EnumRecOperation.TakeSnapshot;
            }
            else if (action == "version")
            {

                // Ends the process from inside parsing, with code 0 after logging the version or 1
                // if reading it throws, so Program's dispatch never runs for -version.
                try
                {
                    string defVersion = SmartRecoveryNet.RefetNet.Instance.VersionInfo;
                    string readVersion = SmartRecoveryCommandLineTool.Helpers.DllHelper.GetVersion(defVersion); // get dll version using function from dll
                    log.Info(readVersion);
                    Environment.Exit(0);
                }
                catch(Exception wtf)
                {
                    Console.WriteLine("Get product Version from dll failed {0}", wtf.Message);
                    log.Error("Get product Version from dll failed", wtf);
                    log.Info("**Please use Smart Recovery GUI to verify the shield version.**");
                    Environment.Exit(1);
                }
               
            }
            else
                recOperation = EnumRecOperation.Unknown;

        }

        #endregion
    }
}
