/*
 * Adds no members to ItemOperation; its Target and Payload fields are inherited.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class CopyItemOperation : ItemOperation
    {
    }
}
