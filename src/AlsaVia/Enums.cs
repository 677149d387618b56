/*
 * Declares internal enums for off, partial or full reading and for text or binary writing modes.
 */
namespace AlsaVia
{
    internal enum ReadMode
    {
        Off,
        Partial,
        Full
    }

    internal enum WriteMode
    {
        Off,
        Text,
        Binary,
        Both
    }
}
