using System.Globalization;
using System.Runtime.CompilerServices;

namespace AlsaVia.Net
{
    /// <summary>
    ///     SSH_FXP_OPENDIR
    /// </summary>
    internal class SftpOpenDirPacket : SftpMessage
    {
        // Fields
        private uint _requestId;
        private string _path;

        // Methods
        public SftpOpenDirPacket(uint requestId, string path)
        {
            this._requestId = requestId;
            this._path = path;
        }

        public override void WriteTo(PacketStream stream)
        {
            // Type 11 (SSH_FXP_OPENDIR): request id, then the directory path.
            SftpMessage.WriteByte(stream, 11);
            SftpMessage.WriteUInt32(stream, this._requestId);
            SftpMessage.WriteString(stream, this._path);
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
