/*
 * Extends ResponseBase with a string array named Names, null until assigned.
 */
namespace AlsaVia.Exchange
{
    internal class MultiValueResponse : ResponseBase
    {
        public string[] Names;
    }
}
