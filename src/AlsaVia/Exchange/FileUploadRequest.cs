/*
 * Extends ResponseBase with an owner address and a content byte array; RawContent has the same two
 * fields.
 */
namespace AlsaVia.Exchange
{
	internal class FileUploadRequest : ResponseBase
	{
        public EmailAddress Owner;
        public byte[] Content;
    }
}
