/*
 * Abstract root holding one property path; FilterBase2 and GroupingBase inherit it.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal abstract class ItemReference3
    {
        public PropertyPath Item;
    }
}
