/*
 * Entry point that checks the recovery product is installed, reads the enable or disable flag, and
 * hands the change to WinUpdateSrv.exe in the startup folder, reporting the outcome in message
 * boxes. Enabling is allowed only once the recovery configuration reports the no-recovery mode.
 * Success of either action is judged only by the helper's exit code within a 20-second wait.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Diagnostics;
using System.Diagnostics.PerformanceData;
using SmartRecoveryNet;

namespace WindowsUpdateStatusChanger
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            
            if (RefetNet.Instance.State != Refetched.REF_STATE.REF_S_DONE)
            {
                MessageBox.Show(null, "SmartRecovery is not installed!", "SmartRecovery", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
                return;
            }

            String currentPath = Application.StartupPath;
            String WinUpdateSrvFullPath = Path.Combine(currentPath, "WinUpdateSrv.exe");
            
            // This call may end the process when help is requested or no arguments are passed.
            CommandLineOptions.Instance.ParseCommandLine();

            String paramString = String.Empty;
            if (CommandLineOptions.Instance.Enable)
            {
                // Retry re-reads the global configuration, so the loop ends only once the user has
                // changed the mode elsewhere; Cancel leaves without starting the helper.
                while (RefetNet.Instance.GlobalConfiguration.Remode != Refetched.REF_CONF_RM.REF_CONF_RM_NORECVOERY)
                {
                    DialogResult dialogResult = MessageBox.Show(null, "In order to use Windows update, please change the recovery mode to \"Manual restore\".", "SmartRecovery", MessageBoxButtons.RetryCancel, MessageBoxIcon.Information);
                    if (dialogResult == DialogResult.Cancel)
                    {                        
                        return;
                    }
                }

                paramString = "/enablewu";
            }
            else if (CommandLineOptions.Instance.Disable)
            {
                paramString = "/disablewu";
            }

            // paramString stays empty when neither flag was set, and then the program just ends.
            if (paramString.Trim().Length > 0)
            {
                Process p = Process.Start(WinUpdateSrvFullPath, paramString);
                if(p != null)
                {                     
                    bool exited = p.WaitForExit(20000);
                    // A timeout is reported as error code -1, and the helper process is left
                    // running.
                    int exitCode = exited ? p.ExitCode : -1;
                    if(exited && exitCode == 0) //Success
                    {
                        if (CommandLineOptions.Instance.Enable)
                        {
                            MessageBox.Show(null, "Operation succeed!\n\nPlease remeber to disable the \"Windows update\" before taking a new snapshot or before updating the baseline.\n\nPress OK to open the \"Windows update\" window.", "SmartRecovery", MessageBoxButtons.OK, MessageBoxIcon.Information);                       
                            // The ms-settings URI is started through the shell to open the
                            // Settings page for updates.
                            Process.Start("ms-settings:windowsupdate"); //open the "Windows update"
                        }
                        else
                            MessageBox.Show(null, "Operation succeed!", "SmartRecovery", MessageBoxButtons.OK, MessageBoxIcon.Information); 
                    }
                    else //Failure or timeout
                    {
                        MessageBox.Show(null, "Operation failed!\nError code: " + exitCode, "SmartRecovery", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }
    }
}
