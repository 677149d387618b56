/*
 * Builds the SSH_FXP_INIT message that opens an SFTP session, carrying the client's protocol
 * version as a uint.
 */
using AlsaVia.FileSystem;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace AlsaVia.Net
{
    /// <summary>
    ///     SSH_FXP_INIT
    /// </summary>
    internal class SftpInitPacket : BinarySerializable
    {
        // Fields
        private readonly uint _version;

        // Methods
        public SftpInitPacket(int version)
        {
            // The cast has no range check, so a negative version wraps: -1 becomes 4294967295.
            this._version = (uint) version;
        }

        public override void WriteContents(PacketWriter stream)
        {
            // Message type 1 (SSH_FXP_INIT) followed by the client's protocol version. It has no
            // request id.
            BinarySerializable.WriteByte(stream, 1);
            BinarySerializable.WriteUInt32(stream, this._version);
        }

        public override string ToString()
        {
            CultureInfo invariantCulture = CultureInfo.InvariantCulture;
            string format = "SSH_FXP_INIT ({0})";
            object[] args = new object[] { this._version };
            return string.Format(invariantCulture, format, args);
        }
    }
}
