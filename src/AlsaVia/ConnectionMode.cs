/*
 * Three connection modes, numbered 0 to 2.
 */
namespace AlsaVia
{
    internal enum ConnectionMode
    {
        Idle = 0,
        Active = 1,
        Passive = 2,
    }
}
