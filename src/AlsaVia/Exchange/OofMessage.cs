/*
 * Subject and body strings; OofConfiguration holds two of these and OofSettings one.
 */
namespace AlsaVia.Exchange
{
    internal class OofMessage
    {
		public string Subject;
		public string Body;
    }
}
