/*
 * FreeBusyEntry2 subclass with no fields; only its type marks the entry.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class FreeEntry : FreeBusyEntry2
    {
    }
}
