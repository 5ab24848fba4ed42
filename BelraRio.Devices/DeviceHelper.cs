using System.IO;
using System.Text;
using Microsoft.Win32.SafeHandles;

namespace BelraRio.Devices
{
    /// <summary>
    /// Opens the whiteboard's feature collection and reads and writes its serial number and key
    /// with feature commands.
    /// </summary>
    internal static class DeviceHelper
    {
        private const byte SNCommand = 0x10;
        private const byte KeyCommand = 0x11;
        private const int Retry = 2;

        /// <summary>
        /// Opens a device for reading and writing.
        /// </summary>
        /// <param name="path">The device's path.</param>
        /// <param name="shared">Whether others may open the device while it is open.</param>
        /// <returns>The device's handle.</returns>
        public static SafeFileHandle OpenDevice(string path, bool shared)
        {
            return File.OpenHandle(path, FileMode.Open, FileAccess.ReadWrite, shared ? FileShare.ReadWrite : FileShare.None);
        }

        /// <summary>
        /// Reads the serial number.
        /// </summary>
        /// <returns>The serial number, or null when the device does not answer.</returns>
        public static string GetSNFromDevice(SafeFileHandle hid)
        {
            return GetText(hid, SNCommand);
        }

        /// <summary>
        /// Reads the registration key.
        /// </summary>
        /// <returns>The key, or null when the device does not answer.</returns>
        public static string GetKeyFromDevice(SafeFileHandle hid)
        {
            return GetText(hid, KeyCommand);
        }

        /// <summary>
        /// Writes the serial number.
        /// </summary>
        /// <returns>True when the device took it.</returns>
        public static bool SetSNToDevice(SafeFileHandle hid, string sn)
        {
            return SetText(hid, SNCommand, sn);
        }

        /// <summary>
        /// Writes the registration key.
        /// </summary>
        /// <returns>True when the device took it.</returns>
        public static bool SetKeyToDevice(SafeFileHandle hid, string key)
        {
            return SetText(hid, KeyCommand, key);
        }

        // The text follows the first data byte (0), padded with zeros.
        private static string GetText(SafeFileHandle hid, byte commandId)
        {
            DataPacket r;
            if (hid.GetCommand(DataPacket.CreateGetCommand(commandId, 0), out r, Retry))
            {
                return Encoding.ASCII.GetString(r.Data, 1, r.Data.Length - 1).TrimEnd('\0');
            }
            return null;
        }

        private static bool SetText(SafeFileHandle hid, byte commandId, string text)
        {
            var data = new byte[1 + Encoding.ASCII.GetByteCount(text)];
            Encoding.ASCII.GetBytes(text, 0, text.Length, data, 1);
            return hid.SetCommand(DataPacket.CreateSetCommand(commandId, data), Retry);
        }
    }
}
