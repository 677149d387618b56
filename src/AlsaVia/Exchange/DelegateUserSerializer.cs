/*
 * Writes a DelegateUser. An optional UserId child and an optional DelegatePermissions child are
 * each handed to their own cached serializer in the types namespace, and two optional boolean
 * children follow, gated by flags on the DelegateUser. A null UserId or Permissions just leaves
 * that child out. The nested writers are fetched under fixed element names, so their registry keys
 * stay apart from instances made for other names.
 */
using System.Xml;
using System.Xml.Serialization;
namespace AlsaVia.Exchange 
{
	internal class DelegateUserSerializer : ElementWriter<DelegateUser> 
	{
		private DelegateUserIdSerializer delegateUserIdSerializer_;
		private DelegatePermissionsSerializer delegatePermissionsSerializer_;

		public DelegateUserSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) 
		{
		}

		public static DelegateUserSerializer GetOrCreate(string elementName, string xmlNamespace)  
		{
			DelegateUserSerializer serializer = NamespacedObjectRegistry.FindObject<DelegateUserSerializer>(xmlNamespace + "/" + elementName);
			if (serializer == null) 
			{
				serializer = new DelegateUserSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}

		public override void WriteXml(XmlWriter writer, DelegateUser delegateUser) 
		{
			// With a null ElementName no wrapper is written and the children go straight into the
			// caller's open element.
			if (ElementName != null) 
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			//UserId
			if (delegateUser.UserId != null) 
			{
				// Fetched on each write under the fixed name "UserId"; the field only keeps the
				// last instance returned.
				delegateUserIdSerializer_ = DelegateUserIdSerializer.GetOrCreate("UserId", "http://schemas.microsoft.com/exchange/services/2006/types");
				delegateUserIdSerializer_.WriteXml(writer, delegateUser.UserId);
			}
			//DelegatePermissions
			if (delegateUser.Permissions != null) 
			{
				// Fetched under "DelegatePermissions"; that serializer omits any level whose flag
				// is unset.
				delegatePermissionsSerializer_ = DelegatePermissionsSerializer.GetOrCreate("DelegatePermissions", "http://schemas.microsoft.com/exchange/services/2006/types");
				delegatePermissionsSerializer_.WriteXml(writer, delegateUser.Permissions);
			}
			//ReceiveCopiesOfMeetingMessages
			if (delegateUser.IsViewPrivate) 
			{
				ValueWriter.WriteBool(writer, delegateUser.ReceivesCopies, "ReceiveCopiesOfMeetingMessages", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			//ViewPrivateItems
			if (delegateUser.IsDelegate) 
			{
				ValueWriter.WriteBool(writer, delegateUser.IsCopyOnMeeting, "ViewPrivateItems", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (ElementName != null) 
			{
				writer.WriteEndElement();
			}
		}
	}
}
