/*
 * Session states in which Expired jumps to 4, so Closing is 5 and Invalid is 6, with 3 unnamed.
 */
namespace AlsaVia.Net
{
	internal enum TlsSessionState
	{
		New,
		Resumed,
		Renegotiating,
		Expired = 4,
		Closing,
		Invalid
	}
}
