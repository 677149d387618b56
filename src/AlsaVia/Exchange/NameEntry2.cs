/*
 * Maps an alias string to a target string; several request and response types hold arrays of
 * these.
 */
namespace AlsaVia.Exchange
{
    internal class NameEntry2
    {
		public string Alias;
		public string Target;
    }
}
