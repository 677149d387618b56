/*
 * ActionBase variant carrying name and value strings.
 */
namespace AlsaVia.Exchange
{
    internal class NamedAction : ActionBase
    {
		public string Name;
		public string Value;
    }
}
