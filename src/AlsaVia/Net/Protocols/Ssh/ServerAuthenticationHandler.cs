/*
 * Runs the server side of SSH user authentication: ProcessPacket parses each user-auth request or
 * keyboard-interactive reply and hands it to ProcessRequest or ProcessInteractiveResponse. These
 * check the chosen method against the list the client object supplies and reply with a success,
 * failure, public-key-OK or info-request packet. Each rejected credential passes through
 * RegisterFailedAttempt, which disconnects once the attempt budget is spent. A true result means
 * authentication goes on, and false means a success packet has just been sent. After that,
 * CreateService builds the service from the user, service name and session stored by the last
 * successful request.
 */
using System;
using System.Linq;
using AlsaVia.Net.Protocols.Ssh.Packets;
using System.Net;

namespace AlsaVia.Net.Protocols.Ssh
{
    internal class ServerAuthenticationHandler : SshAuthenticationHandler
    {
        private readonly SshServerTransport transport;
        private readonly ISshClient client;
        private readonly SspiCredentialHolder credentials;
        private string userName;
        private string serviceName;
        /// <summary>
        /// Method names the client object allows for the current user and service; they are echoed
        /// in every failure packet.
        /// </summary>
        private string[] methods;
        /// <summary>
        /// Session handle from the last successful method; CreateService passes it on.
        /// </summary>
        private ISshSessionHandle session;
        /// <summary>
        /// Active keyboard-interactive exchange, or null when none is pending.
        /// </summary>
        private ISshInteractiveAuth interactiveAuth;
        /// <summary>
        /// Failures left before disconnect; RegisterFailedAttempt counts it down.
        /// </summary>
        private int remainingAttempts;
        /// <summary>
        /// Set after the first request so the banner goes out at most once per connection.
        /// </summary>
        private bool bannerSent;
        private string banner;

        public ServerAuthenticationHandler(SshServerTransport transport, IAlgorithmProviderFactory factory, SspiCredentialHolder credentials)
        {
            this.transport = transport;
            this.client = factory.CreateClient(transport);
            this.credentials = credentials;
            // The attempt limit comes from transport.MaxAuthenticationAttempts. Zero or a negative value means 32767
            // attempts.
            this.remainingAttempts = transport.MaxAuthenticationAttempts;
            if (this.remainingAttempts <= 0)
            {
                this.remainingAttempts = 32767;
            }
        }

        /// <summary>
        /// Carriage returns are removed and the text is trimmed. A null or blank result clears the
        /// banner; anything else is stored with one trailing line feed, so "Welcome\r\n" becomes
        /// "Welcome\n".
        /// </summary>
        public void SetBanner(string text)
        {
            if (text != null)
            {
                text = text.Replace("\r", "").Trim();
            }
            if (string.IsNullOrEmpty(text))
            {
                this.banner = null;
            }
            else
            {
                this.banner = (text + "\n");
            }
        }

        public override SshService CreateService()
        {
            return this.transport.CreateService(this.serviceName, this.session);
        }

        public override string UserName
        {
            get
            {
                return this.userName;
            }
        }

        /// <summary>
        /// An info response that arrives with no keyboard-interactive exchange pending breaks out
        /// of the switch. Any other message type does the same, and both reach the protocol-error
        /// disconnect below.
        /// </summary>
        public override bool ProcessPacket(MessageType messageType, global::FileSystem.ByteBuffer buffer)
        {
            switch (messageType)
            {
                case MessageType.UserAuthInfoResponse:
                    if (this.interactiveAuth != null)
                    {
                        StringListPacket response = new StringListPacket(buffer);
                        return this.ProcessInteractiveResponse(response);
                    }
                    break;
                case MessageType.UserAuthRequest:
                {
                    UserAuthRequest request = new UserAuthRequest(buffer);
                    return this.ProcessRequest(request);
                }
            }
            throw new SshException(true, DisconnectReason.ProtocolError, "Unexpected packet.");
        }

        private bool ProcessRequest(UserAuthRequest request)
        {
            EndPoint remoteEndPoint = this.transport.Transport.RemoteEndPoint;
            // The method list is fetched again, and any pending interactive exchange is cancelled,
            // only when the user or service name differs from the previous request.
            if ((this.userName != request.UserName) || (this.serviceName != request.ServiceName))
            {
                this.userName = request.UserName;
                this.serviceName = request.ServiceName;
                if (this.interactiveAuth != null)
                {
                    this.interactiveAuth.Cancel();
                    this.interactiveAuth = null;
                }
                this.transport.LogFormat(LogLevel.Debug, "Starting authentication as '{0}' for '{1}'.", new object[] { this.userName, this.serviceName });
                this.methods = this.client.GetSupportedAlgorithms(this.serviceName, this.userName, remoteEndPoint);
            }
            // This check runs on every request, so an unusable service name disconnects even in
            // the middle of a session.
            if (!this.client.CanAuthenticate(this.serviceName, this.userName))
            {
                throw new SshException(true, DisconnectReason.ServiceNotAvailable, "Unsupported service.");
            }
            // The banner, if set, goes out before the first reply to the client.
            if (!this.bannerSent)
            {
                if (this.banner != null)
                {
                    UserAuthBanner bannerPacket = new UserAuthBanner(this.banner);
                    this.transport.SendPacket(bannerPacket);
                }
                this.bannerSent = true;
            }
            string method = request.AuthMethod;
            // A method missing from the allowed list is replaced by a value that matches no case
            // below, so it ends in a plain failure reply without using an attempt. A null method
            // does use one.
            if ((method != null) && (Array.IndexOf<string>(this.methods, method) < 0))
            {
                method = "";
            }
            if (method == null)
            {
                this.RegisterFailedAttempt();
                return true;
            }
            switch (method)
            {
                case "password":
                {
                    string password = request.Password;
                    // With a new password present, the client call given the old and new password
                    // decides whether the change is accepted. A refusal counts as a failed
                    // attempt; on acceptance the new password is the one used to log in.
                    if (request.NewPassword != null)
                    {
                        string newPassword = request.NewPassword;
                        if (!this.client.VerifyHostKey(this.userName, remoteEndPoint, password, newPassword))
                        {
                            this.RegisterFailedAttempt();
                            return true;
                        }
                        this.transport.LogFormat(LogLevel.Debug, "Password changed for '{0}'.", new object[] { this.userName });
                        password = newPassword;
                    }
                    this.session = this.client.ConnectWithPassword(this.serviceName, this.userName, remoteEndPoint, password);
                    if (this.session == null)
                    {
                        this.transport.LogFormat(LogLevel.Debug, "Invalid password for '{0}'.", new object[] { this.userName });
                    }
                    else
                    {
                        this.transport.SendPacket(new UserAuthSuccessPacket());
                        return false;
                    }
                    this.RegisterFailedAttempt();
                    return true;
                }
                case "keyboard-interactive":
                {
                    // The client object may supply its own prompt handler; when it returns null, a
                    // single-prompt password fallback is used instead.
                    this.interactiveAuth = this.client.OpenSession(this.serviceName, this.userName, remoteEndPoint);
                    if (this.interactiveAuth == null)
                    {
                        this.interactiveAuth = new KeyboardInteractivePrompt(this.client, this.serviceName, this.userName, remoteEndPoint);
                    }
                    this.SendInteractivePrompts();
                    return true;
                }
                case "publickey":
                {
                    // Only RSA and DSS keys are handled here; any other algorithm name falls
                    // through to a plain failure without using an attempt.
                    if ((request.PublicKeyAlgorithm == "ssh-rsa") || (request.PublicKeyAlgorithm == "ssh-dss"))
                    {
                        byte[] keyData = request.PublicKeyBlob;
                        SshPublicKey sshPublicKey = new SshPublicKey(keyData);
                        // A mismatch between the declared algorithm and the one inside the key
                        // blob is a protocol error and disconnects.
                        if (sshPublicKey.KeyAlgorithmId != request.PublicKeyAlgorithm)
                        {
                            throw new SshException(true, DisconnectReason.ProtocolError, "Unexpected key algorithm.");
                        }
                        byte[] signature = request.Signature;
                        if (!this.client.AuthenticateWithKey(this.serviceName, this.userName, remoteEndPoint, sshPublicKey))
                        {
                            // A key the client refuses costs an attempt only when a signature came
                            // with it. A bare query for an unknown key ends in an ordinary failure
                            // reply.
                            if (signature != null)
                            {
                                this.RegisterFailedAttempt();
                                return true;
                            }
                        }
                        else
                        {
                            // With no signature, the request only asks whether the key would be
                            // accepted, so a public-key-OK reply is sent and the client is
                            // expected to repeat the request with a signature.
                            if (signature == null)
                            {
                                this.transport.SendPacket(new UserAuthPublicKeyOk(request.PublicKeyAlgorithm, keyData));
                                return true;
                            }
                            // Rebuilds the data the client signed, as RFC 4252 defines it: session
                            // identifier, the user-auth request message number 50, user, service,
                            // method, a true flag, algorithm and key blob. The order must match
                            // exactly or verification fails.
                            global::FileSystem.ByteBuffer signedData = new global::FileSystem.ByteBuffer();
                            signedData.WriteSizedBytes(this.transport.SessionIdentifier);
                            signedData.WriteByte(50);
                            signedData.WriteString(this.userName);
                            signedData.WriteString(this.serviceName);
                            signedData.WriteString(request.AuthMethod);
                            signedData.WriteBool(true);
                            signedData.WriteString(request.PublicKeyAlgorithm);
                            signedData.WriteSizedBytes(keyData);
                            byte[] dataToVerify = signedData.ToArray();
                            // The signature is checked with SHA-1, the hash that the ssh-rsa and
                            // ssh-dss signature formats use.
                            if (!sshPublicKey.VerifySignature(dataToVerify, signature, AlsaVia.Security.SignatureHashAlgorithm.Sha1))
                            {
                                this.transport.LogFormat(LogLevel.Debug, "Invalid signature of '{0}'.", new object[] { this.userName });
                                this.RegisterFailedAttempt();
                                return true;
                            }
                            this.session = this.client.ConnectWithKey(this.serviceName, this.userName, remoteEndPoint, sshPublicKey);
                            if (this.session == null)
                            {
                                this.transport.LogFormat(LogLevel.Debug, "Unable to authenticate '{0}' using a private key.", new object[] { this.userName });
                                this.RegisterFailedAttempt();
                                return true;
                            }
                            this.transport.SendPacket(new UserAuthSuccessPacket());
                            return false;
                        }
                    }
                }
                break;
                // The none method succeeds only if the client object returns a session for the
                // user without credentials; otherwise a failure reply lists the methods to try.
                case "none":
                {
                    this.session = this.client.Connect(this.serviceName, this.userName, remoteEndPoint);
                    if (this.session != null)
                    {
                        this.transport.SendPacket(new UserAuthSuccessPacket());
                        return false;
                    }
                }
                break;
            }
            this.SendFailure();
            return true;
        }

        private void SendFailure()
        {
            this.transport.SendPacket(new UserAuthFailurePacket(false, this.methods));
        }

        /// <summary>
        /// Disconnects once the budget hits zero; otherwise sends a failure reply. With a limit of
        /// 3, the first two failures get replies and the third disconnects.
        /// </summary>
        private void RegisterFailedAttempt()
        {
            this.remainingAttempts--;
            if (this.remainingAttempts <= 0)
            {
                throw new SshException(true, DisconnectReason.ByApplication, "Authentication canceled.");
            }
            this.SendFailure();
        }

        /// <summary>
        /// A rejected answer costs an attempt. An accepted one with no session yet asks the handler
        /// for another round of prompts, and a session completes authentication.
        /// </summary>
        private bool ProcessInteractiveResponse(StringListPacket response)
        {
            if (!this.interactiveAuth.TrySubmit(response.Names))
            {
                this.transport.LogFormat(LogLevel.Debug, "Response from '{0}' not accepted.", new object[] { this.userName });
                this.RegisterFailedAttempt();
                return true;
            }
            this.session = this.interactiveAuth.CreateSession();
            if (this.session == null)
            {
                this.SendInteractivePrompts();
                return true;
            }
            this.transport.SendPacket(new UserAuthSuccessPacket());
            return false;
        }

        private void SendInteractivePrompts()
        {
            string name;
            string instruction;
            string[] prompts;
            bool[] echo;
            this.interactiveAuth.ReadPrompts(out name, out instruction, out prompts, out echo);
            this.transport.SendPacket(new UserAuthInfoRequest(name, instruction, prompts, echo));
        }

        /// <summary>
        /// Fallback keyboard-interactive handler: it sends one password prompt with echo off and
        /// checks the answer through the client's password login.
        /// </summary>
        private class KeyboardInteractivePrompt : ISshInteractiveAuth
        {
            private readonly ISshClient client;
            private readonly string serviceName;
            private readonly string userName;
            private readonly EndPoint remoteEndPoint;
            private bool promptsSent;
            private ISshSessionHandle session;

            public KeyboardInteractivePrompt(ISshClient client, string serviceName, string userName, EndPoint remoteEndPoint)
            {
                this.client = client;
                this.serviceName = serviceName;
                this.userName = userName;
                this.remoteEndPoint = remoteEndPoint;
            }

            /// <summary>
            /// Prompts are handed out only on the first call; later calls return null for every
            /// output.
            /// </summary>
            void ISshInteractiveAuth.ReadPrompts(out string name, out string instruction, out string[] prompts, out bool[] echo)
            {
                if (this.promptsSent)
                {
                    name = null;
                    instruction = null;
                    prompts = null;
                    echo = null;
                }
                else
                {
                    this.promptsSent = true;
                    name = "";
                    instruction = "";
                    prompts = new string[] { "Password: " };
                    // A new bool array holds false, so the password prompt is not echoed.
                    echo = new bool[1];
                }
            }

            ISshSessionHandle ISshInteractiveAuth.CreateSession()
            {
                return this.session;
            }

            /// <summary>
            /// Accepts exactly one answer, and only while no session has been obtained; an answer
            /// of any other length is rejected.
            /// </summary>
            bool ISshInteractiveAuth.TrySubmit(string[] responses)
            {
                if((responses.Length == 1) && (this.session == null))
                {
                    string password = responses[0];
                    this.session = this.client.ConnectWithPassword(this.serviceName, this.userName, this.remoteEndPoint, password);
                    return this.session != null;
                }
                return false;
            }

            /// <summary>
            /// Drops the session so that CreateSession returns null afterwards.
            /// </summary>
            void ISshInteractiveAuth.Cancel()
            {
                this.session = null;
            }
        }
    }
}
