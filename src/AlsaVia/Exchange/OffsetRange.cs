/*
 * RangeBase variant with a start and a count, ints that no code here checks for negatives.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class OffsetRange : RangeBase
    {
        public int Start;
        public int Count;
    }
}
