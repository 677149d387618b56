/*
 * ExchangeOperation with one Enabled switch; ToggleOperation has the identical shape.
 */
namespace AlsaVia.Exchange
{
    internal class FlagOperation : ExchangeOperation
    {
		public bool                 Enabled;
	}
}
