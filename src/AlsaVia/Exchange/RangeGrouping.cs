/*
 * GroupingBase variant adding an ItemBase field, the same shape as FieldGrouping.
 */
namespace AlsaVia.Exchange
{
    internal class RangeGrouping : GroupingBase
    {
        public ItemBase Field;
    }
}
