/*
 * Registers three named window messages with Windows and keeps the ids it gets back. A caller
 * picks the receiving window either by handle or by title, and can then send any registered
 * message to it with an integer argument. An incoming message id can be mapped back to its name.
 * The singleton registers in its constructor, so the ids exist before the first send. One of the
 * SetClientWindowHandle overloads has to run before SendMessage. Errors are logged rather than
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using log4net;

namespace SmartRecoveryNet
{
    public class WindowsMessages
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(WindowsMessages));

        #region Members

        /// <summary>
        /// RegisterWindowMessage returns the same id for the same string in every process of the
        /// session, so sender and receiver agree on ids just by sharing these names.
        /// </summary>
        public const string MSG_AUTO_RESTORE_MODE = "SRAutoRestoreMode";
        public const string MSG_ACTIVATE = "SRActivate";
        public const string MSG_EXIT = "SRExit";
        private IntPtr _hWnd;
        private string _windowName;
        /// <summary>
        /// Maps each message name to its registered id. It is filled once by Register from the
        /// constructor and only read afterwards.
        /// </summary>
        private Dictionary<string, IntPtr> _windowsMessages = new Dictionary<string, IntPtr>();
        private Dictionary<IntPtr, bool> handledControls = new Dictionary<IntPtr, bool>();
        #endregion 
        
        #region Singelton


        private static WindowsMessages instance; 
        /// <summary>
        /// The instance is created on the first get. The setter lets a caller replace it, or set it
        /// to null so that the next get builds and registers a fresh one.
        /// </summary>
        public static WindowsMessages Instance
        {
            get
            {
                if (instance == null)
                    instance = new WindowsMessages();
                return instance;
            }
            set { instance = value; }
        }
        private WindowsMessages()
        {
            Register();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Clearing _windowName stops SendMessage from looking the window up by title again, so
        /// this handle stays in use until one of the setters is called again.
        /// </summary>
        public void SetClientWindowHandle(IntPtr clientHWnd)
        {
            _windowName = null;
            _hWnd = clientHWnd;
        }

        public void SetClientWindowHandle(string windowName)
        {
            try
            {
                _windowName = windowName;
                // With a null class name, FindWindow matches any top-level window whose title is
                // exactly windowName. If no window matches it returns 0, which SendMessage then
                // rejects.
                _hWnd= (IntPtr)FindWindow(null, windowName);
                log.DebugFormat("WindowsMessages = {0}", _hWnd);
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }

        public void Register()
        {
            try
            {
                // A successful registration returns an id in the range 0xC000 to 0xFFFF. A failure
                // returns 0.
                _windowsMessages.Add(MSG_AUTO_RESTORE_MODE, new IntPtr(RegisterWindowMessage(MSG_AUTO_RESTORE_MODE)));
                _windowsMessages.Add(MSG_ACTIVATE, new IntPtr(RegisterWindowMessage(MSG_ACTIVATE)));
                _windowsMessages.Add(MSG_EXIT, new IntPtr(RegisterWindowMessage(MSG_EXIT)));
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }

        public void SendMessage(string srCommandType, int value)
        {
            try
            {
                // A receiver set by title is looked up again on every send, so a window that was
                // recreated is still found; a handle passed directly is used as it is.
                if (_windowName != null)
                    SetClientWindowHandle(_windowName);
                // This exception is caught and logged below, so a caller with no receiver sees no
                // error and nothing is sent.
                if (_hWnd == IntPtr.Zero)
                    throw new Exception("client handle is 0");
                IntPtr msg;
                _windowsMessages.TryGetValue(srCommandType.ToString(), out msg);
                // SendMessage blocks until the receiving window procedure has handled the message.
                // The value travels as wParam and lParam is always 0.
                SendMessage((int)_hWnd, (int)msg, value, 0);
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            
        }

        /// <summary>
        /// Turns a raw message id back into its name. Any id not registered here, such as an
        /// ordinary system message, gives null, so a window procedure can pass every message
        /// through this method.
        /// </summary>
        public string TryGetMessage(IntPtr msg)
        {
            try
            {
                if (_windowsMessages.ContainsValue(msg))
                {
                    foreach (string windowMsg in _windowsMessages.Keys)
                    {
                        if (msg == _windowsMessages[windowMsg])
                        {
                            return windowMsg;
                        }
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                log.Error(ex);
                return null;
            }
        }
        #endregion

        #region DLL functions

        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error report why a registration returned 0.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int RegisterWindowMessage(string lpString);

        [DllImport("User32.dll", EntryPoint = "FindWindow")]
        public static extern int FindWindow(string lpClassName, string lpWindowName);

        [DllImport("User32.dll")]
        public static extern int SendMessage(int hWnd, // Handle to destination window
                                             int Msg,  // The message
                                             int wParam,  // other information
                                             ref COPYDATASTRUCT lParam);

        [DllImport("User32.dll")]
        public static extern int PostMessage(int hWnd, // Handle to destination window
                                              int Msg,  // The message
                                              int wParam,  // other information
                                              ref COPYDATASTRUCT lParam);
        
        [DllImport("User32.dll")]
        public static extern int SendMessage(
                    int hWnd,       // Handle to window
                    int Msg,        // Message
                    int wParam,     // First message parameter
                    int lParam      // Second message parameter
                    );


        [DllImport("User32.dll")]
        public static extern int PostMessage(
                int hWnd,       // Handle to window
                int Msg,        // Message
                int wParam,     // First message parameter
                int lParam      // Second message parameter
                );

        [DllImport("User32.dll")]
        public static extern bool SetForegroundWindow(int hWnd);
        #endregion

        #region Message Structures
        /// <summary>
        /// The field layout follows the Win32 COPYDATASTRUCT. lpData is marshalled as a
        /// null-terminated ANSI string, and cbData is the byte count the receiver reads from it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }
        #endregion

    }


}
