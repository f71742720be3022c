using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.Management;

namespace ElriBex
{
    /// <summary>
    /// Static helpers for window state, sleep and screen-saver control, tray icon position, and
    /// session-change notification. Session state is held in static fields, so only one registered
    /// window is tracked at a time.
    /// </summary>
    public class SquirrelsWindowsSystemFunctions
    {
        public enum ProcessWindowUpdate : int
        {
            Activate,
            Maximize,
            Restore,
            ShowMaximized
        }

        #region private vars

        /// <summary>
        /// Set on registration to this process's session ID and compared with the active console
        /// session in WndProc. Null means nothing is registered.
        /// </summary>
        public static int? CurrentUserIdRunningApp = null;
        private static RoutedEventHandler UserChangedHandler = null;

        public static bool SleepDisabled = false;
        #endregion

        #region public functions

        /// <summary>
        /// Brings a process window to the front and activates it.
        /// credit: http://stackoverflow.com/questions/916396/how-do-you-activate-a-process-window-programmatically-from-a-wpf-application
        /// </summary>
        /// <param name="process"></param>
        /// <returns></returns>
        public static bool ActivateProcessWindow(Process process)
        {
            return UpdateProcessWindow(process, ProcessWindowUpdate.Activate);
        }

        /// <summary>
        /// Disables the windows sleep (_does not fail if already disabled_)
        /// </summary>
        public static void DisableSleep()
        {
            SquirrelsCommonLogger.WriteLine("[SQWPF] Disabling sleep", SquirrelsCommonLogger.SquirrelsCommonLoggingLevel.Verbose);
            // The screen saver is stopped before the execution state is set, and the monitor is
            // woken afterwards, so the display comes back on.
            StopScreenSaver();
            try
            {
                // ES_CONTINUOUS has the effect of OR'ing these values to the current thread execution state.
                SleepUtil.SetThreadExecutionState(SleepUtil.EXECUTION_STATE.ES_SYSTEM_REQUIRED | SleepUtil.EXECUTION_STATE.ES_DISPLAY_REQUIRED | SleepUtil.EXECUTION_STATE.ES_CONTINUOUS);
                SleepDisabled = true;
                SquirrelsCommonLogger.WriteLine("[SQWPF] Sleep disabled", SquirrelsCommonLogger.SquirrelsCommonLoggingLevel.Verbose);
            }
            catch (Exception ee)
            {
                SquirrelsCommonLogger.WriteLine("[SQWPF] Unable to disable sleep. Exception: " + ee.Message, SquirrelsCommonLogger.SquirrelsCommonLoggingLevel.Production);
            }

            // This runs even if setting the execution state failed.
            WakeMonitorFromSleep();
        }

        /// <summary>
        /// Enables the windows sleep (_does not fail if already enabled_)
        /// </summary>
        public static void EnableSleep()
        {
            SquirrelsCommonLogger.WriteLine("[SQWPF] Enabling sleep", SquirrelsCommonLogger.SquirrelsCommonLoggingLevel.Verbose);

            try
            {
                // ES_CONTINUOUS with no other flags clears the system- and display-required flags
                // set by DisableSleep.
                SleepUtil.SetThreadExecutionState(SleepUtil.EXECUTION_STATE.ES_CONTINUOUS);
                SquirrelsCommonLogger.WriteLine("[SQWPF] Sleep enabled", SquirrelsCommonLogger.SquirrelsCommonLoggingLevel.Verbose);
                SleepDisabled = false;
            }
            catch (Exception ee)
            {
                SquirrelsCommonLogger.WriteLine("[SQWPF] Unable to enable sleep. Exception: " + ee.Message, SquirrelsCommonLogger.SquirrelsCommonLoggingLevel.Production);
            }
        }

        /// <summary>
        /// Return true if the process window has been maximized
        /// </summary>
        /// <param name="process"></param>
        /// <returns></returns>
        public static bool GetIsProcessWindowMaximized(Process process)
        {
            if (process == null)
            {
                return false;
            }
            // Tests the WS_MAXIMIZE bit of the main window's style. A process with no main window
            // has a zero handle.
            int style = Win32.GetWindowLong(process.MainWindowHandle, Win32.GWL_STYLE);
            if ((style & Win32.WS_MAXIMIZE) == Win32.WS_MAXIMIZE)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Return true if the process window has been minimized
        /// </summary>
        /// <param name="process"></param>
        /// <returns></returns>
        public static bool GetIsProcessWindowMinimized(Process process)
        {
            if (process == null)
            {
                return false;
            }
            int style = Win32.GetWindowLong(process.MainWindowHandle, Win32.GWL_STYLE);
            if ((style & Win32.WS_MINIMIZE) == Win32.WS_MINIMIZE)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks to see if the screen saver is active(not necessarily running)
        /// </summary>
        /// <returns></returns>
        public static bool GetIsScreenSaverActive()
        {
            bool isScreenSaverActive = false;
            SleepUtil.SystemParametersInfo(SleepUtil.SPI_GETSCREENSAVEACTIVE, 0, ref isScreenSaverActive, 0);
            return isScreenSaverActive;
        }
        /// <summary>
        /// Returns true if the screen saver is currently running (intended to be used in conjunction with GetIsScreenSaverActive
        /// so that the call check is short-circuited if no screen saver is active)
        /// NOTE: Currently only supports Windows XP and later
        /// </summary>
        /// <returns></returns>
        public static bool GetIsScreenSaverRunning()
        {
            // Check for screen saver only if one is active
            if (GetIsScreenSaverActive() == false)
                return false;

            bool isScreenSaverRunning = false;
            SleepUtil.SystemParametersInfo(SleepUtil.SPI_GETSCREENSAVERRUNNING, 0, ref isScreenSaverRunning, 0);
            return isScreenSaverRunning;
        }

        /// <summary>
        /// Return true if the process window topmost property has been set
        /// </summary>
        /// <param name="process"></param>
        /// <returns></returns>
        public static bool GetIsProcessWindowTopmost(Process process)
        {
            if (process == null)
            {
                return false;
            }
            int style = Win32.GetWindowLong(process.MainWindowHandle, Win32.GWL_EXSTYLE);
            if ((style & Win32.WS_EX_TOPMOST) == Win32.WS_EX_TOPMOST)
            {
                return true;
            }
            return false;
        }

        public static System.Drawing.Rectangle? GetNotifyIconPosition(System.Windows.Forms.NotifyIcon icon)
        {
            // Shell_NotifyIconGetRect exists only on Windows 7 and later (6.1+), so earlier
            // versions return null. This test also rejects any later version whose minor number is
            // 0.
            if (SquirrelsWindowsEnvironment.OsVersion.Version.Major >= 6 && SquirrelsWindowsEnvironment.OsVersion.Version.Minor > 0)
            {
                IconUtil.NOTIFYICONIDENTIFIER identifier;
                identifier = new IconUtil.NOTIFYICONIDENTIFIER();
                // cbSize has to be the marshalled struct size, or the shell call fails.
                identifier.cbSize = (uint)Marshal.SizeOf(typeof(IconUtil.NOTIFYICONIDENTIFIER));
                identifier.hWnd = IconUtil.GetIconHandler(icon);
                identifier.uID = (uint)IconUtil.GetIconId(icon);

                IconUtil.RECT location;
                location = new IconUtil.RECT();
                int result = IconUtil.Shell_NotifyIconGetRect(ref identifier, ref location);
                // A result of zero means success (S_OK). Any other HRESULT gives null.
                if (result != 0)
                    return null;
                // The native RECT holds edges, and Rectangle wants width and height. Example: left
                // 100, right 116 gives width 16.
                System.Drawing.Rectangle rect = new System.Drawing.Rectangle(location.left, location.top,
                                                                             location.right - location.left,
                                                                             location.bottom - location.top);
                return rect;
            }
            else
            {
                return null;
            }
        }

        public static string GetOperatingSystemName()
        {
            string opsysStr = System.Environment.OSVersion.Version.ToString();
            string os = "";

            // Checks run in order and the first substring match wins. A version that matches
            // nothing is reported as "Windows" and its version number.
            if (opsysStr.Contains("1.04"))
            {
                os = "Windows 1.0";
            }
            else if (opsysStr.Contains("2.11"))
            {
                os = "Windows 2.0";
            }
            else if (opsysStr.StartsWith("3.0."))
            {
                os = "Windows 3.0";
            }
            else if (opsysStr.Contains("3.10.528"))
            {
                os = "Windows NT 3.1";
            }
            else if (opsysStr.Contains("3.11 3.11"))
            {
                os = "Windows for Workgroups";
            }
            else if (opsysStr.Contains("3.5 3.5.807"))
            {
                os = "Windows NT Workstation";
            }
            else if (opsysStr.Contains("3.51 3.51.1057"))
            {
                os = "Windows NT Workstation";
            }
            else if (opsysStr.Contains("4.0.950"))
            {
                os = "Windows 95";
            }
            else if (opsysStr.Contains("4.0.1381"))
            {
                os = "Windows NT Workstation 4.0";
            }
            else if (opsysStr.Contains("4.1.1998"))
            {
                os = "Windows 98";
            }
            else if (opsysStr.Contains("4.1.2222"))
            {
                os = "Windows 98 Second Edition";
            }
            else if (opsysStr.Contains("4.90.3000"))
            {
                os = "Windows Me";
            }
            else if (opsysStr.Contains("5.0.2195"))
            {
                os = "Windows 2000 Professional";
            }
            else if (opsysStr.Contains("5.1.2600"))
            {
                os = "Windows XP";
            }
            else if (opsysStr.Contains("5.2.3790"))
            {
                os = "Windows XP Professional x64 Edition";
            }
            else if (opsysStr.Contains("6.0.6000"))
            {
                os = "Windows Vista";
            }
            else if (opsysStr.Contains("6.0.6002"))
            {
                os = "Windows Vista SP2";
            }
            else if (opsysStr.Contains("6.1.7600"))
            {
                os = "Windows 7";
            }
            else if (opsysStr.StartsWith("6.2."))
            {
                os = "Windows 8";
            }
            else
            {
                os = "Windows " + opsysStr;
            }
            return os;

        }

        /// <summary>
        /// Get the username the process is running under.  Or "NO OWNER" for system processes like "System" itself.
        /// Credit: http://stackoverflow.com/questions/4192517/find-out-which-windows-user-owns-a-process-in-c-sharp
        /// </summary>
        /// <param name="processId"></param>
        /// <returns></returns>
        public static string GetProcessOwner(int processId)
        {
            string query = "SELECT * FROM Win32_Process WHERE ProcessID = " + processId;
            try
            {
                //Create the selectquery object from the query string
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
                //Process each Mgmt object in the result
                using (ManagementObjectCollection managementObjectCollection = searcher.Get())
                foreach (ManagementObject obj in managementObjectCollection)
                {
                    string[] results = new string[] { string.Empty, string.Empty };
                    // GetOwner fills the array with the user first and the domain second. A return
                    // value of 0 means success.
                    int returnVal = Convert.ToInt32(obj.InvokeMethod("GetOwner", results));

                    if (returnVal == 0)
                    {
                        //Return DOMAIN\user
                        return results[1] + "\\" + results[0];
                    }
                }
            }
            catch (Exception ee)
            {
                SquirrelsCommonLogger.WriteLine("Exception getting process owner by ID: " + ee.Message);
                return "QUERY FAILURE";
            }

            return "NO OWNER";
        }

        /// <summary>
        /// Maximizes a processes window
        /// </summary>
        /// <param name="processWindowUpdate"></param>
        /// <returns></returns>
        public static bool MaximizeProcessWindow(Process process)
        {
            return UpdateProcessWindow(process, ProcessWindowUpdate.ShowMaximized);
        }

        /// <summary>
        /// Adds a hook to a window to monitor when the user session in the app has changed.
        /// </summary>
        /// <param name="window"></param>
        /// <returns></returns>
        public static bool RegisterSessionChangeHandler(Window window, RoutedEventHandler userChangedHandler)
        {
            if (window == null || userChangedHandler == null)
                return false;

            // The handle is zero until the window has been shown or its source created, and then
            // registration returns false.
            IntPtr handle = new WindowInteropHelper(window).Handle;
            if (handle == IntPtr.Zero)
                return false;

            // http://msdn.microsoft.com/en-us/library/windows/apps/ms632599.aspx
            HwndSource source = HwndSource.FromHwnd(handle);
            // credit: http://stackoverflow.com/questions/6762608/detecting-a-log-off-event-using-c-sharp-winforms
            source.AddHook(new HwndSourceHook(WndProc));
            bool result = UserUtil.WTSRegisterSessionNotification(handle, UserUtil.NOTIFY_FOR_THIS_SESSION);
            if (result == false)
                return false;

            // The session ID is recorded only after notification registration succeeds, and
            // WndProc compares against it.
            CurrentUserIdRunningApp = Process.GetCurrentProcess().SessionId;
            UserChangedHandler = userChangedHandler;

            return true;
        }
        /// <summary>
        /// Stopps the screen saver if it is running (does nothing if not)
        /// Credit: http://www.codeproject.com/Articles/19467/Dos-Attack-Safe-C-Screen-Saver
        /// </summary>
        private static void StopScreenSaver()
        {
            if (GetIsScreenSaverRunning())
            {
                SquirrelsCommonLogger.WriteLine("[SQWPF] Screen saver running.  Stop it", SquirrelsCommonLogger.SquirrelsCommonLoggingLevel.Verbose);
                // Find screensaver desktop
                IntPtr hDesk = SleepUtil.OpenDesktop(
                    "Screen-saver",
                    0,
                    false,
                    129u /* DESKTOP_READOBJECTS | DESKTOP_WRITEOBJECTS */);
                // if found, kill it by closing it via the desktop
                if (hDesk != System.IntPtr.Zero)
                {
                    // The callback is invoked for each window on the screen-saver desktop. The
                    // desktop handle is closed afterwards.
                    SleepUtil.EnumDesktopWindows(hDesk, SleepUtil.KillScreenSaverFunc, IntPtr.Zero);
                    SleepUtil.CloseDesktop(hDesk);
                    SquirrelsCommonLogger.WriteLine("[SQWPF] Screen saver stopped by closing desktop", SquirrelsCommonLogger.SquirrelsCommonLoggingLevel.Verbose);
                }
                else
                {
                    // Or by posting a close message to the 
                    // windows on the current desktop
                    IntPtr wnd = SleepUtil.GetForegroundWindow();
                    SleepUtil.PostMessage(wnd, SleepUtil.WM_CLOSE, 0, 0);
                    SquirrelsCommonLogger.WriteLine("[SQWPF] Screen saver stopped by closing hwnd", SquirrelsCommonLogger.SquirrelsCommonLoggingLevel.Verbose);
                }
            }
        }

        /// <summary>
        /// Sets the monitor to "on" and wakes it up
        /// Credit: http://stackoverflow.com/questions/5050503/how-to-wake-up-the-monitor
        /// </summary>
        public static void WakeMonitorFromSleep()
        {
            SquirrelsCommonLogger.WriteLine("[SQWPF] Turning monitor on", SquirrelsCommonLogger.SquirrelsCommonLoggingLevel.Verbose);
            try
            {
                // A relative mouse move of one pixel counts as user input, which wakes a monitor
                // that has powered down.
                Win32.mouse_event(Win32.MOUSEEVENTF.MOUSEEVENTF_MOVE, 0, 1, 0, UIntPtr.Zero);
                SquirrelsCommonLogger.WriteLine("[SQWPF] Monitor turned on", SquirrelsCommonLogger.SquirrelsCommonLoggingLevel.Verbose);
            }
            catch (Exception ee)
            {
                SquirrelsCommonLogger.WriteLine("[SQWPF] Unable to turn monitor on. Exception: " + ee.Message, SquirrelsCommonLogger.SquirrelsCommonLoggingLevel.Production);
            }
        }
        /// <summary>
        /// Restore a process window to its normal (non min or max) state
        /// </summary>
        /// <param name="processWindowUpdate"></param>
        /// <returns></returns>
        public static bool RestoreProcessWindow(Process process)
        {
            return UpdateProcessWindow(process, ProcessWindowUpdate.Restore);
        }

        /// <summary>
        /// Set the process window topmost flag
        /// (or remove the topmost flag)
        /// </summary>
        /// <param name="process"></param>
        /// <param name="topmost"></param>
        /// <returns></returns>
        public static bool SetProcessWindowTopmost(Process process, bool topmost)
        {
            if (process == null)
            {
                return false;
            }

            // TopMost inserts the window above all non-topmost windows. NoTopMost places it above
            // all non-topmost windows again, which clears the flag.
            IntPtr insertAfter = Win32.HWND.TopMost;
            if (topmost == false)
            {
                insertAfter = Win32.HWND.NoTopMost;
            }

            bool result = false;
            Win32.RECT originalPos;
            originalPos = new Win32.RECT();
            // The current rectangle is passed back in unchanged, so only the z-order changes and
            // the window neither moves nor resizes.
            Win32.GetWindowRect(process.MainWindowHandle, ref originalPos);
            try
            {
                result = Win32.SetWindowPos(process.MainWindowHandle, insertAfter, originalPos.Left, originalPos.Top, originalPos.Right - originalPos.Left, originalPos.Bottom - originalPos.Top, Win32.SWP.SHOWWINDOW);
            }
            catch (Exception ee)
            {
                SquirrelsCommonLogger.WriteLine("[SQWPF] ERROR: Unable to set process window topmost (" + topmost.ToString() + ").  Exception: " + ee.Message);
            }

            return result;
        }

        /// <summary>
        /// Removes the session change hook from the window
        /// </summary>
        /// <param name="window"></param>
        /// <returns></returns>
        public static bool UnregisterSessionChangeHandler(Window window)
        {
            if (window == null)
                return false;

            IntPtr handle = new WindowInteropHelper(window).Handle;
            if (handle == IntPtr.Zero)
                return false;

            // http://msdn.microsoft.com/en-us/library/windows/apps/ms632599.aspx
            HwndSource source = HwndSource.FromHwnd(handle);
            // credit: http://stackoverflow.com/questions/6762608/detecting-a-log-off-event-using-c-sharp-winforms
            source.RemoveHook(new HwndSourceHook(WndProc));
            bool result = UserUtil.WTSUnRegisterSessionNotification(new WindowInteropHelper(window).Handle);
            if (result == false)
                return false;

            CurrentUserIdRunningApp = null;
            UserChangedHandler = null;

            return true;
        }
        /// <summary>
        /// Updates a process window based on the enumeration provided
        /// </summary>
        /// <param name="processWindowUpdate"></param>
        /// <returns></returns>
        public static bool UpdateProcessWindow(Process process, ProcessWindowUpdate update)
        {
            if (process == null)
            {
                return false;
            }

            bool activate = false; // activate and ensure it's in the foreground
            // -1 means no ShowWindow call. Only one of activate and showCommand is set for any
            // update value.
            int showCommand = -1; // show command for the window (maximize or restore)
            switch (update)
            {
                case ProcessWindowUpdate.Activate:
                    activate = true;
                    break;
                case ProcessWindowUpdate.Maximize:
                    showCommand = Win32.SW_MAXIMIZE;
                    break;
                case ProcessWindowUpdate.ShowMaximized:
                    showCommand = Win32.SW_MAXIMIZE;
                    break;
                case ProcessWindowUpdate.Restore:
                    // 9 is the ShowWindow command that restores a minimized or maximized window.
                    showCommand = 9; // SW_RESTORE
                    break;
                default:
                    return false;
            }

            bool result = false;
            if (activate == true)
            {
                try
                {
                    result = Win32.SetForegroundWindow(process.MainWindowHandle);
                }
                catch (Exception ee)
                {
                    SquirrelsCommonLogger.WriteLine("[SQWPF] ERROR: Unable to activate process window.  Exception: " + ee.Message);
                }
            }
            if (showCommand > -1)
            {
                try
                {
                    // Success is counted only when ShowWindow returns 1, so a window that was
                    // hidden before the call reports false.
                    result = (Win32.ShowWindow(process.MainWindowHandle, showCommand) == 1);
                }
                catch (Exception ee)
                {
                    SquirrelsCommonLogger.WriteLine("[SQWPF] ERROR: Unable to " + update.ToString().ToLower() + " process window.  Exception: " + ee.Message);
                }
            }

            return result;
        }
        #endregion

        #region private functions
        private static IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case UserUtil.WM_WTSSESSION_CHANGE:
                    int currentConsoleSession = UserUtil.WTSGetActiveConsoleSessionId();
                    // 1 == logging out and 0 is fast user switch
                    int eventId = wParam.ToInt32();
                    // Fires only when a handler is registered and the active console session
                    // differs from the recorded one. The wParam event ID is not used.
                    if (UserChangedHandler != null && CurrentUserIdRunningApp.HasValue && (currentConsoleSession != CurrentUserIdRunningApp.Value || CurrentUserIdRunningApp.HasValue == false))
                    {
                        // The handler is called with null sender and null args.
                        UserChangedHandler(null, null);
                    }
                    break;
                default:
                    break;
            }
            // handled is never set, so the message still goes on to WPF's normal processing.
            return IntPtr.Zero;
        }
        #endregion
    }

}
