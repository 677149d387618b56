/*
 * Zone name with BiasMinutes and DaylightBias values, both ints starting at 0.
 */
namespace AlsaVia.Exchange
{
    internal class ZoneOffset
    {
		public string ZoneName;
		public int            BiasMinutes;
		public int            DaylightBias;
    }
}
