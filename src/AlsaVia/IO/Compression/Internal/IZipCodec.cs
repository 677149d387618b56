/*
 * Codec contract driven by Status: callers feed bytes with SetInput while it needs input and drain
 * them with FetchOutput while it needs output.
 */
namespace AlsaVia.IO.Compression.Internal
{
    internal interface IZipCodec
    {
        CompressorCodecStatus Status { get; }
        void SetInput(byte[] inBuf, int offset, int count, CompressorFlushMode flush);
        int FetchOutput(byte[] outBuf, int offset, int count);
        int Reset();
    }
}
