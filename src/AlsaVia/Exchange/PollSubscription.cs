/*
 * SubscriptionBase variant adding an int frequency that defaults to 0 and is not range-checked
 * here.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class PollSubscription : SubscriptionBase
    {
        public int Frequency;
    }
}
