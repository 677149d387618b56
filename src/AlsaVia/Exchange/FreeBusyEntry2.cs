/*
 * Abstract, empty root for BusyEntry, FreeEntry, TentativeEntry and TimeSlotRange;
 * SuggestionDay.Slots stores these.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal abstract class FreeBusyEntry2
    {
    }
}
