/*
 * Pairs a property path with a sort direction.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class SortOrder
    {
        public PropertyPath      Field;
        public SortDirectionType Direction;
    }
}
