/*
 * FreeBusyEntry2 variant recording a LegacyFreeBusyType status, unlike FreeEntry and
 * TentativeEntry, which carry no fields.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class BusyEntry : FreeBusyEntry2
    {
        public LegacyFreeBusyType Status;
    }
}
