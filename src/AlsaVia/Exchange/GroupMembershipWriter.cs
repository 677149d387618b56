/*
 * Serializes a ContactAddressInfo into group-membership child elements. It writes a Group handle
 * from Secondary and a User info from Primary, then values gated by flags, then a final JoinedBy
 * string. Each boolean member decides whether a different member's value is written. The two
 * directory-object serializers are fetched on each use, and the writer itself is shared through
 * NamespacedObjectRegistry.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class GroupMembershipWriter : ElementWriter<ContactAddressInfo>
    {
        /// <summary>
        /// These fields are reassigned every time the matching member is non-null and are not read
        /// anywhere else.
        /// </summary>
        private ExternalDirectoryObjectHandleSerializer externalDirectoryObjectHandleSerializer;
        private ExternalDirectoryObjectInfoSerializer externalDirectoryObjectInfoSerializer;
        public GroupMembershipWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
        }

        /// <summary>
        /// Returns the registry entry for namespace + "/" + elementName, creating and registering
        /// one only on a miss.
        /// </summary>
        public static GroupMembershipWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            GroupMembershipWriter groupMembershipWriter = NamespacedObjectRegistry.FindObject<GroupMembershipWriter>(xmlNamespace + "/" + elementName);
            if (groupMembershipWriter == null)
            {
                groupMembershipWriter = new GroupMembershipWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(groupMembershipWriter);
            }
            return groupMembershipWriter;
        }

        public override void WriteContent(XmlWriter xmlWriter, ContactAddressInfo groupMember)
        {
            if (this.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // Secondary is written as Group and Primary as User, in that order, and each only when
            // it is non-null.
            if (groupMember.Secondary != null)
            {
                this.externalDirectoryObjectHandleSerializer = ExternalDirectoryObjectHandleSerializer.GetOrCreate("Group", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.externalDirectoryObjectHandleSerializer.WriteXml(xmlWriter, groupMember.Secondary);
            }
            if (groupMember.Primary != null)
            {
                this.externalDirectoryObjectInfoSerializer = ExternalDirectoryObjectInfoSerializer.GetOrCreate("User", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.externalDirectoryObjectInfoSerializer.WriteXml(xmlWriter, groupMember.Primary);
            }
            // IsVerified gates the IsMember element, but the value written is IsDefault. For
            // example, IsVerified=true with IsDefault=false writes IsMember as false, while
            // IsVerified=false writes nothing.
            if (groupMember.IsVerified)
            {
                ValueWriter.PutBoolean(xmlWriter, groupMember.IsDefault, "IsMember", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // IsPublic gates JoinDate, whose value comes from LastUsed. IsFavorite gates IsPin in
            // the same way, using IsHidden as the value.
            if (groupMember.IsPublic)
            {
                ValueWriter.PutDateTime(xmlWriter, groupMember.LastUsed, "JoinDate", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (groupMember.IsFavorite)
            {
                ValueWriter.PutBoolean(xmlWriter, groupMember.IsHidden, "IsPin", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // JoinedBy has no guard here, so any handling of a null Notes lies in
            // ValueWriter.PutString.
            ValueWriter.PutString(xmlWriter, groupMember.Notes, "JoinedBy", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (this.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
