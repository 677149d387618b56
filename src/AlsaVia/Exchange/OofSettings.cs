/*
 * Pairs one internal OofMessage with a TimeWindow; OofConfiguration adds state, audience and an
 * external message.
 */
namespace AlsaVia.Exchange
{
    internal class OofSettings
    {
        public OofMessage InternalMessage;
        public TimeWindow Window;
    }
}
