/*
 * RangeBase variant bounded by From and To strings; nothing here compares them.
 */
namespace AlsaVia.Exchange
{
    internal class TextRange : RangeBase
    {
		public string From;
		public string To;
    }
}
