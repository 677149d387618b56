/*
 * Serializes an SSH_FXP_REMOVE request that asks the server to delete one file by path. The
 * request tagged with a request id.
 */
using AlsaVia.FileSystem;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace AlsaVia.Net
{
    /// <summary>
    ///     SSH_FXP_REMOVE
    /// </summary>
    internal class SftpRemovePacket : BinarySerializable
    {
        // Fields
        private uint _requestId;
        private string _path;

        // Methods
        public SftpRemovePacket(uint requestId, string path)
        {
            this._requestId = requestId;
            // Stored unchanged. No null or empty check is made before it is written.
            this._path = path;
        }

        public override void WriteContents(PacketWriter stream)
        {
            // Type 13 (SSH_FXP_REMOVE): request id, then the path of the file to delete.
            BinarySerializable.WriteByte(stream, 13);
            BinarySerializable.WriteUInt32(stream, this._requestId);
            BinarySerializable.WriteString(stream, this._path);
        }

        public override string ToString()
        {
            CultureInfo invariantCulture = CultureInfo.InvariantCulture;
            string format = "SSH_FXP_REMOVE ({0}, '{1}')";
            object[] args = new object[] { this._requestId, this._path };
            return string.Format(invariantCulture, format, args);
        }
    }
}
