/*
 * Parses or builds a public key OK message: the algorithm name is written first as a string, then
 * the key blob as sized bytes, and the reader takes them back in the same order.
 */
namespace AlsaVia.Net.Protocols.Ssh.Packets
{
    /// <summary>
    /// Carries a public key algorithm name and key blob, written in that order.
    /// </summary>
    internal class UserAuthPublicKeyOk : SshMessage
    {
        private string algorithm;

        private byte[] publicKeyBlob;

        public UserAuthPublicKeyOk(global::FileSystem.ByteBuffer buffer)
            : base(MessageType.UserAuthPkOk)
        {
            // Any read failure is rethrown as a parse SshException with a protocol error reason.
            try
            {
                this.algorithm = buffer.ReadString();
                this.publicKeyBlob = buffer.ReadSizedBytes();
            }
            catch (System.Exception ex)
            {
                throw new SshException(
                    false, DisconnectReason.ProtocolError, "Error while parsing packet.", ex);
            }
        }

        /// <summary>
        /// Arguments are stored as given, with no checks.
        /// </summary>
        public UserAuthPublicKeyOk(string algorithm, byte[] publicKeyBlob)
            : base(MessageType.UserAuthPkOk)
        {
            this.algorithm = algorithm;
            this.publicKeyBlob = publicKeyBlob;
        }

        protected override void WriteTo(global::FileSystem.ByteBuffer buffer)
        {
            buffer.WriteString(this.algorithm);
            buffer.WriteSizedBytes(this.publicKeyBlob);
        }
    }
}
