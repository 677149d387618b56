/*
 * Extends ResponseBase with one ConnectionState, null until assigned.
 */
namespace AlsaVia.Exchange
{
	internal class ConnectionStateResponse : ResponseBase
    {
        public ConnectionState State;
    }
}
