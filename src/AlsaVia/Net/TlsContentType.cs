/*
 * Byte-sized content types that count up from 20, so ApplicationDataType is 23.
 */
namespace AlsaVia.Net
{
	internal enum TlsContentType : byte
	{
		ChangeCipherSpecType = 20,
		AlertType,
		HandshakeType,
		ApplicationDataType
	}
}
