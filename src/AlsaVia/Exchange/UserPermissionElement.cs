/*
 * Serializes one permission entry to XML: an optional wrapper element, then the user identity,
 * which is passed to DelegateUserIdSerializer, then boolean and enum settings written through
 * ValueWriter. Each setting is guarded by its matching Specified flag, so an unset value is left
 * out entirely rather than written as false or as a default enum. Instances are shared through
 * NamespacedObjectRegistry and fetched with GetOrCreate.
 */
namespace AlsaVia.Exchange
{
    using System.Xml;

    internal class UserPermissionElement : ElementSerializerBase
    {
        /// <summary>
        /// Reassigned from the registry on each write that has a UserId, so it carries nothing
        /// between calls.
        /// </summary>
        private DelegateUserIdSerializer userIdSerializer;

        public UserPermissionElement(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
        }

        /// <summary>
        /// Builds the lookup key as namespace + "/" + element name. On a miss, it constructs the
        /// element and registers it.
        /// </summary>
        public static UserPermissionElement GetOrCreate(string elementName, string xmlNamespace)
        {
            UserPermissionElement element = NamespacedObjectRegistry.FindObject<UserPermissionElement>(xmlNamespace + "/" + elementName);
            if (element == null)
            {
                element = new UserPermissionElement(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(element);
            }
            return element;
        }

        /// <summary>
        /// Output order is fixed: UserId, then the five booleans, then EditItems and DeleteItems. A
        /// permission with no UserId and no flags set yields only an empty wrapper, or nothing at
        /// all when ElementName is null.
        /// </summary>
        public void WriteUserPermission(XmlWriter writer, PermissionBase permission)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            if (permission.UserId != null)
            {
                this.userIdSerializer = DelegateUserIdSerializer.GetOrCreate("UserId", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.userIdSerializer.WriteXml(writer, permission.UserId);
            }
            // If CanCreateItems is false and CanCreateItemsSpecified is true, the element is
            // written with false. If the flag is false, nothing is written, whatever the value.
            if (permission.CanCreateItemsSpecified)
            {
                ValueWriter.WriteBoolean(writer, permission.CanCreateItems, "CanCreateItems", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (permission.CanCreateSubFoldersSpecified)
            {
                ValueWriter.WriteBoolean(writer, permission.CanCreateSubFolders, "CanCreateSubFolders", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (permission.IsFolderOwnerSpecified)
            {
                ValueWriter.WriteBoolean(writer, permission.IsFolderOwner, "IsFolderOwner", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (permission.IsFolderVisibleSpecified)
            {
                ValueWriter.WriteBoolean(writer, permission.IsFolderVisible, "IsFolderVisible", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (permission.IsFolderContactSpecified)
            {
                ValueWriter.WriteBoolean(writer, permission.IsFolderContact, "IsFolderContact", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // Enum settings follow the same rule: the Specified flag, not the enum value, decides
            // whether the element appears.
            if (permission.EditItemsSpecified)
            {
                ValueWriter.WriteEnum(writer, permission.EditItems, "EditItems", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (permission.DeleteItemsSpecified)
            {
                ValueWriter.WriteEnum(writer, permission.DeleteItems, "DeleteItems", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // Closes the wrapper under the same null check used to open it, so start and end
            // elements stay paired.
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
}
