/*
 * ExchangeOperation with one Enabled switch, the same shape as FlagOperation.
 */
namespace AlsaVia.Exchange
{
    internal class ToggleOperation : ExchangeOperation
    {
		public bool        Enabled;
	}
}
