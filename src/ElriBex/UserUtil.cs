using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Management;

namespace ElriBex
{
  /// <summary>
  /// This is a combination of several classes that 
  /// handles a lot of the session notification mess.
  /// </summary>
  public static class UserUtil
  {
    // These are for the RegisterForSessionWithFlags() method, which allows
    //   us to register for notifications coming from running instances of this program
    internal const int NOTIFY_FOR_THIS_SESSION = 0;
    /// <summary>
    /// Flag for WTSRegisterSessionNotification: 0 limits notices to the caller's session, 1 reports
    /// changes in every session.
    /// </summary>
    internal const int NOTIFY_FOR_ALL_SESSIONS = 1;

    // Win32 constants defined in winuser.h
    internal const int WM_WTSSESSION_CHANGE = 0x2B1;

    // wParam values passed along with the WM_WTSSESSION_CHANGE Windows message
    internal enum WTSMessage
    {
      /// <summary>
      /// The wParam names the kind of change; the lParam of the same message carries the session
      /// id.
      /// </summary>
      WTS_CONSOLE_CONNECT = 0x1,
      WTS_CONSOLE_DISCONNECT = 0x2,
      WTS_REMOTE_CONNECT = 0x3,
      WTS_REMOTE_DISCONNECT = 0x4,
      WTS_SESSION_LOGON = 0x5,
      WTS_SESSION_LOGOFF = 0x6,
      WTS_SESSION_LOCK = 0x7,
      WTS_SESSION_UNLOCK = 0x8,
      WTS_SESSION_REMOTE_CONTROL = 0x9
    }

    //
    // Win32 functions we need to P/Invoke (declared in Wtsapi32.dll)
    //
    [DllImport("WtsApi32.dll")]
    internal static extern bool WTSRegisterSessionNotification(
      IntPtr hWnd,
      [MarshalAs(UnmanagedType.U4)] Int32 dwFlags
      );

    /// <summary>
    /// Every window registered for notification must be unregistered before its handle is
    /// destroyed.
    /// </summary>
    [DllImport("WtsApi32.dll")]
    internal static extern bool WTSUnRegisterSessionNotification(IntPtr hWnd);

    /// <summary>
    /// Returns 0xFFFFFFFF, read as -1 here, when no session is attached to the physical console,
    /// for example during a switch.
    /// </summary>
    [DllImport("kernel32.dll")]
    internal static extern int WTSGetActiveConsoleSessionId();
  }
}
