/*
 * Wraps one untyped object as content; ItemOperation.Payload holds one of these.
 */
namespace AlsaVia.Exchange
{
    internal class PayloadHolder
	{
        public object Content;
    }
}
