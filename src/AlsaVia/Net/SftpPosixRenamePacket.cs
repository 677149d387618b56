/*
 * Serializes the posix-rename extension as an SSH_FXP_EXTENDED message. The extension name goes
 * out as a string right after the request id, followed by the old and new paths. ExtensionName
 * exposes that same name as a public constant.
 */
using AlsaVia.FileSystem;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace AlsaVia.Net
{
    /// <summary>
    ///     SSH_FXP_EXTENDED
    /// </summary>
    internal class SftpPosixRenamePacket : BinarySerializable
    {
        // Fields
        public const string ExtensionName = "posix-rename@openssh.com";
        private uint _requestId;
        private string _newPath;
        private string _oldPath;

        // Methods
        public SftpPosixRenamePacket(uint requestId, string oldPath, string newPath)
        {
            this._requestId = requestId;
            this._oldPath = oldPath;
            // Both paths are kept exactly as passed, with no checks or normalization.
            this._newPath = newPath;
        }

        public override void WriteContents(PacketWriter stream)
        {
            // Type 200 (SSH_FXP_EXTENDED): request id, extension name, then old and new paths. The
            // name sent here must match ExtensionName.
            BinarySerializable.WriteByte(stream, 200);
            BinarySerializable.WriteUInt32(stream, this._requestId);
            BinarySerializable.WriteString(stream, "posix-rename@openssh.com");
            BinarySerializable.WriteString(stream, this._oldPath);
            BinarySerializable.WriteString(stream, this._newPath);
        }

        public override string ToString()
        {
            CultureInfo invariantCulture = CultureInfo.InvariantCulture;
            string format = "SSH_FXP_EXTENDED ({0}, '{1}', '{2}', '{3}')";
            // The summary includes the extension name, which shows which extended request this is.
            object[] args = new object[] { this._requestId, "posix-rename@openssh.com", this._oldPath, this._newPath };
            return string.Format(invariantCulture, format, args);
        }
    }
}
