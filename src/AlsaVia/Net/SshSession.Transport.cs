/*
 * Supports the SSH transport with a lock-guarded completion record for a pending global request, a
 * handle that queues channel-open messages for a forwarded address and port, and a serializable
 * prompt/response pair for interactive authentication. It also holds the key-exchange base with
 * its Diffie-Hellman implementation. Exchange makes one round trip through the session: it sends
 * the client value, reads the server reply and derives the shared secret. It then hashes the
 * versions, KEXINIT payloads, host key blob, both values and the secret with SHA-1, and has
 * ValidateHostKey check the host key and the server's signature over that hash.
 */
using System;
using System.Collections.Generic;
using AlsaVia.Security;

namespace AlsaVia.Net {
	/// <summary>
	/// Tracks one outstanding request; ready and payload change together under syncRoot so a reader
	/// of IsReady sees a completed state.
	/// </summary>
	internal class SshAuthnState {
		readonly object syncRoot;
		readonly GlobalRequestMessage context;
		readonly TlsRecordKind kind;
		bool ready;
		Object[] payload;

		public SshAuthnState(GlobalRequestMessage context, TlsRecordKind kind) {
			this.syncRoot = new object();
			this.context = context;
			this.kind = kind;
		}

		public bool IsReady {
			get {
				bool result;
				lock (this.syncRoot) {
					result = this.ready;
				}
				return result;
			}
		}

		/// <summary>
		/// Null until CompleteWith runs; SignalReady marks the request ready without setting it.
		/// </summary>
		public Object[] Payload {
			get {
				return this.payload;
			}
		}

		public GlobalRequestMessage Context {
			get {
				return this.context;
			}
		}

		public TlsRecordKind Kind {
			get {
				return this.kind;
			}
		}

		/// <summary>
		/// Stores the reply data and sets ready inside one lock, so IsReady never reports true
		/// before the payload is assigned by this path.
		/// </summary>
		public void CompleteWith(RequestSuccessMessage message) {
			lock (this.syncRoot) {
				this.payload = message.Data;
				this.ready = true;
			}
		}

		public void SignalReady() {
			lock (this.syncRoot) {
				this.ready = true;
			}
		}
	}

	/// <summary>
	/// Connections for one forwarding are queued by EnqueueConnection and taken in arrival order by
	/// DequeueConnection; Address and Port are set only from inside the assembly, Tag is free for
	/// callers.
	/// </summary>
	public class SshForwardingHandle {
		Queue<ChannelOpenMessage> connections;
		string address;
		int port;
		Object tag;

		internal SshForwardingHandle() {
			this.connections = new Queue<ChannelOpenMessage>();
		}

		public string Address {
			get {
				return this.address;
			}
			internal set {
				this.address = value;
			}
		}

		public int Port {
			get {
				return this.port;
			}
			internal set {
				this.port = value;
			}
		}

		public Object Tag {
			get {
				return this.tag;
			}
			set {
				this.tag = value;
			}
		}

		internal void EnqueueConnection(ChannelOpenMessage message) {
			lock (this.connections) {
				this.connections.Enqueue(message);
			}
		}

		/// <summary>
		/// Returns null on an empty queue instead of throwing, so callers can poll; the queue
		/// itself is the lock object in both methods.
		/// </summary>
		internal ChannelOpenMessage DequeueConnection() {
			lock (this.connections) {
				if (this.connections.Count == 0) {
					return null;
				}
				return this.connections.Dequeue();
			}
		}
	}

	/// <summary>
	/// Prompt and IsSecret are fixed at construction; Response is the only value a caller fills in.
	/// </summary>
	[Serializable]
	public class SshAuthnRequestInfo {
		string _prompt;
		string _response;
		bool _isSecret;

		internal SshAuthnRequestInfo(string prompt, bool isSecret) {
			this._prompt = prompt;
			this._isSecret = isSecret;
		}

		public string Prompt {
			get {
				return this._prompt;
			}
		}

		public string Response {
			get {
				return this._response;
			}
			set {
				this._response = value;
			}
		}

		public bool IsSecret {
			get {
				return this._isSecret;
			}
		}
	}

	internal abstract class KeyExchange {
		readonly string hostKeyAlgorithm;
		readonly SignatureHashAlgorithm signatureHash;

		public abstract void Exchange(SshSession session, byte[] clientVersion, byte[] serverVersion, byte[] clientKexInit, byte[] serverKexInit, out byte[] sharedSecret, out byte[] exchangeHash, out SshPublicKey hostKey);

		public KeyExchange(string algorithm) {
			String suffix = "-sha256@ssh.com";
			if (!algorithm.EndsWith(suffix)) {
				this.hostKeyAlgorithm = algorithm;
				this.signatureHash = SignatureHashAlgorithm.SHA1;
				return;
			}
			this.hostKeyAlgorithm = algorithm.Substring(0, algorithm.Length - suffix.Length);
			this.signatureHash = SignatureHashAlgorithm.SHA256;
		}

		public SignatureHashAlgorithm SignatureHash {
			get {
				return this.signatureHash;
			}
		}

		/// <summary>
		/// Writes a 4-byte big-endian length before the data; for a 5-byte array the prefix is 00
		/// 00 00 05, reversed from BitConverter's order on little-endian machines.
		/// </summary>
		protected static void HashWithLengthPrefix(IHashTransform transform, byte[] data) {
			byte[] array = BitConverter.GetBytes(data.Length);
			if (BitConverter.IsLittleEndian) {
				Array.Reverse(array, 0, array.Length);
			}
			transform.Process(array, 0, array.Length);
			transform.Process(data, 0, data.Length);
		}

		protected static void HashInt32(IHashTransform transform, int value) {
			byte[] array = BitConverter.GetBytes(value);
			if (BitConverter.IsLittleEndian) {
				Array.Reverse(array, 0, array.Length);
			}
			transform.Process(array, 0, array.Length);
		}

		/// <summary>
		/// X.509 algorithm names parse the blob as a certificate; other names parse a plain key and
		/// require its algorithm id to equal the negotiated name. Either way the signature over the
		/// exchange hash must verify, or SshException is thrown.
		/// </summary>
		protected void ValidateHostKey(byte[] keyBlob, byte[] exchangeHash, byte[] signature, out SshPublicKey hostKey) {
			string text = this.hostKeyAlgorithm;
			if (text == "x509v3-sign-rsa" || text == "x509v3-sign-dss") {
				SysCertificate certificate = new SysCertificate(keyBlob);
				hostKey = new SshPublicKey(certificate);
			} else {
				hostKey = new SshPublicKey(keyBlob);
				if (hostKey.KeyAlgorithmId != this.hostKeyAlgorithm) {
					throw new SshException(ZlibReturnCode.StreamError, "Host key algorithm mismatch.");
				}
			}
			if (!hostKey.VerifySignature(exchangeHash, signature, this.signatureHash)) {
				throw new SshException(ZlibReturnCode.StreamError, "Server signature is not valid.");
			}
		}

		/// <summary>
		/// Prepends a zero byte when the top bit is set so the value stays positive, for example
		/// 0x80 0x01 becomes 0x00 0x80 0x01; expects a non-empty array.
		/// </summary>
		internal static byte[] ToMpint(byte[] value) {
			if (value[0] < 128) {
				return value;
			}
			byte[] array = new byte[value.Length + 1];
			value.CopyTo(array, 1);
			return array;
		}
	}

	internal class DiffieHellmanKeyExchange : KeyExchange {
		readonly int group;

		public DiffieHellmanKeyExchange(int group, string algorithm)
			: base(algorithm) {
			this.group = group;
		}

		public override void Exchange(SshSession session, byte[] clientVersion, byte[] serverVersion, byte[] clientKexInit, byte[] serverKexInit, out byte[] sharedSecret, out byte[] exchangeHash, out SshPublicKey hostKey) {
			// Group 2 uses a 1024-bit key; any other group number uses 2048 bits.
			int bits = ((this.group == 2) ? 1024 : 2048);
			session.method_7(LogLevel.Debug, "Negotiating key.");
			AsymmetricKeyAlgorithm asymmetricKeyAlgorithm = new AsymmetricKeyAlgorithm();
			byte[] signature;
			byte[] keyBlob;
			byte[] serverValue;
			byte[] clientValue;
			try {
				asymmetricKeyAlgorithm.GenerateKey(AsymmetricKeyAlgorithmId.DiffieHellman, bits);
				// The result is sent to the server and kept as clientValue for the exchange hash.
				byte[] array = KeyExchange.ToMpint(asymmetricKeyAlgorithm.Encrypt(new byte[0]));
				KexInitMessage initMessage = new KexInitMessage(array);
				session.method_11(initMessage, true);
				byte[] reply = session.method_24(BlockMode.Literal);
				HostKeyInfoMessage message = new HostKeyInfoMessage(reply, 0, reply.Length, CharMap.ASCII);
				signature = message.GetSignature();
				keyBlob = message.GetPublicKey();
				serverValue = message.GetHostKey();
				sharedSecret = KeyExchange.ToMpint(asymmetricKeyAlgorithm.Decrypt(serverValue));
				clientValue = array;
			} finally {
				if (asymmetricKeyAlgorithm != null) {
					((IDisposable)asymmetricKeyAlgorithm).Dispose();
				}
			}
			session.method_7(LogLevel.Debug, "Validating signature.");
			// The hash order follows the fields above: versions, both KEXINIT payloads, key blob,
			// client value, server value, then the shared secret.
			IHashTransform transform = new HashingAlgorithm(HashingAlgorithmId.Sha1).CreateTransform();
			KeyExchange.HashWithLengthPrefix(transform, clientVersion);
			KeyExchange.HashWithLengthPrefix(transform, serverVersion);
			KeyExchange.HashWithLengthPrefix(transform, clientKexInit);
			KeyExchange.HashWithLengthPrefix(transform, serverKexInit);
			KeyExchange.HashWithLengthPrefix(transform, keyBlob);
			KeyExchange.HashWithLengthPrefix(transform, clientValue);
			KeyExchange.HashWithLengthPrefix(transform, serverValue);
			KeyExchange.HashWithLengthPrefix(transform, sharedSecret);
			exchangeHash = transform.GetHash();
			transform.Reset();
			this.ValidateHostKey(keyBlob, exchangeHash, signature, out hostKey);
		}
	}
}
