/*
 * Exchanges packets with a HID device through feature reports and waits for a matching reply.
 * SetCommand and GetCommand first reject a packet of the wrong kind. They then write it with
 * HidD_SetFeature and poll with WaitAck, repeating this pair until it succeeds or retry + 1
 * attempts are used. GetCommand also returns the acknowledged reply. WaitAck reads up to three
 * feature reports 20 ms apart and accepts the first one that echoes the request and is flagged
 * ACK.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace BelraRio.Devices
{
    internal static class DataPacketExtensions
    {
        public static bool SetCommand(this SafeFileHandle handle, DataPacket dp)
        {
            return SetCommand(handle, dp, 0);
        }

        public static bool SetCommand(this SafeFileHandle handle, DataPacket dp, int retry)
        {
            if (!dp.IsSetPacket)
            {
                return false;
            }
            // The loop runs retry + 1 times, so retry 0 means a single attempt; each attempt waits
            // 20 ms before writing.
            for (int i = 0; i <= retry; i++)
            {
                DataPacket retData;
                Thread.Sleep(20);
                // If the write fails, WaitAck is skipped and the next attempt begins; the
                // acknowledged reply is discarded in this overload.
                if (HidD.HidD_SetFeature(handle, dp.ToByteArray(), DataPacket.Size) &&
                    handle.WaitAck(dp, out retData))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool GetCommand(this SafeFileHandle handle, DataPacket dp, out DataPacket retData)
        {
            return GetCommand(handle, dp, out retData, 0);
        }

        public static bool GetCommand(this SafeFileHandle handle, DataPacket dp, out DataPacket retData, int retry)
        {
            // retData stays null on every failure path, including a packet that is not a get
            // packet.
            retData = null;
            if (!dp.IsGetPacket)
            {
                return false;
            }
            for (int i = 0; i <= retry; i++)
            {
                Thread.Sleep(20);
                if (HidD.HidD_SetFeature(handle, dp.ToByteArray(), DataPacket.Size) &&
                    handle.WaitAck(dp, out retData))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool WaitAck(this SafeFileHandle handle, DataPacket dp, out DataPacket retData)
        {
            retData = null;
            // Three reads per wait: a NAK, a reply for another command, a non-ACK reply or a
            // failed read all move on to the next read.
            for (int i = 0; i < 0x03; i++)
            {
                // An ArgumentException raised anywhere in a pass is swallowed and counts as one
                // failed read.
                try
                {
                    Thread.Sleep(20);
                    // A fresh unmanaged buffer of full report size is allocated on each pass and
                    // freed in the finally block, even when a match returns early.
                    IntPtr ip = Marshal.AllocHGlobal(DataPacket.Size);
                    try
                    {
                        byte[] data = new byte[DataPacket.Size];
                        // Only the first byte, the report id, is copied into the buffer before
                        // GetFeature, so it identifies which report to read; the rest of the
                        // buffer is filled by the call.
                        data[0] = DataPacket.ReportId;
                        Marshal.Copy(data, 0, ip, 1);

                        if (HidD.HidD_GetFeature(handle, ip, DataPacket.Size))
                        {
                            Marshal.Copy(ip, data, 0, DataPacket.Size);
                            DataPacket res = DataPacket.FromByteArray(data);
                            // A reply counts only when both its command id and its first data byte
                            // equal the request's, so an older reply for a different command is
                            // not taken as the answer.
                            if (res.CommandId == dp.CommandId && res.Data[0] == dp.Data[0])
                            {
                                if (res.IsACK)
                                {
                                    retData = res;
                                    return true;
                                }
                                else if (res.IsNAK)
                                {
                                    continue;
                                }
                            }
                        }
                    }
                    finally
                    {
                        Marshal.FreeHGlobal(ip);
                    }
                }
                catch (ArgumentException)
                {
                }
            }
            return false;
        }
    }
}
