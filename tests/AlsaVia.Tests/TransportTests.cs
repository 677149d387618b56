using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using AlsaVia.Net;
using AlsaVia.Security;
using Xunit;

namespace AlsaVia.Tests
{
	// Part 007. Proxies from tests/hosts/transport.start.sh: dante 10080 (SOCKS5 user/password),
	// dante 10081 (no auth), ssh -D 10082 (SOCKS4a, which dante lacks), tinyproxy 10888 (basic
	// auth). The TLS server (SslStream, self-signed, 127.0.0.1:10443) and the echo backend are
	// started by the tests.
	public class TransportTests
	{
		const string User = "alsaproxy", Password = "ProxyPass1";

		// Echoes every connection it accepts on 127.0.0.1; optionally TLS with the given certificate,
		// asking for a client certificate (issued by one in clientTrust) when clientTrust is given.
		sealed class EchoServer : IDisposable
		{
			readonly TcpListener listener;
			public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;
			public X509Certificate ClientCertificate;

			public EchoServer(int port = 0, X509Certificate2 certificate = null, SslCertificateTrust clientTrust = null)
			{
				listener = new TcpListener(IPAddress.Loopback, port);
				listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
				listener.Start();
				Task.Run(async () =>
				{
					while (true)
					{
						TcpClient client;
						try { client = await listener.AcceptTcpClientAsync(); } catch { return; }
						_ = Task.Run(async () =>
						{
							using (client)
							{
								try
								{
									Stream stream = client.GetStream();
									if (certificate != null)
									{
										var ssl = new SslStream(stream);
										if (clientTrust == null)
											await ssl.AuthenticateAsServerAsync(certificate);
										else
											await ssl.AuthenticateAsServerAsync(new SslServerAuthenticationOptions
											{
												ServerCertificateContext = SslStreamCertificateContext.Create(certificate, null, true, clientTrust),
												ClientCertificateRequired = true,
												RemoteCertificateValidationCallback = (_, c, _, _) => { ClientCertificate = c; return true; },
											});
										stream = ssl;
									}
									var buffer = new byte[4096];
									int n;
									while ((n = await stream.ReadAsync(buffer)) > 0)
										await stream.WriteAsync(buffer.AsMemory(0, n));
								}
								catch { }
							}
						});
					}
				});
			}

			public void Dispose() => listener.Stop();
		}

		sealed class RecordingVerifier : IServerCertificateValidator
		{
			public TlsCertificateAcceptance Answer;
			public byte[] SeenCertificate;
			public string SeenName;

			public TlsCertificateAcceptance Verify(TlsSocket socket, string commonName, SysCertificateChain certificateChain)
			{
				SeenCertificate = certificateChain.LeafCertificate.GetRawCertData();
				SeenName = commonName;
				return Answer;
			}
		}

		sealed class GivingHandler : IClientCertificateNeededHandler
		{
			public SysCertificateChain Chain;
			public DistinguishedName[] Issuers;

			public SysCertificateChain Request(TlsSocket socket, DistinguishedName[] issuers)
			{
				Issuers = issuers;
				return Chain;
			}
		}

		static X509Certificate2 SelfSigned(string name = "localhost")
		{
			using var rsa = RSA.Create(2048);
			var request = new CertificateRequest("CN=" + name, rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
			var san = new SubjectAlternativeNameBuilder();
			san.AddDnsName(name);
			request.CertificateExtensions.Add(san.Build());
			using var cert = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
			return X509CertificateLoader.LoadPkcs12(cert.Export(X509ContentType.Pfx), null);
		}

		static string Exchange(Func<byte[], int> send, Func<byte[], int> receive, string text)
		{
			send(Encoding.ASCII.GetBytes(text));
			var buffer = new byte[100];
			var received = new StringBuilder();
			while (received.Length < text.Length)
			{
				int n = receive(buffer);
				if (n == 0) break;
				received.Append(Encoding.ASCII.GetString(buffer, 0, n));
			}
			return received.ToString();
		}

		static TlsSocket OpenTls(int port, IServerCertificateValidator verifier)
		{
			ISocket socket = new NetProxy().CreateSocket();
			socket.Timeout = 10000;
			socket.Connect("127.0.0.1", port);
			var tls = new TlsSocket(socket);
			tls.Parameters = new TlsParameters { CommonName = "localhost", CertificateVerifier = verifier };
			return tls;
		}

		[Fact]
		public void Tls_ConnectsAndExchanges_VerifierSeesServerCertificate()
		{
			using var certificate = SelfSigned();
			using var server = new EchoServer(10443, certificate);
			var verifier = new RecordingVerifier { Answer = TlsCertificateAcceptance.Accept };
			var tls = OpenTls(server.Port, verifier);
			tls.Negotiate();

			Assert.Equal(certificate.RawData, verifier.SeenCertificate);
			Assert.Equal("localhost", verifier.SeenName);
			Assert.Equal(certificate.RawData, tls.ServerCertificate.LeafCertificate.GetRawCertData());
			Assert.Equal("secure hello", Exchange(b => tls.Send(b, 0, b.Length, SocketFlags.None), b => tls.Receive(b, 0, b.Length, SocketFlags.None), "secure hello"));
			tls.Close();
		}

		[Fact]
		public void Tls_RefusedCertificate_EndsNegotiation()
		{
			using var certificate = SelfSigned();
			using var server = new EchoServer(10443, certificate);

			var refusing = new RecordingVerifier { Answer = TlsCertificateAcceptance.UnknownAuthority };
			var tls = OpenTls(server.Port, refusing);
			var e = Assert.Throws<TlsException>(() => tls.Negotiate());
			Assert.Contains("UnknownAuthority", e.Message);
			Assert.Equal(certificate.RawData, refusing.SeenCertificate);
			tls.Close();

			// Without a verifier of its own, the standard one refuses a self-signed certificate.
			tls = OpenTls(server.Port, null);
			Assert.Throws<TlsException>(() => tls.Negotiate());
			tls.Close();
		}

		[Fact]
		public void Tls_ServerAsksForClientCertificate_HandlerGivesIt()
		{
			using var certificate = SelfSigned();
			using var clientCertificate = SelfSigned("alsaclient");
			var trust = SslCertificateTrust.CreateForX509Collection(new X509Certificate2Collection(clientCertificate), sendTrustInHandshake: true);
			using var server = new EchoServer(0, certificate, trust);
			var handler = new GivingHandler { Chain = new SysCertificateChain { new SysCertificate(clientCertificate) } };
			var tls = OpenTls(server.Port, new RecordingVerifier { Answer = TlsCertificateAcceptance.Accept });
			tls.Parameters.CertificateRequestHandler = handler;
			tls.Negotiate();

			Assert.Equal("hello", Exchange(b => tls.Send(b, 0, b.Length, SocketFlags.None), b => tls.Receive(b, 0, b.Length, SocketFlags.None), "hello"));
			Assert.Equal(clientCertificate.RawData, server.ClientCertificate.GetRawCertData());
			Assert.Equal("CN=alsaclient", Assert.Single(handler.Issuers).ToString());
			Assert.Same(handler.Chain, tls.ClientCertificate);
			tls.Close();
		}

		[Theory]
		[InlineData(NetProxyType.Socks5, 10080, "127.0.0.1", true)]
		[InlineData(NetProxyType.Socks4, 10081, "127.0.0.1", false)]
		[InlineData(NetProxyType.Socks4a, 10082, "localhost", false)] // OpenSSH ssh -D: dante has no SOCKS4a
		[InlineData(NetProxyType.HttpConnect, 10888, "127.0.0.1", true)]
		public void Proxy_ConnectsToLocalServer(NetProxyType type, int proxyPort, string host, bool withPassword)
		{
			using var backend = new EchoServer();
			var proxy = withPassword ? new NetProxy(type, ProxyAuthenticationType.Basic, "127.0.0.1", proxyPort, new NetworkCredential(User, Password))
				: new NetProxy(type, "127.0.0.1", proxyPort);
			ISocket socket = proxy.CreateSocket();
			socket.Timeout = 10000;
			socket.Connect(host, backend.Port);

			Assert.Equal("through " + type, Exchange(b => socket.Send(b, 0, b.Length, SocketFlags.None), b => socket.Receive(b, 0, b.Length, SocketFlags.None), "through " + type));
			socket.Close();
		}

		[Theory]
		[InlineData(NetProxyType.Socks5, 10080)]
		[InlineData(NetProxyType.HttpConnect, 10888)]
		public void Proxy_WrongPassword_ThrowsProxySocketException(NetProxyType type, int proxyPort)
		{
			using var backend = new EchoServer();
			var proxy = new NetProxy(type, ProxyAuthenticationType.Basic, "127.0.0.1", proxyPort, new NetworkCredential(User, "wrong"));
			ISocket socket = proxy.CreateSocket();
			socket.Timeout = 10000;
			var e = Assert.Throws<ProxySocketException>(() => socket.Connect("127.0.0.1", backend.Port));
			Assert.Equal(ProxySocketExceptionStatus.ProtocolError, e.Status);
		}

		[Fact]
		public void DirectSocket_ConnectsAsynchronously_AndAcceptsADataConnection()
		{
			using var backend = new EchoServer();
			var control = (ProxySocket)new NetProxy().CreateSocket();
			control.EndConnect(control.BeginConnect("127.0.0.1", backend.Port, null, null));
			Assert.Equal("control", Exchange(b => control.Send(b, 0, b.Length, SocketFlags.None), b => control.Receive(b, 0, b.Length, SocketFlags.None), "control"));

			// The data socket listens on the control connection's address, as FTP active mode does.
			var data = (ProxySocket)new NetProxy().CreateSocket();
			IPEndPoint listening = data.EndListen(data.BeginListen(control, null, null));
			Assert.Equal(IPAddress.Loopback, listening.Address);
			IAsyncResult accepting = data.BeginAccept(null, null);
			using var peer = new TcpClient();
			peer.Connect(listening);
			data.EndAccept(accepting);
			peer.GetStream().Write(Encoding.ASCII.GetBytes("data"));
			var buffer = new byte[4];
			Assert.Equal(4, data.Receive(buffer, 0, 4, SocketFlags.None));
			Assert.Equal("data", Encoding.ASCII.GetString(buffer));
			data.Close();
			control.Close();
		}

		[Fact]
		public void ProxySocket_IsValidHost()
		{
			Assert.True(ProxySocket.IsValidHost("localhost"));
			Assert.True(ProxySocket.IsValidHost("mail.example.org"));
			Assert.True(ProxySocket.IsValidHost("127.0.0.1"));
			Assert.True(ProxySocket.IsValidHost("::1"));
			Assert.False(ProxySocket.IsValidHost(null));
			Assert.False(ProxySocket.IsValidHost(""));
			Assert.False(ProxySocket.IsValidHost("bad host"));
			Assert.False(ProxySocket.IsValidHost("-bad.example"));
		}

		static string Hex(HashingAlgorithm algorithm, string text)
		{
			using IHashTransform transform = algorithm.CreateTransform();
			byte[] data = Encoding.ASCII.GetBytes(text);
			// Fed in two pieces so the block buffering is crossed.
			transform.Process(data, 0, data.Length / 2);
			transform.Process(data, data.Length / 2, data.Length - data.Length / 2);
			return Convert.ToHexString(transform.GetHash()).ToLowerInvariant();
		}

		[Theory] // RFC 1320, appendix A.5
		[InlineData("", "31d6cfe0d16ae931b73c59d7e0c089c0")]
		[InlineData("a", "bde52cb31de33e46245e05fbdbd6fb24")]
		[InlineData("abc", "a448017aaf21d8525fc10ae87aa6729d")]
		[InlineData("message digest", "d9130a8164549fe818874806e1c7014b")]
		[InlineData("abcdefghijklmnopqrstuvwxyz", "d79e1c308aa5bbcdeea8ed63df412da9")]
		[InlineData("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789", "043f8582f241db351ce627e153e7f0e4")]
		[InlineData("12345678901234567890123456789012345678901234567890123456789012345678901234567890", "e33b4ddc9c38f2199c3e7b164fcc0536")]
		public void Md4_MatchesRfc1320(string text, string expected)
		{
			Assert.Equal(expected, Hex(new HashingAlgorithm(HashingAlgorithmId.Md4), text));
		}

		[Fact]
		public void HashingAlgorithm_KeyedModeIsHmac_AndMd5Sha1JoinsBoth()
		{
			var hmac = new HashingAlgorithm(HashingAlgorithmId.Sha1) { KeyMode = HashingAlgorithmKeyMode.Hmac };
			hmac.SetKey(Encoding.ASCII.GetBytes("Jefe"));
			// RFC 2202, HMAC-SHA-1 test case 2
			Assert.Equal("effcdf6ae5eb2fa2d27416d5f184df9c259a7c79", Hex(hmac, "what do ya want for nothing?"));

			Assert.Equal(Hex(new HashingAlgorithm(HashingAlgorithmId.Md5), "abc") + Hex(new HashingAlgorithm(HashingAlgorithmId.Sha1), "abc"),
				Hex(new HashingAlgorithm(HashingAlgorithmId.Md5Sha1), "abc"));
		}
	}
}
