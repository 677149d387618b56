/*
 * Serializes an SSH_FXP_OPENDIR request. The request id matches the server's reply to this call,
 * and the path names the directory to open. ToString quotes the path in a one-line summary.
 */
using AlsaVia.FileSystem;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace AlsaVia.Net
{
    /// <summary>
    ///     SSH_FXP_OPENDIR
    /// </summary>
    internal class SftpOpenDirPacket : BinarySerializable
    {
        // Fields
        private uint _requestId;
        private string _path;

        // Methods
        public SftpOpenDirPacket(uint requestId, string path)
        {
            this._requestId = requestId;
            // Stored as given. No null or empty check happens here, so WriteContents passes on
            // whatever the caller supplied.
            this._path = path;
        }

        public override void WriteContents(PacketWriter stream)
        {
            // Type 11 (SSH_FXP_OPENDIR): request id, then the directory path.
            BinarySerializable.WriteByte(stream, 11);
            BinarySerializable.WriteUInt32(stream, this._requestId);
            BinarySerializable.WriteString(stream, this._path);
        }

        public override string ToString()
        {
            CultureInfo invariantCulture = CultureInfo.InvariantCulture;
            string format = "SSH_FXP_OPENDIR ({0}, '{1}')";
            object[] args = new object[] { this._requestId, this._path };
            return string.Format(invariantCulture, format, args);
        }
    }
}
