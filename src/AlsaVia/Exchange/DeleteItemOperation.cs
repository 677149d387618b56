/*
 * ItemOperation subclass adding nothing; it differs from its copy, move and update siblings only
 * by type.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class DeleteItemOperation : ItemOperation
    {
    }
}
