using System;
using AlsaVia.Net.Protocols.Ssh.Packets;
using AlsaVia.Security;
using global::FileSystem;

namespace AlsaVia.Net.Protocols.Ssh {
	/// <summary>
	/// SSPI key exchange.
	/// </summary>
	internal class SspiKeyExchange : DiffieHellmanServerExchange {
		byte[] clientValue;
		byte[] serverValue;
		byte[] hostKeyBlob;
		SspiAuthentication sspiAuthentication;

		/// <summary>
		/// Initializes SSPI key exchange.
		/// </summary>
		/// <param name="wrapper">Internal protocol wrapper.</param>
		/// <param name="serverParams">Holder of the SSPI credentials.</param>
		/// <param name="algorithms">Algorithm registry.</param>
		/// <param name="hostKey">Server host key.</param>
		/// <param name="signatureHashAlgorithm">Hashing algorithm for data signing.</param>
		/// <param name="conformantMinDhGroupBits">Minimum Diffie-Hellman group size in bits.</param>
		public SspiKeyExchange(SshServerTransport wrapper, SspiCredentialHolder serverParams, ISshAlgorithmRegistry algorithms, SshPrivateKey hostKey, SignatureHashAlgorithm signatureHashAlgorithm, int conformantMinDhGroupBits)
			: base(wrapper, algorithms, hostKey, signatureHashAlgorithm, conformantMinDhGroupBits) {
			this.sspiAuthentication = serverParams.GetAuthentication();
		}

		/// <summary>
		/// Initializes SSPI key exchange.
		/// </summary>
		/// <param name="wrapper">Internal protocol wrapper.</param>
		/// <param name="serverParams">Holder of the SSPI credentials.</param>
		/// <param name="algorithms">Algorithm registry.</param>
		/// <param name="hostKey">Server host key.</param>
		/// <param name="signatureHashAlgorithm">Hashing algorithm for data signing.</param>
		public SspiKeyExchange(SshServerTransport wrapper, SspiCredentialHolder serverParams, ISshAlgorithmRegistry algorithms, SshPrivateKey hostKey, SignatureHashAlgorithm signatureHashAlgorithm)
			: base(wrapper, algorithms, hostKey, signatureHashAlgorithm) {
			this.sspiAuthentication = serverParams.GetAuthentication();
		}

		/// <summary>
		/// Does the key exchange operation step.
		/// </summary>
		/// <param name="packetCode">Packet code.</param>
		/// <param name="reader">Packet reader.</param>
		public override bool ProcessPacket(MessageType packetCode, ByteBuffer reader) {
			// SspiException is turned into an error packet to the peer followed by a fatal
			// SshException; other exceptions pass through unchanged.
			try {
				switch (packetCode) {
					case MessageType.KexGssGroupRequest:
						return base.ProcessPacket(packetCode, reader);

					// A reply is only accepted after the init step has set both exchange values
					// and the host key blob; otherwise control falls through to the
					// unexpected-packet exception.
					case MessageType.KexDhReply:
						if (clientValue == null || serverValue == null || hostKeyBlob == null)
							break;

						var responsePacket = new SspiTokenPacket(reader);
						// When the SSPI context reports done, the exchange hash is signed and sent
						// with the final token; otherwise only the next token is sent.
						var outToken = sspiAuthentication.GetNextMessage(responsePacket.Byte_0, out bool done);

						if (done) {
							this.ComputeExchangeHash(hostKeyBlob, clientValue, serverValue);
							var signature = sspiAuthentication.MakeSignature(this.ExchangeHash);
							var packet = new SspiSignaturePacket(serverValue, signature, outToken);
							transport.SendPacket(packet);
						}
						else {
							var packet = new SspiTokenPacket(outToken);
							transport.SendPacket(packet);
						}

						// Returns true while more token round trips are expected and false once
						// the exchange is complete.
						return !done;


					case MessageType.KexDhInit:
						// Init is accepted only once; a repeated init falls through to the
						// unexpected-packet exception.
						if (clientValue != null || serverValue != null)
							break;

						// The host key blob is left empty, so the exchange hash is computed over
						// an empty key.
						hostKeyBlob = new byte[0];

						var initPacket = new SspiInitPacket(reader);
						// The shared secret must exist before any path computes the exchange hash
						// from these values.
						this.ComputeSharedSecret(initPacket, out clientValue, out serverValue);

						var inToken = sspiAuthentication.GetNextMessage(initPacket.Byte_1, out bool initDone);

						if (initDone) {
							this.ComputeExchangeHash(hostKeyBlob, clientValue, serverValue);
							var signature = sspiAuthentication.MakeSignature(this.ExchangeHash);
							var packet = new SspiSignaturePacket(serverValue, signature, inToken);
							transport.SendPacket(packet);
						}
						else {
							var packet = new SspiTokenPacket(inToken);
							transport.SendPacket(packet);
						}

						return !initDone;
				}

				// Reached for any unhandled code and for the rejected state checks above.
				throw new SshException(true, DisconnectReason.ProtocolError, "Unexpected packet received.");
			}
			catch (SspiException sspiEx) {
				string message = "Error during SSPI key exchange. ";
				transport.LogFormat(LogLevel.Error, "{0} Exception: {1}", new object[] { message, sspiEx });
				transport.SendPacket(new KeyExchangeErrorPacket(0, 0, message));
				throw new SshException(true, DisconnectReason.ByApplication, message);
			}
		}
	}
}
