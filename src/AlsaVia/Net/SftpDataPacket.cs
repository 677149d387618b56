/*
 * Holds an SSH_FXP_DATA reply, built one of two ways: from a request id and an expected length
 * with no payload, or by parsing a received buffer. Parsing checks the type byte first, then reads
 * the request id and the length-prefixed payload. DataLength then reflects the bytes actually
 * read. ToString gives a culture-invariant one-line summary.
 */
using AlsaVia.FileSystem;
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;

namespace AlsaVia.Net
{
    /// <summary>
    ///     SSH_FXP_DATA
    /// </summary>
    internal class SftpDataPacket : BinarySerializable
    {
        // Fields
        private uint _requestId;
        /// <summary>
        /// Null when the requestId/dataLength constructor is used, because only the parsing
        /// constructor assigns it.
        /// </summary>
        private byte[] _data;
        private int _dataLength;

        // Methods
        public SftpDataPacket(uint requestId, int dataLength)
        {
            this._requestId = requestId;
            // Here DataLength is the caller's figure, not a count of bytes received.
            this._dataLength = dataLength;
        }

        /// <summary>
        /// Type 103 (0x67). The length comes from the data actually received.
        /// </summary>
        public SftpDataPacket(byte[] buffer, int offset, int length, Encoding encoding)
        {
            PacketReader reader = new PacketReader(buffer, offset, length, encoding);
            byte num = reader.ReadByte();
            // Any first byte other than 0x67 stops parsing before the request id or payload is
            // read.
            if (num != 0x67)
            {
                throw new InvalidOperationException("Invalid message.");
            }
            this._requestId = reader.ReadUInt32();
            this._data = reader.ReadPrefixedBytes();
            this._dataLength = this._data.Length;
        }

        // Properties
        public uint RequestId
        {
            get
            {
                return this._requestId;
            }
        }

        public byte[] Data
        {
            get
            {
                return this._data;
            }
        }

        public int DataLength
        {
            get
            {
                return this._dataLength;
            }
        }

        // Methods
        public override string ToString()
        {
            CultureInfo invariantCulture = CultureInfo.InvariantCulture;
            string format = "SSH_FXP_DATA ({0}, {1} byte{2})";
            // Picks the plural suffix, so 1 gives "1 byte" while 0 gives "0 bytes".
            object[] args = new object[] { this._requestId, this._dataLength, (this._dataLength != 1) ? "s" : "" };
            return string.Format(invariantCulture, format, args);
        }
    }
}
