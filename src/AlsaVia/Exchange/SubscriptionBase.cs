/*
 * Abstract subscription root with folder ids, event types, a URL and active and secure switches;
 * PollSubscription and PushSubscription extend it.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal abstract class SubscriptionBase
    {
        public FolderIdentity[]       Folders;
        public NotificationEventTypeType[] EventTypes;
		public string          Url;
		public bool            IsActive;
		public bool            IsSecure;
    }
}
