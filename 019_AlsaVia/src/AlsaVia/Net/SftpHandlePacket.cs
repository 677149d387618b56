using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;

namespace AlsaVia.Net
{
    /// <summary>
    ///     SSH_FXP_HANDLE
    /// </summary>
    internal class SftpHandlePacket : SftpMessage
    {
        // Fields
        private uint _requestId;
        private byte[] _handle;

        // Methods
        public SftpHandlePacket(byte[] buffer, int offset, int length, Encoding encoding)
        {
            SshDataReader reader = new SshDataReader(buffer, offset, length, encoding);
            byte num = reader.ReadByte();
            if (num != 0x66)
            {
                throw new InvalidOperationException("Invalid message.");
            }
            this._requestId = reader.ReadUInt32();
            this._handle = reader.ReadBinary();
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
            object[] args = new object[] { this._requestId, SftpMessage.ToHex(this._handle) };
            return string.Format(invariantCulture, format, args);
        }
    }
}
