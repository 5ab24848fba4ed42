using System;

namespace BelraRio.Devices
{
    /// <summary>
    /// The 64-byte feature report of a command to the whiteboard, or of its answer.
    /// Layout: byte 0 the report ID 0xAA; byte 1 the packet type (0x01 set, 0x02 get, 0x06 ACK,
    /// 0x15 NAK); byte 2 the command ID; bytes 3 to 63 the data. An answer echoes the command ID
    /// and the first data byte of its command.
    /// </summary>
    internal class DataPacket
    {
        public const int Size = 64;
        public const byte ReportId = 0xAA;

        private const int HeaderSize = 3;
        private const byte SetPacketType = 0x01;
        private const byte GetPacketType = 0x02;
        private const byte AckPacketType = 0x06;
        private const byte NakPacketType = 0x15;

        private readonly byte type;

        private DataPacket(byte type, byte commandId, byte[] data)
        {
            this.type = type;
            this.CommandId = commandId;
            this.Data = new byte[Size - HeaderSize];
            Array.Copy(data, this.Data, data.Length);
        }

        /// <summary>
        /// Gets the command ID.
        /// </summary>
        public byte CommandId { get; private set; }

        /// <summary>
        /// Gets the data, 61 bytes.
        /// </summary>
        public byte[] Data { get; private set; }

        public bool IsSetPacket
        {
            get { return this.type == SetPacketType; }
        }

        public bool IsGetPacket
        {
            get { return this.type == GetPacketType; }
        }

        public bool IsACK
        {
            get { return this.type == AckPacketType; }
        }

        public bool IsNAK
        {
            get { return this.type == NakPacketType; }
        }

        /// <summary>
        /// Makes a set command.
        /// </summary>
        /// <param name="commandId">The command ID.</param>
        /// <param name="data">The data, at most 61 bytes.</param>
        public static DataPacket CreateSetCommand(byte commandId, params byte[] data)
        {
            return new DataPacket(SetPacketType, commandId, data);
        }

        /// <summary>
        /// Makes a get command.
        /// </summary>
        /// <param name="commandId">The command ID.</param>
        /// <param name="data">The data, at most 61 bytes.</param>
        public static DataPacket CreateGetCommand(byte commandId, params byte[] data)
        {
            return new DataPacket(GetPacketType, commandId, data);
        }

        public byte[] ToByteArray()
        {
            var r = new byte[Size];
            r[0] = ReportId;
            r[1] = this.type;
            r[2] = this.CommandId;
            Array.Copy(this.Data, 0, r, HeaderSize, this.Data.Length);
            return r;
        }

        /// <summary>
        /// Reads a packet from a feature report.
        /// </summary>
        /// <exception cref="ArgumentException">The report is not 64 bytes long, or its report ID is not 0xAA.</exception>
        public static DataPacket FromByteArray(byte[] bytes)
        {
            if (bytes == null || bytes.Length != Size || bytes[0] != ReportId)
            {
                throw new ArgumentException("Not a feature report of the whiteboard.", "bytes");
            }
            var data = new byte[Size - HeaderSize];
            Array.Copy(bytes, HeaderSize, data, 0, data.Length);
            return new DataPacket(bytes[1], bytes[2], data);
        }
    }
}
