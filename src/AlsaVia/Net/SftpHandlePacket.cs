/*
 * Parses an SSH_FXP_HANDLE reply from a received buffer. The type byte must be 0x66 (102), and the
 * request id and the length-prefixed opaque handle follow in that order. Both values are read-only
 * afterwards, and ToString shows the handle as hex text.
 */
using AlsaVia.FileSystem;
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;

namespace AlsaVia.Net
{
    /// <summary>
    ///     SSH_FXP_HANDLE
    /// </summary>
    internal class SftpHandlePacket : BinarySerializable
    {
        // Fields
        private uint _requestId;
        /// <summary>
        /// Handle returns this array itself, so changing its bytes changes this packet's handle.
        /// </summary>
        private byte[] _handle;

        // Methods
        public SftpHandlePacket(byte[] buffer, int offset, int length, Encoding encoding)
        {
            PacketReader reader = new PacketReader(buffer, offset, length, encoding);
            byte num = reader.ReadByte();
            if (num != 0x66)
            {
                throw new InvalidOperationException("Invalid message.");
            }
            // Fields are read in wire order, request id before handle. Swapping these reads would
            // misparse the reply.
            this._requestId = reader.ReadUInt32();
            this._handle = reader.ReadPrefixedBytes();
        }

        // Properties
        public uint RequestId
        {
            get
            {
                return this._requestId;
            }
        }

        public byte[] Handle
        {
            get
            {
                return this._handle;
            }
        }

        // Methods
        public override string ToString()
        {
            CultureInfo invariantCulture = CultureInfo.InvariantCulture;
            string format = "SSH_FXP_HANDLE ({0}, 0x{1})";
            object[] args = new object[] { this._requestId, BinarySerializable.ToHexStringTrimmed(this._handle) };
            return string.Format(invariantCulture, format, args);
        }
    }
}
