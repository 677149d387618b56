/*
 * Byte-sized message codes in which several names share a value: ChangeCipherSpecLegacy equals
 * ChangeCipherSpec (30), AlertLegacy equals Alert (31), and Message60 through Message60D all equal
 * 60.
 */
namespace AlsaVia.Net
{
	internal enum TlsMessageType : byte
	{
		ClientHello = 1,
		ServerHello,
		HelloVerify,
		SessionTicket,
		KeyUpdate,
		HelloRetry,
		Certificate = 20,
		CertificateVerify,
		ChangeCipherSpec = 30,
		Alert,
		ChangeCipherSpecLegacy = 30,
		AlertLegacy,
		/// <summary>
		/// Counts on from AlertLegacy, so this is 32, ApplicationData is 33 and Heartbeat is 34.
		/// </summary>
		Handshake,
		ApplicationData,
		Heartbeat,
		Message50 = 50,
		Message51,
		Message52,
		Message53,
		Message60 = 60,
		Message60B = 60,
		Message60C = 60,
		Message61 = 61,
		Message60D = 60,
		Message61B = 61,
		Message63 = 63,
		Message64,
		Message65,
		Message66,
		Message80 = 80,
		Message81,
		Message82,
		Message90 = 90,
		Message91,
		Message92,
		Message93,
		Message94,
		Message95,
		Message96,
		Message97,
		Message98,
		Message99,
		Message100 = 100
	}
}
