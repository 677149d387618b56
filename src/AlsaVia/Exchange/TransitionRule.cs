/*
 * Year, name, short month and day, and start and end strings; none of them is range-checked.
 */
namespace AlsaVia.Exchange
{
    internal class TransitionRule
    { 
		public int      Year;
		public string   Name;
		public short Month;
		public short Day;
		public string   Start;
		public string   End;
	}
}
