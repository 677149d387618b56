using System;

namespace AlsaVia.Net
{
	/// <summary>
	/// Each suite owns one bit of a 64-bit value, so a set of allowed suites is an OR of members.
	/// The values climb without gaps from bit 0 to bit 29, then the anonymous suites sit high, at
	/// bits 53 to 62.
	/// </summary>
	[Flags]
	public enum TlsCipherSuite : long
	{
		None = 0,
		RSA_EXPORT_WITH_RC4_40_MD5 = 1,
		RSA_WITH_RC4_128_MD5 = 2,
		RSA_WITH_RC4_128_SHA = 4,
		RSA_EXPORT_WITH_RC2_CBC_40_MD5 = 8,
		RSA_EXPORT_WITH_DES40_CBC_SHA = 16,
		RSA_WITH_DES_CBC_SHA = 32,
		RSA_WITH_3DES_EDE_CBC_SHA = 64,
		RSA_EXPORT1024_WITH_DES_CBC_SHA = 128,
		RSA_EXPORT1024_WITH_RC4_56_SHA = 256,

		/// <summary>
		/// TLS 1.0. AES-128 CBC-mode. Based on RSA key exchange.
		/// Defined in RFC 3268.
		/// </summary>
		RSA_WITH_AES_128_CBC_SHA = 2 << 8,

		/// <summary>
		/// TLS 1.0 AES-256 CBC-mode. Based on RSA key exchange.
		/// Defined in RFC 3268.
		/// </summary>
		RSA_WITH_AES_256_CBC_SHA = 4 << 8,

		DHE_DSS_EXPORT_WITH_DES40_CBC_SHA = 8 << 8,
		DHE_DSS_WITH_DES_CBC_SHA = 16 << 8,
		DHE_DSS_WITH_3DES_EDE_CBC_SHA = 32 << 8,

		/// <summary>
		/// TLS 1.0 AES-128 CBC-mode. Ephemeral Diffie-Hellman key-exchange based on DSS signature.
		/// Defined in RFC 3268.
		/// </summary>
		DHE_DSS_WITH_AES_128_CBC_SHA = 64 << 8,

		/// <summary>
		/// TLS 1.0 AES-256 CBC-mode. Ephemeral Diffie-Hellman key-exchange based on DSS signature.
		/// Defined in RFC 3268.
		/// </summary>
		DHE_DSS_WITH_AES_256_CBC_SHA = 128 << 8,

		DHE_DSS_EXPORT1024_WITH_DES_CBC_SHA = 256 << 8,
		DHE_DSS_EXPORT1024_WITH_RC4_56_SHA = 512 << 8,
		DHE_DSS_WITH_RC4_128_SHA = 1 << 18,
		DHE_RSA_EXPORT_WITH_DES40_CBC_SHA = 2 << 18,
		DHE_RSA_WITH_DES_CBC_SHA = 4 << 18,
		DHE_RSA_WITH_3DES_EDE_CBC_SHA = 8 << 18,

		/// <summary>
		/// TLS 1.0 AES-128 CBC-mode. Ephemeral Diffie-Hellman key-exchange based on RSA.
		/// Defined in RFC 3268.
		/// </summary>
		DHE_RSA_WITH_AES_128_CBC_SHA = 16 << 18,

		/// <summary>
		/// TLS 1.0 AES-256 CBC-mode. Ephemeral Diffie-Hellman key-exchange based on RSA.
		/// Defined in RFC 3268.
		/// </summary>
		DHE_RSA_WITH_AES_256_CBC_SHA = 32 << 18,

		/// <summary>
		/// TLS 1.2 AES-128 CBC-mode. Based on RSA key exchange.
		/// Defined in RFC 5246.
		/// </summary>
		RSA_WITH_AES_128_CBC_SHA256 = 1 << 24,

		/// <summary>
		/// TLS 1.2 AES-256 CBC-mode. Based on RSA key exchange.
		/// Defined in RFC 5246.
		/// </summary>
		RSA_WITH_AES_256_CBC_SHA256 = 2 << 24,

		/// <summary>
		/// TLS 1.2 AES-128 CBC-mode. Ephemeral Diffie-Hellman key-exchange based on DSS signature.
		/// Defined in RFC 5246.
		/// </summary>
		DHE_DSS_WITH_AES_128_CBC_SHA256 = 4 << 24,

		/// <summary>
		/// TLS 1.2 AES-128 CBC-mode. Ephemeral Diffie-Hellman key-exchange based on RSA.
		/// Defined in RFC 5246.
		/// </summary>
		DHE_RSA_WITH_AES_128_CBC_SHA256 = 8 << 24,

		/// <summary>
		/// TLS 1.2 AES-256 CBC-mode. Ephemeral Diffie-Hellman key-exchange based on DSS signature.
		/// Defined in RFC 5246.
		/// </summary>
		DHE_DSS_WITH_AES_256_CBC_SHA256 = 16 << 24,

		/// <summary>
		/// TLS 1.2 AES-256 CBC-mode. Ephemeral Diffie-Hellman key-exchange based on RSA.
		/// Defined in RFC 5246.
		/// </summary>
		DHE_RSA_WITH_AES_256_CBC_SHA256 = 32 << 24,

		/// <summary>
		/// These need 1L because they lie past bit 31. Bit 56 is not used.
		/// </summary>
		DH_anon_WITH_RC4_128_MD5 = 1L << 62,
		DH_anon_WITH_3DES_EDE_CBC_SHA = 1L << 61,
		DH_anon_WITH_DES_CBC_SHA = 1L << 60,
		DH_anon_EXPORT_WITH_RC4_40_MD5 = 1L << 59,
		DH_anon_EXPORT_WITH_DES40_CBC_SHA = 1L << 58,

		/// <summary>
		/// TLS 1.2 AES-256 CBC-mode. Anonymous Diffie-Hellman key-exchange.
		/// Defined in RFC 5246.
		/// </summary>
		DH_anon_WITH_AES_256_CBC_SHA256 = 1L << 57,

		/// <summary>
		/// TLS 1.2 AES-128 CBC-mode. Anonymous Diffie-Hellman key-exchange.
		/// Defined in RFC 5246.
		/// </summary>
		DH_anon_WITH_AES_128_CBC_SHA256 = 1L << 55,

		/// <summary>
		/// TLS 1.0 AES-128 CBC-mode. Anonymous Diffie-Hellman key-exchange.
		/// Defined in RFC 3268.
		/// </summary>
		DH_anon_WITH_AES_128_CBC_SHA = 1L << 54,

		/// <summary>
		/// TLS 1.0 AES-256 CBC-mode. Anonymous Diffie-Hellman key-exchange.
		/// Defined in RFC 3268.
		/// </summary>
		DH_anon_WITH_AES_256_CBC_SHA = 1L << 53,

		/// <summary>
		/// Only 3DES and AES suites with RSA or DHE key exchange. RC4, single DES, export and
		/// anonymous suites are left out.
		/// </summary>
		Secure = RSA_WITH_3DES_EDE_CBC_SHA | RSA_WITH_AES_128_CBC_SHA | RSA_WITH_AES_256_CBC_SHA |
			DHE_DSS_WITH_3DES_EDE_CBC_SHA | DHE_DSS_WITH_AES_128_CBC_SHA | DHE_DSS_WITH_AES_256_CBC_SHA |
			DHE_RSA_WITH_3DES_EDE_CBC_SHA | DHE_RSA_WITH_AES_128_CBC_SHA | DHE_RSA_WITH_AES_256_CBC_SHA |
			RSA_WITH_AES_128_CBC_SHA256 | RSA_WITH_AES_256_CBC_SHA256 |
			DHE_DSS_WITH_AES_128_CBC_SHA256 | DHE_RSA_WITH_AES_128_CBC_SHA256 |
			DHE_DSS_WITH_AES_256_CBC_SHA256 | DHE_RSA_WITH_AES_256_CBC_SHA256,
		Anonymous = DH_anon_WITH_RC4_128_MD5 | DH_anon_WITH_3DES_EDE_CBC_SHA | DH_anon_WITH_DES_CBC_SHA |
			DH_anon_EXPORT_WITH_RC4_40_MD5 | DH_anon_EXPORT_WITH_DES40_CBC_SHA |
			DH_anon_WITH_AES_256_CBC_SHA256 | DH_anon_WITH_AES_128_CBC_SHA256 |
			DH_anon_WITH_AES_128_CBC_SHA | DH_anon_WITH_AES_256_CBC_SHA,
		/// <summary>
		/// 0x7FFFFFFF covers bits 0 to 30 only, so the anonymous suites at bits 53 to 62 are not
		/// part of All.
		/// </summary>
		All = 0x7FFFFFFF
	}

	public enum TlsCompressionMethod
	{
		None = 0
	}

	public enum TlsKeyExchangeAlgorithm
	{
		None = 0,
		RSA = 1,
		DHE_RSA = 2,
		DHE_DSS = 3,
		DH_anon = 4
	}

	public enum TlsMacAlgorithm
	{
		None = 0,
		MD5 = 1,
		SHA1 = 2,
		SHA256 = 3
	}

	public enum TlsProtocol
	{
		None = 0,
		/// <summary>
		/// These match the two version bytes sent on the wire: 768 is 0x0300 (3.0), and TLS12 771
		/// is 0x0303.
		/// </summary>
		SSL30 = 768,
		TLS10 = 769,
		TLS11 = 770,
		TLS12 = 771
	}

	/// <summary>
	/// These are bit flags that choose which versions are allowed, unlike TlsProtocol, which holds
	/// one wire value.
	/// </summary>
	[Flags]
	public enum TlsVersion
	{
		None = 0,
		SSL30 = 1,
		TLS10 = 2,
		TLS11 = 4,
		TLS12 = 8,
		/// <summary>
		/// 65535 sets all of the low 16 bits, including bits that no version uses yet.
		/// </summary>
		Any = 65535
	}

	public enum TlsConnectionEnd
	{
		None = 0,
		Server = 1,
		Client = 2
	}

	[Flags]
	public enum TlsOptions
	{
		None = 0,
		DoNotCacheSessions = 1,
		StayConnected = 2,
		Server = 4,
		DoNotInsertEmptyFragment = 256,
		SkipRollbackDetection = 512,
		SilentUnprotect = 1024,
		Reserved = 2048,
		AllowCloseWhileNegotiating = 4096,
		SilentClose = 8192
	}

	public enum TlsDebugEventSource
	{
		Unspecified,
		Sent,
		Received
	}

	public enum TlsDebugEventGroup
	{
		Info,
		HandshakeMessage,
		Alert,
		StateChange,
		CipherSpec
	}

	public enum TlsDebugLevel
	{
		None = 0,
		Important = 2,
		Detailed = 4
	}

	public delegate void TlsDebugEventHandler(object sender, TlsDebugEventArgs e);
}
