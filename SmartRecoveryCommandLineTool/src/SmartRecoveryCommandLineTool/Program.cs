/*
 * Entry point of the command-line tool. It logs the command line with password values masked,
 * parses it through the shared CommandLineOptions instance, checks that the RefetNet component
 * reports the done state, and dispatches on the parsed operation. Operations that change recovery
 * state call Login with the given password before the matching helper, and each helper turns the
 * options into RefetNet calls. Each caught outcome is mapped to a process exit code, 0 on success
 * and 1 to 9 for the failure kinds handled in Main, and the finally block ends the process with
 * that code. Static fields carry the parsed options and the RefetNet instance to the helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using log4net.Config;
using System.Security;
using System.Diagnostics;

using SmartRecoveryNet;
using SmartRecoveryNet.Exceptions;
using SmartRecoveryCommandLineTool;
using SmartRecoveryCommandLineTool.Helpers;
using TheCodeKing.Net.Messaging;
using Refetched;


namespace SmartRecoveryCommandLineTool
{
    class Program
    {
        /// <summary>
        /// Most output, including the success and failure messages, goes to this logger rather than
        /// to the console.
        /// </summary>
        static  readonly ILog log = LogManager.GetLogger(typeof(Program)); 



        enum REFRPKEY
        {
            REFRPKEY_BASERP = 0, // Baseline Restore Point
            REFRPKEY_ANYBODY = -1 // That one and zero are hard-coded: used for kill all RPs and for restore to base
        };

        /// <summary>
        /// Starts at 1, so a path that never sets it reports invalid arguments; Main sets 0 on
        /// success or 2 to 9 in the catch blocks.
        /// </summary>
        static int exitCode = 1;
        /// <summary>
        /// Both are set in Main before any helper runs, and the helpers use them without checking.
        /// </summary>
        static CommandLineOptions cmdLine;
        static RefetNet refetNet;


        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                 // The logging configuration is read from the application's XML config before the
                 // first message is written.
                 log4net.Config.XmlConfigurator.Configure();
                 log.Debug("Starting log...");
                 // Writes the arguments with the password and new-password values masked.
                 log.Debug(MaskedCommandLine());
                 cmdLine = CommandLineOptions.Instance;
                 cmdLine.ParseCommandLine();
                 refetNet = RefetNet.Instance;


                // Parsing has already run, so -version and option errors are handled before this
                // point; a component not in the done state throws here and ends with exit code 4
                // through the generic catch.
                if ( refetNet.State != REF_STATE.REF_S_DONE ) 
                    throw new Exception("Recovery failed to load.\nNot installed?");

                // Operations that change state call Login first; ScheduleGet, Register,
                // SnapshotList, WarningScaleGet and TrialStatus run without it.
                switch (cmdLine.RecOperation)
                {
                    case CommandLineOptions.EnumRecOperation.Restore:
                        Login();
                        Restore();
                        exitCode = 0;
                        log.Info("Operation succeed");
                        break;

                    case CommandLineOptions.EnumRecOperation.TakeSnapshot:
                        Login();
                        TakeSnapshot();
                        exitCode = 0;
                        log.Info("Operation succeed");
                        break;

                    case CommandLineOptions.EnumRecOperation.BaseLine:
                        Login();
                        Baseline();
                        exitCode = 0;
                        log.Info("Operation succeed");
                        break;

                    case CommandLineOptions.EnumRecOperation.ChangePass:
                        Login();
                        ChangePass();
                        exitCode = 0;
                        log.Info("Operation succeed");
                        break;

                    case CommandLineOptions.EnumRecOperation.Schedule:
                        Login();
                        Schedule();
                        exitCode = 0;
                        log.Info("Operation succeed");
                        break;
                    case CommandLineOptions.EnumRecOperation.ScheduleGet:
                        // Automatic and scheduled modes are both reported as auto restore.
                        switch (SmartRecoveryNet.RefetNet.Instance.GlobalConfiguration.Remode)
                        {
                            case REF_CONF_RM.REF_CONF_RM_AUTO:
                            case REF_CONF_RM.REF_CONF_RM_SCHEDULE:
                                log.Info("Recovery status: Auto restore");
                                break;
                            case REF_CONF_RM.REF_CONF_RM_MANUAL:
                                log.Info("Recovery status: Manual restore");
                                break;
                            default:
                                log.Info("Invalid Recovery state state");
                                break;
                        }
                        exitCode = 0;
                        log.Info("Operation succeed");
                        break;

                    case CommandLineOptions.EnumRecOperation.Uninstall:
                        Login();
                        Uninstall();
                        exitCode = 0;
                        log.Info("Operation succeed");
                        break;

                    case CommandLineOptions.EnumRecOperation.Register:
                        Register();
                        exitCode = 0;
                        log.Info("Operation succeed");
                        break;

                    case CommandLineOptions.EnumRecOperation.SnapshotList:
                        PrintSnapshotList();
                        exitCode = 0;       // only need to return the exit code
                        break;

                    case CommandLineOptions.EnumRecOperation.WarningScaleGet:
                        // Reads the current percentage straight from the underlying configuration
                        // object.
                        log.Info("Warning level: " + refetNet._refet.Configuration.ProtectAreaWarningScale.ToString() + "%");
                        log.Info("Operation succeed");
                        exitCode = 0;       // only need to return the exit code
                        break;

                    case CommandLineOptions.EnumRecOperation.WarningScale:
                        Login();
                        WarningScale();
                        exitCode = 0;       // only need to return the exit code
                        log.Info("Operation succeed");
                        break;
                    case CommandLineOptions.EnumRecOperation.TrialStatus:
                        // Prints the registration text with trailing whitespace removed.
                        log.Info(RefetNet.Instance.RegisterInfo.TrimEnd());
                        exitCode = 0;
                        break;
                    case CommandLineOptions.EnumRecOperation.DetectWindowsUpdate:
                        // Only a login is performed for this operation.
                        Login();
                        exitCode = 0;       
                        log.Info("Operation succeed");
                        break;
                    default:
                        // Unknown, including a -help request, ends here with exit code 1.
                        exitCode = 1;       // Invalid arguments
                        log.Info("Invalid Arguments!");
                        break;
                }

            }
            catch (RefetNetExceptionWrongPassword)
            {
                // Catch clauses are tried from top to bottom, so the specific recovery exceptions
                // (codes 5 to 9) must stay ahead of COMException (2), ArgumentException (3) and
                // the final Exception (4).
                log.Info("Operation failed!");
                log.Info("Wrong username or password!");
                exitCode = 5;
            }
            catch (RefetNetExceptionEmptyOrganizationName)
            {
                log.Info("Operation failed!");
                log.Info("Empty/Invalid organization name!");
                exitCode = 6;
            }
            catch (RefetNetExceptionEmptySerialCode)
            {
                log.Info("Operation failed!");
                log.Info("Empty/nvalid serial code!");
                exitCode = 7;
            }
            catch (RefetNetExceptionLoginFailed)
            {
                log.Info("Operation failed!");
                log.Info("Login failed!");
                exitCode=8;
            }
            catch (RefetNetExceptionSnapshotNotFound)
            {
                log.Info("Operation failed!");
                log.Info("Snapshot not found!");
                exitCode = 9;
            }
            catch (System.Runtime.InteropServices.COMException comexc)
            {
                log.Info("Operation failed!");

                // The HRESULT is logged in hex, and RefetErrorsDictionary turns it into a readable
                // message.
                log.Error("COMException Error: " + comexc.ErrorCode.ToString("X"));
                log.Info("Error: " + RefetErrorsDictionary.GetRefetErrorString(comexc));
                exitCode = 2;
            }
            catch (ArgumentException argexc)
            {
                log.Info("Operation failed!");

                // ParamName carries the area named by the thrower, such as base, schedule or
                // restore.
                log.Info(String.Format("Argument Error: {0} => {1}", argexc.Message, argexc.ParamName));
                exitCode = 3;
            }
            catch (Exception exc)
            {
                log.Info("Operation failed!");

                log.Error(exc.ToString());

                log.Error(exc.Message.ToString());

                exitCode = 4;
            }
            finally
            {
                // In debug mode the console stays open until a key is pressed, and only then is
                // the exit code returned.
                if (cmdLine.Debug)
                {
                    Console.Write("Press any key to continue . . .");
                    Console.ReadKey();
                }
                Environment.Exit(exitCode);
            }

        }
        
        /// <summary>
        /// Rebuilds the command line for logging with the password and newpass values hidden. Each
        /// argument's key is the text before the first '=' or ':', with leading '-' and '/'
        /// removed, compared in lowercase. An inline value keeps its prefix, so --password=abc
        /// becomes --password=****; a bare key masks the whole next argument, so /newpass xyz
        /// becomes /newpass ****.
        /// </summary>
        private static string MaskedCommandLine()
        {
            var parts = new List<string>();
            bool valueFollows = false;
            foreach (string arg in Environment.GetCommandLineArgs())
            {
                if (valueFollows)
                {
                    parts.Add("****");
                    valueFollows = false;
                    continue;
                }
                int sep = arg.IndexOfAny(new[] { '=', ':' });
                string key = (sep >= 0 ? arg.Substring(0, sep) : arg).TrimStart('-', '/').ToLowerInvariant();
                if (key == "password" || key == "newpass")
                {
                    if (sep >= 0)
                        parts.Add(arg.Substring(0, sep + 1) + "****");
                    else
                    {
                        parts.Add(arg);
                        valueFollows = true;
                    }
                }
                else
                    parts.Add(arg);
            }
            return string.Join(" ", parts);
        }

        private static void Login()
        {
            refetNet.Login(cmdLine.Password);
        }

        /// <summary>
        /// Maps the decoded target to RefetNet's special keys; for Other the snapshot name goes to
        /// a separate Restore overload.
        /// </summary>
        private static void Restore()
        {
            if (cmdLine.RestoreTo == CommandLineOptions.EnumRestoreTo.Baseline)
            {
                refetNet.Restore(RefetNet.RestoreSpecialKeys.ToBaseline, !cmdLine.NoRestart);
            }
            else if (cmdLine.RestoreTo == CommandLineOptions.EnumRestoreTo.Latest)
            {
                refetNet.Restore(RefetNet.RestoreSpecialKeys.ToLatest, !cmdLine.NoRestart);
            }
            else if (cmdLine.RestoreTo == CommandLineOptions.EnumRestoreTo.Current)
            {
                refetNet.Restore(RefetNet.RestoreSpecialKeys.ToCurrent, !cmdLine.NoRestart);
            }
            else if (cmdLine.RestoreTo == CommandLineOptions.EnumRestoreTo.Other)
            {
                refetNet.Restore(cmdLine.SnapshotName, !cmdLine.NoRestart);
            }
            else
                throw new ArgumentException("Invalid Argument", "restore");
        }

        /// <summary>
        /// When the name is empty or only whitespace, the snapshot is named with the current local
        /// time in the current culture's format; TrimEnd turns "  " into "", so a timestamp is
        /// used. The description passed is always empty.
        /// </summary>
        private static void TakeSnapshot()
        {
            string snapshotName = DateTime.Now.ToString();

            if (cmdLine.SnapshotName.TrimEnd() != "")
                snapshotName = cmdLine.SnapshotName;


            refetNet.TakeSnapshotEx(
                snapshotName,
                "",
                cmdLine.TakeSnapshotOnDos,
                cmdLine.LockSnapshot,
                !cmdLine.NoRestart);
        }

        /// <summary>
        /// Update and Reset map to separate RefetNet calls, and both take the same restart flag.
        /// </summary>
        private static void Baseline()
        {
            if (cmdLine.BaselineOperation == CommandLineOptions.EnumBaselineOperation.Update)
            {
                refetNet.UpdateBaseline(!cmdLine.NoRestart);
            }
            else if (cmdLine.BaselineOperation == CommandLineOptions.EnumBaselineOperation.Reset)
            {
                refetNet.ResetBaseline(!cmdLine.NoRestart);
            }
            else
                throw new ArgumentException("Invalid Argument", "baseline");
        }

        /// <summary>
        /// Uses the -newpass= value; Main has already logged in with -password= before this runs.
        /// </summary>
        private static void ChangePass()
        {
            refetNet.ChangePass(cmdLine.NewPassword);
        }

        /// <summary>
        /// Column widths are minimums: {1,-16} left-aligns and pads a name to 16 characters, but a
        /// longer name is printed whole and pushes the later columns to the right.
        /// </summary>
        private static void PrintSnapshotList()
        {
            Console.WriteLine("Snapshot List:");
            string headline = string.Format("{0,-2} | {1,-16} | {2,-30} | {3,-20}",
                    "", "Name",
                    "Description",
                    "Date");
            Console.WriteLine(headline);

            foreach (var item in refetNet.SnapshotsInfo)
            {
                var entry = string.Format("{0,-2} | {1,-16} | {2,-30} | {3,-20}",
                    item.Key, item.Name, item.Description, item.Date.ToString());
                Console.WriteLine(entry);
            }
        }

        /// <summary>
        /// Sets the restore mode and then tells the tray about it. Disable maps to manual and
        /// Restart to automatic on restart; Other uses the day/week schedule with the fixed
        /// arguments shown. A mode with no branch, such as Idle, throws ArgumentException, which
        /// Main reports with exit code 3.
        /// </summary>
        private static void Schedule()
        {
            if (cmdLine.ScheduleMode == CommandLineOptions.EnumScheduleMode.Disable)
            {
                refetNet.Schedule(REF_CONF_RM.REF_CONF_RM_MANUAL);
            }
            else if (cmdLine.ScheduleMode == CommandLineOptions.EnumScheduleMode.Restart)
            {
                refetNet.Schedule(REF_CONF_RM.REF_CONF_RM_AUTO, ReAutoType.ReA_Restart, 0, 0, 0);
            }
             else if (cmdLine.ScheduleMode == CommandLineOptions.EnumScheduleMode.Disable)
             {
                 refetNet.Schedule(REF_CONF_RM.REF_CONF_RM_MANUAL);
             }
             else if (cmdLine.ScheduleMode == CommandLineOptions.EnumScheduleMode.Other)
            {
                log.Info("ScheduleMode => Other");
                refetNet.Schedule(REF_CONF_RM.REF_CONF_RM_SCHEDULE, ReAutoType.ReA_DayWeek, 6, 15, 34);
            }
            else
                throw new ArgumentException("Invalid Argument", "schedule");

            try
            {
                // The mode is read back from the global configuration instead of taken from the
                // request; an unexpected value leaves remode empty, and the empty message is still
                // broadcast.
                string remode = "";
                
                switch (SmartRecoveryNet.RefetNet.Instance.GlobalConfiguration.Remode)
                { 
                    case REF_CONF_RM.REF_CONF_RM_AUTO:
                    case REF_CONF_RM.REF_CONF_RM_SCHEDULE:
                        remode = "MessageAuto";
                        break;
                    case REF_CONF_RM.REF_CONF_RM_MANUAL:
                        remode = "MessageManual";
                        break;
                    default: 
                        log.Error("Invalid Remode state");
                        break;
                }

               
                    log.DebugFormat("Sending {0} to tray", remode);
                    // Broadcast over Windows messages on the ChannelRestoreModeChanged channel;
                    // any failure here is only logged, so the schedule change still counts as a
                    // success.
                    IXDBroadcast broadcast = XDBroadcast.CreateBroadcast(XDTransportMode.WindowsMessaging);
                    broadcast.SendToChannel("ChannelRestoreModeChanged",remode);

            }
            catch (Exception ex)
            {
                log.Error("Failed to send message to the tray", ex);
            }
        }

        /// <summary>
        /// Removes every dash from the serial code, so AB-12-CD becomes AB12CD, and writes it back
        /// through the setter before registering. After that, every process with the tray's name is
        /// killed.
        /// </summary>
        private static void Register()
        {
            // All the dashes (-) should be removed from the serial code
            cmdLine.SerialCode = cmdLine.SerialCode.Replace("-", "");
            refetNet.Register(cmdLine.OrgName, cmdLine.SerialCode);


            string procName = "SmartRecoveryTray";

            // The try wraps the whole loop, so the first Kill that throws stops the remaining
            // kills; the error is logged and registration still reports success.
            try
            {
                // kill the smart recovery tray;
                Process[] proc = Process.GetProcessesByName(procName);
                foreach (var p in proc)
                {
                    log.DebugFormat("Killing {0}...", p.ProcessName);
                    p.Kill();
                    log.DebugFormat("{0} killed successfully ...", p.ProcessName);
                }
            }
            catch (Exception ex)
            {
                log.Error(String.Format("Failed to close \"{0}\"", procName), ex);
            }
        }

        /// <summary>
        /// Uses the same target mapping as Restore; with no uninstall target option the parser
        /// stored "current", so the call goes to ToCurrent.
        /// </summary>
        private static void Uninstall()
        {
            if (cmdLine.RestoreTo == CommandLineOptions.EnumRestoreTo.Baseline)
            {
                refetNet.Uninstall(RefetNet.RestoreSpecialKeys.ToBaseline, !cmdLine.NoRestart);
            }
            else if (cmdLine.RestoreTo == CommandLineOptions.EnumRestoreTo.Latest)
            {
                refetNet.Uninstall(RefetNet.RestoreSpecialKeys.ToLatest, !cmdLine.NoRestart);
            }
            else if (cmdLine.RestoreTo == CommandLineOptions.EnumRestoreTo.Current)
            {
                refetNet.Uninstall(RefetNet.RestoreSpecialKeys.ToCurrent, !cmdLine.NoRestart);
            }
            else if (cmdLine.RestoreTo == CommandLineOptions.EnumRestoreTo.Other)
            {
                refetNet.Uninstall(cmdLine.SnapshotName, !cmdLine.NoRestart);
            }
            else
                throw new ArgumentException("Invalid Argument", "uninstall");

        }

        /// <summary>
        /// Parses the level with Convert.ToInt32 and writes it to the configuration with no range
        /// check here. Text like "abc" raises FormatException and "99999999999" raises
        /// OverflowException; both are logged and rethrown, reaching Main's generic catch and exit
        /// code 4.
        /// </summary>
        private static void WarningScale()
        {

            int value = -1;

            try
            {
                if (cmdLine.WarningScale == "")
                {
                    log.Info("Warning level: " + refetNet._refet.Configuration.ProtectAreaWarningScale.ToString() + "%");
                }
                else
                {
                    value = System.Convert.ToInt32(cmdLine.WarningScale);
                    refetNet._refet.Configuration.ProtectAreaWarningScale = value;
                }
            }
            catch (System.FormatException ex)
            {
                log.Error("Invalid Warning value!");
                throw ex;
            }
            catch (System.OverflowException ex)
            {
                log.Error("Invalid Warning value!");
                throw ex;
            }
        }
        
        private static void DetectWindowsUpdate()
        {
            bool value = (bool)cmdLine.Value;
        }
    }
}
