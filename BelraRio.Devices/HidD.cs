/*
 * P/Invoke declarations for hid.dll: writing and reading feature reports on an open device handle,
 * and getting the HID interface class GUID. SetLastError on the two feature calls lets callers
 * read Marshal.GetLastWin32Error after a false return.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace BelraRio.Devices
{
    internal class HidD
    {
        [DllImport("hid.dll", SetLastError = true)]
        public static extern bool HidD_SetFeature(SafeFileHandle handle, byte[] lpBuffer, int length);

        /// <summary>
        /// The buffer is unmanaged memory. Callers put the report id in its first byte before the
        /// call and copy the report out afterwards.
        /// </summary>
        [DllImport("hid.dll", SetLastError = true)]
        public static extern bool HidD_GetFeature(SafeFileHandle handle, IntPtr lpBuffer, int length);

        [DllImport("hid.dll")]
        public static extern void HidD_GetHidGuid(out Guid hidGuid);
    }
}
