/*
 * Parses and writes a user-auth banner message. Reading keeps the first string as ServiceName and
 * consumes the second without storing it, and any read failure becomes a ProtocolError
 * SshException. Writing emits ServiceName followed by an empty string, so only the first field
 * round-trips.
 */
namespace AlsaVia.Net.Protocols.Ssh.Packets
{
    internal class UserAuthBanner : SshMessage
    {
        private string serviceName;

        public UserAuthBanner(global::FileSystem.ByteBuffer buffer)
            : base(MessageType.UserAuthBanner)
        {
            try
            {
                this.serviceName = buffer.ReadString();
                buffer.ReadString();
            }
            catch (System.Exception ex)
            {
                throw new SshException(
                    false, DisconnectReason.ProtocolError, "Error while parsing packet.", ex);
            }
        }

        public UserAuthBanner(string serviceName)
            : base(MessageType.UserAuthBanner)
        {
            this.serviceName = serviceName;
        }

        protected override void WriteTo(global::FileSystem.ByteBuffer buffer)
        {
            buffer.WriteString(this.serviceName);
            buffer.WriteString("");
        }

        public string ServiceName
        {
            get
            {
                return this.serviceName;
            }
        }
    }
}
