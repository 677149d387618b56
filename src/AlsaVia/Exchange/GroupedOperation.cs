/*
 * Operation with name and label strings and a UMCDRGroupByType value.
 */
namespace AlsaVia.Exchange
{
    internal class GroupedOperation : ExchangeOperation
    {
		public string      Name;
		public string      Label;
        public UMCDRGroupByType GroupBy;
    }
}
