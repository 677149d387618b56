/*
 * Contract for a transform that is fed byte ranges with flags and then drained through Read and
 * Available.
 */
namespace AlsaVia.Net.Transforms
{
    internal interface IBufferTransform
    {
        OutputKind Kind { get; }

        void Transform(byte[] buffer, int offset, int count, TransformFlags flags);

        int Read(byte[] buffer, int offset, int count);

        int Available();
    }
}
