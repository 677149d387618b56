/*
 * GroupByBase variant adding a StandardGroupByType kind to the inherited direction.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class StandardGroupBy : GroupByBase
    {
        public StandardGroupByType Kind;
    }
}
