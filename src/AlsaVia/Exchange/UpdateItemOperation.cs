/*
 * ItemOperation subclass adding nothing to the inherited Target and Payload.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class UpdateItemOperation : ItemOperation
    {
    }
}
