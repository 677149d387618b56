/*
 * RangeBase variant adding an index and a base point to the inherited offset and inclusive switch.
 */
using System;
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class IndexRange : RangeBase
    {
        public int                  Index;
        public IndexBasePointType BasePoint;
    }
}
