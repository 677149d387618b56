/*
 * Serializes an SSH_FXP_RENAME request carrying a request id, the old path and the new path.
 */
using AlsaVia.FileSystem;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace AlsaVia.Net
{
    /// <summary>
    ///     SSH_FXP_RENAME
    /// </summary>
    internal class SftpRenamePacket : BinarySerializable
    {
        // Fields
        private uint _requestId;
        /// <summary>
        /// The fields are declared new-before-old, unlike the constructor and the wire. Only
        /// WriteContents decides the order sent.
        /// </summary>
        private string _newPath;
        private string _oldPath;

        // Methods
        public SftpRenamePacket(uint requestId, string oldPath, string newPath)
        {
            this._requestId = requestId;
            this._oldPath = oldPath;
            this._newPath = newPath;
        }

        public override void WriteContents(PacketWriter stream)
        {
            // Type 18 (0x12, SSH_FXP_RENAME): the old path is written before the new one, in that
            // order.
            BinarySerializable.WriteByte(stream, 0x12);
            BinarySerializable.WriteUInt32(stream, this._requestId);
            BinarySerializable.WriteString(stream, this._oldPath);
            BinarySerializable.WriteString(stream, this._newPath);
        }

        public override string ToString()
        {
            CultureInfo invariantCulture = CultureInfo.InvariantCulture;
            string format = "SSH_FXP_RENAME ({0}, '{1}', '{2}')";
            // The summary lists the paths in wire order, old then new.
            object[] args = new object[] { this._requestId, this._oldPath, this._newPath };
            return string.Format(invariantCulture, format, args);
        }
    }
}
