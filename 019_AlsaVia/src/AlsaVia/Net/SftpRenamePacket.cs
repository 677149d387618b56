using System.Globalization;
using System.Runtime.CompilerServices;

namespace AlsaVia.Net
{
    /// <summary>
    ///     SSH_FXP_RENAME
    /// </summary>
    internal class SftpRenamePacket : SftpMessage
    {
        // Fields
        private uint _requestId;
        private string _newPath;
        private string _oldPath;

        // Methods
        public SftpRenamePacket(uint requestId, string oldPath, string newPath)
        {
            this._requestId = requestId;
            this._oldPath = oldPath;
            this._newPath = newPath;
        }

        public override void WriteTo(PacketStream stream)
        {
            // Type 18 (0x12, SSH_FXP_RENAME): the old path is written before the new one, in that
            // order.
            SftpMessage.WriteByte(stream, 0x12);
            SftpMessage.WriteUInt32(stream, this._requestId);
            SftpMessage.WriteString(stream, this._oldPath);
            SftpMessage.WriteString(stream, this._newPath);
        }

        public override string ToString()
        {
            CultureInfo invariantCulture = CultureInfo.InvariantCulture;
            string format = "SSH_FXP_RENAME ({0}, '{1}', '{2}')";
            object[] args = new object[] { this._requestId, this._oldPath, this._newPath };
            return string.Format(invariantCulture, format, args);
        }
    }
}
