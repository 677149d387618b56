/*
 * Phases in declaration order, from Start (0) to Complete (3).
 */
namespace AlsaVia.Net
{
	internal enum TlsProtocolPhase
	{
		Start,
		Negotiate,
		Exchange,
		Complete
	}
}
