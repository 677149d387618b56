/*
 * ActionBase subclass with no fields of its own, so an instance carries only its type.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class EmptyAction : ActionBase
    {
    }
}
