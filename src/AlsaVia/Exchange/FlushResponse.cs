/*
 * ResponseBase subclass with no fields of its own; only its type separates it from its siblings.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
	internal class FlushResponse : ResponseBase
    {
    }
}
