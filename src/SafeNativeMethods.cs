using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace BelraTro.ReallySimpleIM
{
  /// <summary>
  /// Platform invokes of user32.dll.  Where user32.dll is missing (e.g. Mono) these throw DllNotFoundException, which the callers catch.
  /// </summary>
  internal static class SafeNativeMethods
  {
    internal const int WmHotKey = 0x0312;
    /// <summary>
    /// Win32 error code to compare with Win32Exception.NativeErrorCode from RegisterHotKey, to tell
    /// that another registration already holds the key.
    /// </summary>
    internal const int ERROR_HOTKEY_ALREADY_REGISTERED = 1409;

    /// <summary>
    /// Register and unregister use the same id, so UnregisterHotKey removes exactly the key that
    /// RegisterHotKey added.
    /// </summary>
    internal const int HotKeyId = 0;
    const int ASFW_ANY = -1;
    const int SW_RESTORE = 9;

    [DllImport("user32.dll", EntryPoint = "AllowSetForegroundWindow", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    static extern bool NativeAllowSetForegroundWindow(int dwProcessId);

    [DllImport("user32.dll", EntryPoint = "ShowWindow")]
    [return: MarshalAs(UnmanagedType.Bool)]
    static extern bool NativeShowWindow(IntPtr hWnd, int nCmdShow);

    [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
    [return: MarshalAs(UnmanagedType.Bool)]
    static extern bool NativeSetForegroundWindow(IntPtr hWnd);

    [DllImport("user32.dll", EntryPoint = "FlashWindow")]
    [return: MarshalAs(UnmanagedType.Bool)]
    static extern bool NativeFlashWindow(IntPtr hWnd, [MarshalAs(UnmanagedType.Bool)] bool bInvert);

    [DllImport("user32.dll", EntryPoint = "RegisterHotKey", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    static extern bool NativeRegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

    [DllImport("user32.dll", EntryPoint = "UnregisterHotKey", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    static extern bool NativeUnregisterHotKey(IntPtr hWnd, int id);

    /// <summary>Allows any process, such as the running instance, to set the foreground window.</summary>
    internal static void AllowSetWindowForeground()
    {
      // ASFW_ANY grants the right to every process, not to one process id.
      NativeAllowSetForegroundWindow(ASFW_ANY);
    }

    internal static void ShowWindow(IntPtr hWnd)
    {
      // SW_RESTORE returns a minimized or maximized window to its normal size and position.
      NativeShowWindow(hWnd, SW_RESTORE);
    }

    internal static void SetForegroundWindow(IntPtr hWnd)
    {
      NativeSetForegroundWindow(hWnd);
    }

    internal static void FlashWindow(IntPtr hWnd, bool invert)
    {
      NativeFlashWindow(hWnd, invert);
    }

    /// <summary>Registers a global hot key without modifiers for the window, under the id that WmHotKey reports.</summary>
    /// <exception cref="Win32Exception">The hot key could not be registered.</exception>
    internal static void RegisterHotKey(IntPtr hWnd, Keys key)
    {
      // Only the key code bits are passed, so modifier flags in key are dropped, and fsModifiers
      // is zero.
      if (!NativeRegisterHotKey(hWnd, HotKeyId, 0, (uint)(key & Keys.KeyCode)))
        throw new Win32Exception(Marshal.GetLastWin32Error());
    }

    internal static void UnregisterHotKey(IntPtr hWnd)
    {
      NativeUnregisterHotKey(hWnd, HotKeyId);
    }
  }
}
