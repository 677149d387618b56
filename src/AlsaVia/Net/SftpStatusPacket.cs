/*
 * Parses an SSH_FXP_STATUS reply: type byte 0x65 (101), request id, numeric status code, then an
 * optional message. When the buffer ends right after the status code, ErrorMessage is an empty
 * string rather than null. Callers can therefore format or compare it without a null check.
 */
using AlsaVia.FileSystem;
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;

namespace AlsaVia.Net
{
    /// <summary>
    ///     SSH_FXP_STATUS
    /// </summary>
    internal class SftpStatusPacket : BinarySerializable
    {
        // Fields
        private uint _requestId;
        /// <summary>
        /// The raw number from the server, stored without mapping. In SFTP, 0 means success.
        /// </summary>
        private uint _statusCode;
        private string _errorMessage;

        // Methods
        public SftpStatusPacket(byte[] buffer, int offset, int length, Encoding encoding)
        {
            PacketReader reader = new PacketReader(buffer, offset, length, encoding);
            byte num = reader.ReadByte();
            if (num != 0x65)
            {
                throw new InvalidOperationException("Invalid message.");
            }
            this._requestId = reader.ReadUInt32();
            this._statusCode = reader.ReadUInt32();
            // A reply that stops after the status code is accepted. Otherwise one string is read
            // as the message, and any bytes after it, such as a language tag, are left unread.
            if (reader.Remaining > 0)
            {
                this._errorMessage = reader.ReadString();
            }
            else
            {
                this._errorMessage = "";
            }
        }

        // Properties
        public uint RequestId
        {
            get
            {
                return this._requestId;
            }
        }

        public uint StatusCode
        {
            get
            {
                return this._statusCode;
            }
        }

        public string ErrorMessage
        {
            get
            {
                return this._errorMessage;
            }
        }

        // Methods
        public override string ToString()
        {
            CultureInfo invariantCulture = CultureInfo.InvariantCulture;
            string format = "SSH_FXP_STATUS ({0}, {1}, '{2}')";
            object[] args = new object[] { this._requestId, this._statusCode, this._errorMessage };
            return string.Format(invariantCulture, format, args);
        }
    }
}
