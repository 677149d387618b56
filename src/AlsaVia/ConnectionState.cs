/*
 * Four connection states, numbered zero to three from Closed to Faulted.
 */
namespace AlsaVia
{
    internal enum ConnectionState
    {
        Closed = 0,
        Opening = 1,
        Open = 2,
        Faulted = 3
    }
}
