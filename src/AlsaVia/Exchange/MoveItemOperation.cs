/*
 * ItemOperation subclass with no fields of its own; Target and Payload are inherited.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class MoveItemOperation : ItemOperation
    {
    }
}
