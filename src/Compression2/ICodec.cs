/*
 * Block codec contract: transform a buffer range in a given mode, and report the output size,
 * block size and current state.
 */
namespace Compression2
{
    interface ICodec
    {
        CodecState State { get; }

        void TransformBlock(byte[] buffer, int offset, int count, CodecMode mode);

        int GetOutputSize(byte[] buffer, int offset, int count);

        int GetBlockSize();
    }
}
