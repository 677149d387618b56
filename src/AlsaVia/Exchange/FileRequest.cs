/*
 * Extends ResponseBase with one EmailAddress held in a field named File.
 */
namespace AlsaVia.Exchange
{
    internal class FileRequest : ResponseBase
    {
        public EmailAddress File;
    }
}
