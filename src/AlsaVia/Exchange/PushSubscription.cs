/*
 * SubscriptionBase variant adding a retry count and callback token and URL strings beside the base
 * class's own Url.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class PushSubscription : SubscriptionBase
    {
		public int    RetryCount;
		public string CallbackToken;
		public string CallbackUrl;
    }
}
