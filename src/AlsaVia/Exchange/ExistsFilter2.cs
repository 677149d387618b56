/*
 * FilterBase2 subclass with no fields of its own; it carries only the inherited Item path.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class ExistsFilter2 : FilterBase2
    {
	}
}
