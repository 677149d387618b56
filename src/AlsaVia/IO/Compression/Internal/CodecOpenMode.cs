/*
 * Direction a codec is opened for: reading, writing, or a reserved third value.
 */
namespace AlsaVia.IO.Compression.Internal
{
    internal enum CodecOpenMode
    {
        Read,
        Write,
        Reserved,
    }
}
