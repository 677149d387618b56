/*
 * Folder ids and event types like SubscriptionBase, plus two include switches, though it does not
 * derive from that base.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class SubscriptionRequest
    {
        public FolderIdentity[] Folders;
        public NotificationEventTypeType[] EventTypes;
		public bool                    IncludeDeleted;
		public bool                    IncludeModified;
    }
}
