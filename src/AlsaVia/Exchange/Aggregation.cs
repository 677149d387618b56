/*
 * Pairs a property path with the aggregate function applied to it; AggregateGroupBy embeds one.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class Aggregation
    {
        public PropertyPath   Field;
        public AggregateType Function;
    }
}
