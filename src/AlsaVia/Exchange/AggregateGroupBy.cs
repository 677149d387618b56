/*
 * Grouping variant that adds a field path and an Aggregation to the sort direction inherited from
 * GroupByBase.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class AggregateGroupBy : GroupByBase
    {
        public PropertyPath   Field;
        public Aggregation Aggregation;
    }
}
