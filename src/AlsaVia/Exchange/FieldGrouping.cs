/*
 * GroupingBase variant adding an ItemBase field beside the inherited Item path; RangeGrouping has
 * the same shape.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class FieldGrouping : GroupingBase
    {
        public ItemBase Field;
    }
}
