/*
 * Pairs a ResponseBase with a FreeBusyView; MultiFreeBusyResponse holds an array of these.
 */
namespace AlsaVia.Exchange
{
    internal class FreeBusyResponse
    {
        public ResponseBase               Response;
        public FreeBusyView View;
    }
}
