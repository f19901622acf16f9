/*
 * Declares Win32 imports for registering and unregistering global hot keys, for adding global
 * atoms and for terminating a process. It also defines the WM_HOTKEY message number and a small
 * set of event codes. KeyModifiers carries the flag values RegisterHotKey takes, so members
 * combine with |.
 */
using System;
using System.Runtime.InteropServices;

namespace sellario
{
    public class HotKey
    {
        [Flags]
        public enum KeyModifiers
        {
            None = 0,
            Alt = 1,
            Control = 2,
            Shift = 4,
            Windows = 8
        }

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool RegisterHotKey(IntPtr hWnd, int id, KeyModifiers fsModifiers, int vk);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern int GlobalAddAtom(string lpString);
    }

    class Win32
    {
        public const int WM_HOTKEY = 0x0312;
    }

    class WindowAppBar
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool TerminateProcess(IntPtr hProcess, uint uExitCode);
    }

    public enum EVENT_CODE
    {
        DELETE_TASK_TO_SERVER = 1,
        CREATE_TASK_TO_SERVER = 3,
        READ_DYNAMIC_INFO = 7
    }
}
