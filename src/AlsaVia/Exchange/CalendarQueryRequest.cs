/*
 * Extends ResponseBase with one CalendarQuery, null until assigned.
 */
namespace AlsaVia.Exchange
{
    internal class CalendarQueryRequest : ResponseBase
    {
        public CalendarQuery Query;
    }
}
