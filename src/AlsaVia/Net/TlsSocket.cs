using System;
using System.Diagnostics;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using AlsaVia.Security;

namespace AlsaVia.Net
{
	/// <summary>
	/// TLS client over a connected ISocket; .NET's SslStream does the protocol. The server
	/// certificate goes to Parameters.CertificateVerifier (the standard validator when null),
	/// which can refuse it; Negotiate then fails with a TlsException. When the server asks for a
	/// client certificate, Parameters.CertificateRequestHandler gives it.
	/// </summary>
	public partial class TlsSocket
	{
		private readonly ISocket socket;
		private TlsParameters parameters = new TlsParameters();
		private SslStream stream;
		private SocketStream socketStream;
		private SysCertificateChain serverCertificate;
		private SysCertificateChain clientCertificate;
		private TlsSession session;
		private TlsException rejection;
		private readonly byte[] received = new byte[16384];
		private int receivedOffset;
		private int receivedCount;

		public TlsSocket(ISocket socket)
		{
			if (socket == null)
				throw new ArgumentNullException("socket");
			this.socket = socket;
		}

		public event TlsDebugEventHandler Debug;

		public TlsDebugLevel DebugLevel { get; set; }

		public IVerboseLogger LogWriter { get; set; }

		public TlsParameters Parameters
		{
			get { return parameters; }
			set
			{
				if (stream != null)
					throw new InvalidOperationException(TlsErrorMessages.CannotChangeParametersInUse);
				parameters = value ?? new TlsParameters();
			}
		}

		/// <summary>
		/// In milliseconds, shared with the underlying socket.
		/// </summary>
		public int Timeout
		{
			get { return socket.Timeout; }
			set { socket.Timeout = value; }
		}

		public SysCertificateChain ServerCertificate
		{
			get { return serverCertificate; }
		}

		public TlsSession Session
		{
			get { return session; }
		}

		public void Negotiate()
		{
			if (stream != null)
				throw new InvalidOperationException(TlsErrorMessages.SocketAlreadySecured);
#if NETFRAMEWORK
			// .NET Framework takes the validation callback in the constructor and the options as arguments.
			stream = new SslStream(new SocketStream(socket), false, ValidateServerCertificate, SelectClientCertificate);
			rejection = null;
			try
			{
				stream.AuthenticateAsClient(parameters.CommonName ?? "", null, ToProtocols(parameters.Version), false);
			}
#else
			SslClientAuthenticationOptions options = new SslClientAuthenticationOptions();
			options.TargetHost = parameters.CommonName ?? "";
			options.EnabledSslProtocols = ToProtocols(parameters.Version);
			options.CertificateRevocationCheckMode = X509RevocationMode.NoCheck;
			options.RemoteCertificateValidationCallback = ValidateServerCertificate;
			options.LocalCertificateSelectionCallback = SelectClientCertificate;
			socketStream = new SocketStream(socket);
			stream = new SslStream(socketStream, false);
			rejection = null;
			try
			{
				stream.AuthenticateAsClient(options);
			}
#endif
			catch (AuthenticationException e)
			{
				throw rejection ?? new TlsException(e.Message, e);
			}
			catch (IOException e)
			{
				throw Wrap(e);
			}
#if NETFRAMEWORK
			// .NET Framework does not expose the suite's number (0: unknown), only its algorithms.
			session = new TlsSession(null, null, null, null, new CertificateMessage(serverCertificate), 0);
			string info = string.Format("Negotiated {0} with {1}, {2}, {3}.", stream.SslProtocol, stream.KeyExchangeAlgorithm, stream.CipherAlgorithm, stream.HashAlgorithm);
#else
			session = new TlsSession(null, null, null, null, new CertificateMessage(serverCertificate), (int)stream.NegotiatedCipherSuite);
			string info = string.Format("Negotiated {0} with {1}.", stream.SslProtocol, stream.NegotiatedCipherSuite);
#endif
			if (LogWriter != null)
				LogWriter.Write(LogLevel.Debug, GetType(), 0, "TLS", info);
			TlsDebugEventHandler handler = Debug;
			if (handler != null && DebugLevel != TlsDebugLevel.None)
				handler(this, new TlsDebugEventArgs(TlsDebugEventGroup.StateChange, TlsDebugEventSource.Unspecified, info, null));
		}

		private bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
		{
			if (certificate == null)
			{
				rejection = new TlsException("The server sent no certificate.");
				return false;
			}
			SysCertificateChain certificateChain = new SysCertificateChain();
			if (chain != null && chain.ChainElements.Count > 0)
			{
				foreach (X509ChainElement element in chain.ChainElements)
					certificateChain.Add(new SysCertificate(element.Certificate.RawData));
			}
			else
			{
				certificateChain.Add(new SysCertificate(certificate.GetRawCertData()));
			}
			IServerCertificateValidator verifier = parameters.CertificateVerifier ?? new StandardCertificateValidator();
			TlsCertificateAcceptance acceptance = verifier.Verify(this, parameters.CommonName, certificateChain);
			if (acceptance != TlsCertificateAcceptance.Accept)
			{
				rejection = new TlsException(string.Format("Server certificate was rejected by the verifier ({0}).", acceptance));
				return false;
			}
			serverCertificate = certificateChain;
			return true;
		}

		/// <summary>
		/// SslStream asks before the handshake too (no server certificate yet): the handler is
		/// called only once the server has asked, with the issuers it accepts.
		/// </summary>
		private X509Certificate SelectClientCertificate(object sender, string targetHost, X509CertificateCollection localCertificates, X509Certificate remoteCertificate, string[] acceptableIssuers)
		{
			IClientCertificateNeededHandler handler = parameters.CertificateRequestHandler;
			if (handler == null || remoteCertificate == null)
				return null;
			DistinguishedName[] issuers = new DistinguishedName[acceptableIssuers.Length];
			for (int i = 0; i < issuers.Length; i++)
				issuers[i] = new DistinguishedName(new X500DistinguishedName(acceptableIssuers[i]).RawData);
			clientCertificate = handler.Request(this, issuers);
			return clientCertificate == null ? null : clientCertificate.LeafCertificate;
		}

		private static SslProtocols ToProtocols(TlsVersion version)
		{
			if ((version & TlsVersion.Any) == TlsVersion.Any)
				return SslProtocols.None;
			SslProtocols protocols = SslProtocols.None;
			if ((version & TlsVersion.SSL30) != 0)
				protocols |= SslProtocols.Ssl3;
			if ((version & TlsVersion.TLS10) != 0)
				protocols |= SslProtocols.Tls;
			if ((version & TlsVersion.TLS11) != 0)
				protocols |= SslProtocols.Tls11;
			if ((version & TlsVersion.TLS12) != 0)
				protocols |= SslProtocols.Tls12;
			if (protocols == SslProtocols.None)
				throw new TlsException(TlsErrorMessages.ProtocolVersionNotSpecified);
			return protocols;
		}

		private static TlsException Wrap(IOException e)
		{
			SocketException se = e.InnerException as SocketException;
			if (se != null && se.SocketErrorCode == SocketError.TimedOut)
				return new TlsException("The operation was not completed within the specified time limit.", e, NetConnectionExceptionStatus.Timeout);
			return new TlsException(e.Message, e, NetConnectionExceptionStatus.ConnectionClosed);
		}

		private SslStream Secured
		{
			get
			{
				if (stream == null || !stream.IsAuthenticated)
					throw new InvalidOperationException(TlsErrorMessages.SocketNotSecuredYet);
				return stream;
			}
		}

		public int Send(byte[] buffer, int offset, int count, SocketFlags socketFlags)
		{
			try
			{
				Secured.Write(buffer, offset, count);
				Secured.Flush();
				return count;
			}
			catch (IOException e)
			{
				throw Wrap(e);
			}
		}

		/// <summary>
		/// Returns 0 once the server has closed the connection.
		/// </summary>
		public int Receive(byte[] buffer, int offset, int count, SocketFlags socketFlags)
		{
			try
			{
				// A whole record's plain text (16384 bytes at most) is taken out of the SslStream
				// at once, so nothing waits there unseen by Poll.
				if (receivedCount == 0)
				{
					receivedOffset = 0;
					receivedCount = Secured.Read(received, 0, received.Length);
				}
				int n = Math.Min(count, receivedCount);
				Array.Copy(received, receivedOffset, buffer, offset, n);
				receivedOffset += n;
				receivedCount -= n;
				return n;
			}
			catch (IOException e)
			{
				throw Wrap(e);
			}
		}

		/// <summary>
		/// Readable when received plain text is waiting here or the server has closed. Records
		/// that arrive within the time are read here, as they may hold no text (TLS 1.3 session
		/// tickets); between records the socket is waited on only for what is left of the time.
		/// </summary>
		public bool Poll(int microSeconds, SocketSelectMode mode)
		{
			if (mode != SocketSelectMode.SelectRead || stream == null || !stream.IsAuthenticated)
				return socket.Poll(microSeconds, mode);
			if (receivedCount > 0)
				return true;
			long start = Stopwatch.GetTimestamp();
			socketStream.WaitForRecord = () => socket.Poll(microSeconds < 0 ? -1 : (int)Math.Max(0, microSeconds - (long)Stopwatch.GetElapsedTime(start).TotalMicroseconds), SocketSelectMode.SelectRead);
			try
			{
				receivedOffset = 0;
				receivedCount = stream.Read(received, 0, received.Length);
				return true;
			}
			catch (NoRecordException)
			{
				return false;
			}
			catch (IOException e)
			{
				throw Wrap(e);
			}
			finally
			{
				socketStream.WaitForRecord = null;
			}
		}

		private sealed class NoRecordException : IOException
		{
		}

		/// <summary>
		/// Sends the TLS close notification (unless the connection already failed), stops sending
		/// and reads to the server's close notification or end of stream (within Timeout), so no
		/// unread record (TLS 1.3 session tickets) resets the connection before the server has read
		/// all; then closes the socket.
		/// </summary>
		public void Close()
		{
			if (stream != null)
			{
				try
				{
					if (stream.IsAuthenticated)
					{
						stream.ShutdownAsync().Wait(1000);
						socket.Shutdown(SocketShutdown.Send);
						long start = Stopwatch.GetTimestamp();
						while (stream.Read(received, 0, received.Length) > 0 && (Timeout <= 0 || Stopwatch.GetElapsedTime(start).TotalMilliseconds < Timeout)) { }
					}
				}
				catch (Exception)
				{
				}
				stream.Dispose();
			}
			socket.Close();
		}

		/// <summary>
		/// The Stream the SslStream reads and writes: the ISocket's Send and Receive.
		/// </summary>
		private sealed class SocketStream : Stream
		{
			private readonly ISocket socket;
			private readonly byte[] header = new byte[5];
			private int headerCount;
			private int recordLeft;

			/// <summary>
			/// Set while polling: false when no record begins in time (the read then fails with
			/// NoRecordException, leaving the SslStream between records).
			/// </summary>
			public Func<bool> WaitForRecord;

			public SocketStream(ISocket socket)
			{
				this.socket = socket;
			}

			public override bool CanRead { get { return true; } }
			public override bool CanWrite { get { return true; } }
			public override bool CanSeek { get { return false; } }
			public override long Length { get { throw new NotSupportedException(); } }
			public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }

			public override int Read(byte[] buffer, int offset, int count)
			{
				try
				{
					// Never past the end of the current TLS record: first its 5-byte header, then
					// the length the header gives.
					if (recordLeft == 0)
					{
						if (headerCount == 0 && WaitForRecord != null && !WaitForRecord())
							throw new NoRecordException();
						int n = socket.Receive(buffer, offset, Math.Min(count, 5 - headerCount), SocketFlags.None);
						Array.Copy(buffer, offset, header, headerCount, n);
						headerCount += n;
						if (headerCount == 5)
						{
							headerCount = 0;
							recordLeft = (header[3] << 8) | header[4];
						}
						return n;
					}
					int read = socket.Receive(buffer, offset, Math.Min(count, recordLeft), SocketFlags.None);
					recordLeft -= read;
					return read;
				}
				catch (SocketException e)
				{
					throw new IOException(e.Message, e);
				}
			}

			public override void Write(byte[] buffer, int offset, int count)
			{
				try
				{
					while (count > 0)
					{
						int sent = socket.Send(buffer, offset, count, SocketFlags.None);
						offset += sent;
						count -= sent;
					}
				}
				catch (SocketException e)
				{
					throw new IOException(e.Message, e);
				}
			}

			public override void Flush() { }
			public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
			public override void SetLength(long value) { throw new NotSupportedException(); }
		}
	}
}
