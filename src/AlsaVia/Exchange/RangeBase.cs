/*
 * Abstract range root with an offset and an inclusive switch; DateRange, OffsetRange, TextRange
 * and the index ranges extend it.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal abstract class RangeBase
    {
		public int  Offset;
		public bool IsInclusive;
    }
}
