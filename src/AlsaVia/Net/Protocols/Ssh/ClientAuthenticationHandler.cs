/*
 * Runs the client side of SSH user authentication over an SshClientTransport. Start asks for the
 * ssh-userauth service, and ProcessPacket then answers each server message. After ServiceAccept it
 * sends a first request, and each UserAuthFailure picks the next method from the server's list.
 * The key provider supplies the user name, the private key and the text used as the password.
 * Boolean fields record which methods have been sent, so each is offered at most once.
 * ProcessPacket returns true while authentication continues and false on UserAuthSuccess, and any
 * case it cannot handle throws SshException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlsaVia.Net.Protocols.Ssh.Packets;

namespace AlsaVia.Net.Protocols.Ssh
{
    /// <summary>
    /// Holds the state of one authentication run. The tried flags are only ever set to true, so a
    /// new instance is needed to start over.
    /// </summary>
    internal class ClientAuthenticationHandler : SshAuthenticationHandler
    {
        private readonly SshClientTransport transport;
        private readonly string userName;
        private readonly string serviceName;
        private readonly ISshKeyProvider keyProvider;
        /// <summary>
        /// Filled when password or keyboard-interactive is chosen. It is later reused as the answer
        /// to a keyboard-interactive password prompt.
        /// </summary>
        private string password;
        private bool serviceAccepted;
        private bool requirePartialSuccess;
        private bool publicKeyTried;
        private bool passwordTried;
        private bool keyboardInteractiveTried;
        /// <summary>
        /// Set when a keyboard-interactive request is sent. The next UserAuthFailure turns it into
        /// keyboardInteractiveTried.
        /// </summary>
        private bool keyboardInteractiveStarted;

        public ClientAuthenticationHandler(SshClientTransport transport, string serviceName, ISshKeyProvider keyProvider)
        {
            this.transport = transport;
            this.serviceName = serviceName;
            this.keyProvider = keyProvider;
            // The provider's KeyPath is used as the user name in every request and in the signed
            // public-key data.
            this.userName = keyProvider.KeyPath;
        }

        public override SshService CreateService()
        {
            // Called after ProcessPacket has returned false. It accepts the service name given to
            // the constructor.
            return this.transport.AcceptService(this.serviceName);
        }

        public override void Start()
        {
            // The ssh-userauth service must be accepted first. The ServiceAccept branch then sends
            // the first request.
            ServiceRequestPacket packet = new ServiceRequestPacket("ssh-userauth");
            // No reply is awaited here. Every later step happens in ProcessPacket as packets
            // arrive.
            this.transport.SendPacket(packet);
        }

        /// <summary>
        /// Returns true while more packets are expected and false once the server reports success.
        /// </summary>
        public override bool ProcessPacket(MessageType messageType, global::FileSystem.ByteBuffer buffer)
        {
            UserAuthFailurePacket failure;
            switch (messageType)
            {
                case MessageType.UserAuthInfoRequest:
                {
                    UserAuthInfoRequest infoRequest = new UserAuthInfoRequest(buffer);
                    // An empty prompt set is answered with an empty response list.
                    if (infoRequest.Prompts.Length == 0)
                    {
                        this.transport.SendPacket(new StringListPacket(new string[0]));
                        return true;
                    }
                    else if ((infoRequest.Prompts.Length == 1) && (infoRequest.Prompts[0].IndexOf("assword:") >= 0) && !infoRequest.IsEnabled[0])
                    {
                        // Only one shape is answered: a single prompt containing "assword:", such
                        // as "Password: ", whose IsEnabled entry is false. It is answered with the
                        // stored password, and any other prompt set falls through to the throw.
                        this.transport.SendPacket(new SingleStringListPacket(this.password));
                        return true;
                    }
                    throw new SshException(true, DisconnectReason.ByApplication, "Authentication failed, unsupported keyboard-interactive structure.");
                }
                case MessageType.UserAuthFailure:
                    // A failure that arrives after keyboard-interactive has started marks that
                    // method as used, so it is not started again.
                    if (this.keyboardInteractiveStarted)
                    {
                        this.keyboardInteractiveTried = true;
                    }
                    // The packet is parsed after the keyboard-interactive flag is updated, because
                    // every path below either sends a new request or throws.
                    failure = new UserAuthFailurePacket(buffer);
                    // Once partial success is required, a failure that does not report partial
                    // success ends authentication.
                    if (this.requirePartialSuccess)
                    {
                        if (!failure.PartialSuccess)
                        {
                            throw new SshException(true, DisconnectReason.AuthCancelledByUser, "Authentication failed, invalid credentials.");
                        }
                    }
                    else
                    {
                        this.requirePartialSuccess = false;
                    }
                    // The lookups use Array.IndexOf's default string equality, so method names
                    // must match exactly, including case.
                    bool publicKeyAllowed = Array.IndexOf<string>(failure.Methods, "publickey") >= 0;
                    bool passwordAllowed = Array.IndexOf<string>(failure.Methods, "password") >= 0;
                    bool keyboardInteractiveAllowed = Array.IndexOf<string>(failure.Methods, "keyboard-interactive") >= 0;
                    // Methods are tried in a fixed order: public key, then password, then
                    // keyboard-interactive. Each is sent at most once, and a null key or password
                    // skips that method.
                    if (!this.publicKeyTried && publicKeyAllowed)
                    {
                        // A null key skips public key entirely, and control falls through to the
                        // password check without setting publicKeyTried.
                        SshPrivateKey key = this.keyProvider.LoadKey();
                        if (key != null)
                        {
                            string keyAlgorithm = key.KeyAlgorithmId;
                            byte[] publicKey = key.GetPublicKey();
                            // The signed data is the session identifier, byte 50, user name,
                            // service name, "publickey", true, the algorithm and the key blob. The
                            // server rebuilds it in the same order, so both sides must stay
                            // byte-for-byte identical.
                            global::FileSystem.ByteBuffer signedData = new global::FileSystem.ByteBuffer();
                            signedData.WriteSizedBytes(this.transport.SessionIdentifier);
                            signedData.WriteByte(50);
                            signedData.WriteString(this.userName);
                            signedData.WriteString(this.serviceName);
                            signedData.WriteString("publickey");
                            signedData.WriteBool(true);
                            signedData.WriteString(keyAlgorithm);
                            signedData.WriteSizedBytes(publicKey);
                            // The signature is made with SHA-1 over the buffer built above.
                            byte[] signature = key.CreateSignature(signedData.ToArray(), AlsaVia.Security.SignatureHashAlgorithm.Sha1);
                            // Because a signature is included, this is a full login attempt and
                            // not just a query about whether the key is acceptable.
                            UserAuthRequest packet = new UserAuthRequest(this.userName, this.serviceName, keyAlgorithm, publicKey, signature);
                            this.transport.SendPacket(packet);
                            this.publicKeyTried = true;
                            return true;
                        }
                    }
                    if (!this.passwordTried && passwordAllowed)
                    {
                        // If the provider returns null here, password authentication is skipped.
                        this.password = this.keyProvider.GetFingerprint();
                        if (this.password != null)
                        {
                            // The password kept in the field here is the same value a later
                            // keyboard-interactive prompt would receive.
                            UserAuthRequest packet = new UserAuthRequest(this.userName, this.serviceName, this.password);
                            this.transport.SendPacket(packet);
                            this.passwordTried = true;
                            return true;
                        }
                    }
                    if (!this.keyboardInteractiveTried && keyboardInteractiveAllowed)
                    {
                        // The provider is asked again, and a non-null result overwrites the stored
                        // password before the exchange starts.
                        string text = this.keyProvider.GetFingerprint();
                        if (text != null)
                        {
                            this.password = text;
                            // The request has an empty list of submethods. The server is expected
                            // to answer with UserAuthInfoRequest, which is handled at the top of
                            // the switch.
                            UserAuthRequest packet = new UserAuthRequest(this.userName, this.serviceName, new string[0]);
                            this.transport.SendPacket(packet);
                            // keyboardInteractiveTried stays false until a later failure arrives.
                            // For example, if the server lists only keyboard-interactive and then
                            // rejects the answer, that second failure sets the flag, and the
                            // method checks fall through to the errors below.
                            this.keyboardInteractiveStarted = true;
                            return true;
                        }
                    }
                    // At this point nothing more can be sent. These checks only choose which error
                    // message to raise.
                    if ((this.passwordTried && !this.publicKeyTried) && publicKeyAllowed)
                    {
                        throw new SshException(true, DisconnectReason.AuthCancelledByUser, "Authentication failed, public key authentication is required in addition to password.");
                    }
                    if ((this.publicKeyTried && !this.passwordTried) && passwordAllowed)
                    {
                        throw new SshException(true, DisconnectReason.AuthCancelledByUser, "Authentication failed, password authentication is required in addition to public key.");
                    }
                    if (passwordAllowed && !this.passwordTried)
                    {
                        throw new SshException(true, DisconnectReason.AuthCancelledByUser, "Authentication failed, password is required.");
                    }
                    if (publicKeyAllowed && !this.publicKeyTried)
                    {
                        throw new SshException(true, DisconnectReason.AuthCancelledByUser, "Authentication failed, public key is required.");
                    }
                    throw new SshException(true, DisconnectReason.AuthCancelledByUser, "Authentication failed, none of the announced authentication methods is supported.");
                case MessageType.UserAuthBanner:
                {
                    UserAuthBanner banner = new UserAuthBanner(buffer);
                    // The banner's ServiceName value is handed to the transport's message event,
                    // and no reply is sent.
                    this.transport.RaiseMessageReceived(banner.ServiceName);
                    return true;
                }
                case MessageType.UserAuthSuccess:
                    // Nothing is sent. Returning false tells the caller to move on to
                    // CreateService.
                    return false;
                case MessageType.ServiceAccept:
                    // Only the first ServiceAccept is handled. A repeated one falls through to the
                    // unexpected-packet error.
                    if (!this.serviceAccepted)
                    {
                        ServiceAcceptPacket accept = new ServiceAcceptPacket(buffer);
                        if (accept.ServiceName != "ssh-userauth")
                        {
                            throw new SshException(true, DisconnectReason.ProtocolError, "Service not available.");
                        }
                        this.serviceAccepted = true;
                        // This first request names only the user and the service, so the server's
                        // reply either succeeds or lists its methods in a UserAuthFailure, which
                        // drives the branch above.
                        UserAuthRequest request = new UserAuthRequest(this.userName, this.serviceName);
                        this.transport.SendPacket(request);
                        return true;
                    }
                    break;
            }
            // Reached for any message type not listed in the switch, and for a repeated
            // ServiceAccept through the break.
            throw new SshException(true, DisconnectReason.ProtocolError, "Unexpected packet received.");
        }
    }
}
