/*
 * Three listener states, numbered zero to two from Idle to Stopped.
 */
namespace AlsaVia
{
    internal enum ListenerState
    {
        Idle = 0,
        Listening = 1,
        Stopped = 2
    }
}
