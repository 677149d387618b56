/*
 * Pairs an owner address with a content byte array, both null until assigned.
 */
namespace AlsaVia.Exchange
{
    internal class RawContent
    {
        public EmailAddress Owner;
        public byte[]     Content;
    }
}
