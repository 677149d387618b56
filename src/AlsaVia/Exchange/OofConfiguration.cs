/*
 * Out-of-office setup: a state, an external audience, a time window, and separate internal and
 * external OofMessage texts.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class OofConfiguration
    {
        public OofState                     State;
        public ExternalAudience ExternalAudience;
        public TimeWindow           Window;
        public OofMessage           InternalMessage;
        public OofMessage           ExternalMessage;
    }
}
