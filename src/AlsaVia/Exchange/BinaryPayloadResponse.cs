/*
 * Extends ResponseBase with a single byte array, null until a caller assigns it.
 */
namespace AlsaVia.Exchange
{
    internal class BinaryPayloadResponse : ResponseBase
    {
        public byte[] Data;
    }
}
