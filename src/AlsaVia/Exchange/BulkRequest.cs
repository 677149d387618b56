/*
 * Extends ResponseBase with one BulkOptions instance, null until assigned.
 */
namespace AlsaVia.Exchange
{
    internal class BulkRequest : ResponseBase
    {
        public BulkOptions Options;
    }
}
