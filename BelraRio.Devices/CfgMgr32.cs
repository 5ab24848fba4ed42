/*
 * Declares the Configuration Manager calls that list the device interfaces of a class GUID.
 * Callers ask for the list's size first, then fill a char buffer of that length, and ask again
 * when CR_BUFFER_SMALL shows the list grew in between.
 */
using System;
using System.Runtime.InteropServices;

namespace BelraRio.Devices
{
    internal class CfgMgr32
    {
        public const int CR_SUCCESS = 0x00;
        public const int CR_BUFFER_SMALL = 0x1A;

        /// <summary>
        /// The length counts UTF-16 chars of NUL-terminated paths plus a final NUL; a null device
        /// ID with flags 0 asks for present devices.
        /// </summary>
        [DllImport("cfgmgr32.dll", EntryPoint = "CM_Get_Device_Interface_List_SizeW", CharSet = CharSet.Unicode)]
        public static extern int CM_Get_Device_Interface_List_Size(out int length, ref Guid interfaceClassGuid, string deviceID, int flags);

        [DllImport("cfgmgr32.dll", EntryPoint = "CM_Get_Device_Interface_ListW", CharSet = CharSet.Unicode)]
        public static extern int CM_Get_Device_Interface_List(ref Guid interfaceClassGuid, string deviceID, [In, Out] char[] buffer, int bufferLength, int flags);
    }
}
