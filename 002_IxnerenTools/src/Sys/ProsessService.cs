namespace Ixneren.Tools.Sys
{
    using System;
    using System.Diagnostics;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Finds another running copy of this program and brings its window forward through the two
    /// User32 calls declared below.
    /// </summary>
    public class ProsessService
    {
        /// <summary>
		/// Restore window if minimized
		/// </summary>
		private const int WS_SHOWNORMAL = 1;

        /// <summary>
		/// Win32 function
		/// </summary>
		/// <param name="hWnd"></param>
		/// <param name="state"></param>
		/// <returns></returns>
		[DllImport("User32.dll")]
        private static extern bool ShowWindow(System.IntPtr hWnd, int state);

        /// <summary>
        /// Win32 function
        /// </summary>
        /// <param name="hWnd"></param>
        /// <returns></returns>
        [DllImport("User32.dll")]
        private static extern bool SetForegroundWindow(System.IntPtr hWnd);

        /// <summary>
        /// Get another instance of process with the some name and executable file path
        /// </summary>
        /// <param name="currentProcess"></param>
        /// <returns></returns>
        public static Process GetEqualProcess(Process currentProcess)
        {
            if (currentProcess == null)
            {
                return null;
            }

            // A shared process name is not enough on its own; the executable path compared below
            // tells apart different programs that share a name.
            Process[] processes = Process.GetProcessesByName(currentProcess.ProcessName);

            foreach (Process process in processes)
            {
                // The current process is also in this list and is skipped, so only another
                // instance can be returned.
                if (process.Id == currentProcess.Id)
                {
                    continue;
                }

                // The first match wins; the path comparison is ordinal and case-sensitive.
                if (process.MainModule.FileName == currentProcess.MainModule.FileName)
                {
                    return process;
                }
            }

            return null;
        }

        /// <summary>
        /// Set fake another focus at the window and show process if it minimized
        /// </summary>
        /// <param name="process"></param>
        /// <returns></returns>
        public static bool FocusRunningProcess(Process process)
        {
            if (process == null)
            {
                return false;
            }

            // The window is restored before it is focused, so a minimized window comes back at
            // normal size and is then brought forward.
            ShowWindow(process.MainWindowHandle, WS_SHOWNORMAL);
            SetForegroundWindow(process.MainWindowHandle);

            // True only reports that a process was given; the results of both Win32 calls are not
            // checked.
            return true;
        }
    }
}
