/*
 * Models an SSH user authentication request for the none, password, publickey,
 * keyboard-interactive and gssapi-keyex methods. Each sending constructor fixes authMethod and
 * fills only the fields that method uses. The buffer constructor parses an incoming request by
 * switching on the method name, and WriteTo serializes through a matching switch. Fields the
 * chosen method does not use stay null, and the properties return them unchanged.
 */
namespace AlsaVia.Net.Protocols.Ssh.Packets
{
    internal class UserAuthRequest : SshMessage
    {
        private string userName;

        private string serviceName;

        private string authMethod;

        private string password;

        private string newPassword;

        private string[] submethods;

        private string publicKeyAlgorithm;

        private byte[] publicKeyBlob;

        private byte[] signature;

        private byte[] gssToken;

        public UserAuthRequest(string userName, string serviceName)
            : base(MessageType.UserAuthRequest)
        {
            this.userName = userName;
            this.serviceName = serviceName;
            this.authMethod = "none";
        }

        /// <summary>
        /// No constructor sets newPassword, so a request built here always writes the
        /// password-change flag as false.
        /// </summary>
        public UserAuthRequest(string userName, string serviceName, string password)
            : base(MessageType.UserAuthRequest)
        {
            this.userName = userName;
            this.serviceName = serviceName;
            this.authMethod = "password";
            this.password = password;
        }

        public UserAuthRequest(string userName, string serviceName, byte[] gssToken)
            : base(MessageType.UserAuthRequest)
        {
            this.userName = userName;
            this.serviceName = serviceName;
            this.authMethod = "gssapi-keyex";
            this.gssToken = gssToken;
        }

        public UserAuthRequest(string userName, string serviceName, string[] submethods)
            : base(MessageType.UserAuthRequest)
        {
            this.userName = userName;
            this.serviceName = serviceName;
            this.authMethod = "keyboard-interactive";
            this.submethods = submethods;
        }

        public UserAuthRequest(
            string userName, string serviceName, string publicKeyAlgorithm, byte[] publicKeyBlob, byte[] signature)
            : base(MessageType.UserAuthRequest)
        {
            this.userName = userName;
            this.serviceName = serviceName;
            this.authMethod = "publickey";
            this.publicKeyAlgorithm = publicKeyAlgorithm;
            this.publicKeyBlob = publicKeyBlob;
            this.signature = signature;
        }

        /// <summary>
        /// Method-specific fields are read according to the method name. Names not listed,
        /// keyboard-interactive among them, leave the rest of the buffer unread and those fields
        /// null.
        /// </summary>
        public UserAuthRequest(global::FileSystem.ByteBuffer buffer)
            : base(MessageType.UserAuthRequest)
        {
            try
            {
                this.userName = buffer.ReadString();
                this.serviceName = buffer.ReadString();
                this.authMethod = buffer.ReadString();
                switch (this.authMethod)
                {
                    case "none":
                        break;
                    case "password":
                        // The boolean precedes the password and says whether a new password
                        // follows it.
                        bool hasNewPassword = buffer.ReadBoolean();
                        this.password = buffer.ReadString();
                        if (hasNewPassword)
                        {
                            this.newPassword = buffer.ReadString();
                        }

                        break;
                    case "publickey":
                        // The boolean says whether a signature follows the key blob; without one,
                        // signature stays null, which marks a query asking whether the key would
                        // be accepted.
                        bool hasSignature = buffer.ReadBoolean();
                        this.publicKeyAlgorithm = buffer.ReadString();
                        this.publicKeyBlob = buffer.ReadSizedBytes();
                        if (hasSignature)
                        {
                            this.signature = buffer.ReadSizedBytes();
                        }

                        break;
                    case "gssapi-keyex":
                        this.gssToken = buffer.ReadSizedBytes();
                        break;
                }
            }
            catch (System.Exception ex)
            {
                throw new SshException(
                    false, DisconnectReason.ProtocolError, "Error while parsing packet.", ex);
            }
        }

        protected override void WriteTo(global::FileSystem.ByteBuffer buffer)
        {
            buffer.WriteString(this.userName);
            buffer.WriteString(this.serviceName);
            // The default branch writes the name none for every method not listed, including a
            // none request itself, and writes nothing after it.
            switch (this.authMethod)
            {
                default:
                    buffer.WriteString("none");
                    break;
                case "password":
                    buffer.WriteString(this.authMethod);
                    // Presence flags come from null checks, so a flag always matches its optional
                    // field: a password change writes true, the old password, then the new one.
                    buffer.WriteBool(this.newPassword != null);
                    buffer.WriteString(this.password);
                    if (this.newPassword != null)
                    {
                        buffer.WriteString(this.newPassword);
                    }

                    break;
                case "publickey":
                    buffer.WriteString(this.authMethod);
                    buffer.WriteBool(this.signature != null);
                    buffer.WriteString(this.publicKeyAlgorithm);
                    buffer.WriteSizedBytes(this.publicKeyBlob);
                    if (this.signature != null)
                    {
                        buffer.WriteSizedBytes(this.signature);
                    }

                    break;
                case "keyboard-interactive":
                    buffer.WriteString(this.authMethod);
                    // keyboard-interactive writes an empty language string, then the submethods as
                    // a name list.
                    buffer.WriteString("");
                    buffer.WriteNameList(this.submethods);
                    break;
                case "gssapi-keyex":
                    buffer.WriteString(this.authMethod);
                    buffer.WriteSizedBytes(this.gssToken);
                    break;
            }
        }

        public string UserName
        {
            get
            {
                return this.userName;
            }
        }

        public string ServiceName
        {
            get
            {
                return this.serviceName;
            }
        }

        public string AuthMethod
        {
            get
            {
                return this.authMethod;
            }
        }

        public string Password
        {
            get
            {
                return this.password;
            }
        }

        public string NewPassword
        {
            get
            {
                return this.newPassword;
            }
        }

        public string PublicKeyAlgorithm
        {
            get
            {
                return this.publicKeyAlgorithm;
            }
        }

        public byte[] PublicKeyBlob
        {
            get
            {
                return this.publicKeyBlob;
            }
        }

        public byte[] Signature
        {
            get
            {
                return this.signature;
            }
        }

        public byte[] GssToken
        {
            get
            {
                return this.gssToken;
            }
        }
    }
}
