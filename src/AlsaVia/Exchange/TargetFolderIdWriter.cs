/*
 * Writes a folder target from an AddressList2. It writes an optional wrapper, then one identifier
 * child chosen by the exact runtime type of the Addresses value. A DistinguishedFolderIdentity
 * becomes DistinguishedFolderId, a FolderNameIdentity becomes AddressListId, and an AliasEntry
 * becomes FolderId. Each serializer is fetched from a cache keyed by element name and namespace.
 */
using System.Xml;
using System.Xml.Serialization;
namespace AlsaVia.Exchange
{
    internal class TargetFolderIdWriter : ElementWriter<AddressList2>
    {
        /// <summary>
        /// Each serializer field is assigned only in the branch that uses it.
        /// </summary>
        private DistinguishedFolderIdSerializer distinguishedFolderIdSerializer;
        private FolderIdentitySerializer folderIdentitySerializer;
        private ItemIdentitySerializer itemIdentitySerializer;

        public TargetFolderIdWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
        }

        public static TargetFolderIdWriter Create(string elementName, string xmlNamespace)
        {
            // The key is the namespace, a slash and the element name. For example, "CopyToFolder"
            // and "MoveToFolder" requests in the same namespace get two separate writers.
            TargetFolderIdWriter instance = NamespacedObjectRegistry.FindObject<TargetFolderIdWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new TargetFolderIdWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        /// <summary>
        /// Writes at most one folder identifier, chosen by the runtime type of Addresses.
        /// </summary>
        public override void WriteXml(XmlWriter writer, AddressList2 target)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // When Addresses is null, only the wrapper is written, if a name was given.
            if (target.Addresses != null)
            {
                // The exact type match skips subclasses, so a derived type writes nothing inside
                // the element.
                if (target.Addresses.GetType() == typeof(DistinguishedFolderIdentity))
                {
                    // DistinguishedFolderIdentity maps to the DistinguishedFolderId element.
                    this.distinguishedFolderIdSerializer = DistinguishedFolderIdSerializer.GetOrCreate("DistinguishedFolderId", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.distinguishedFolderIdSerializer.WriteXml(writer, (DistinguishedFolderIdentity)target.Addresses);
                }
                // The three checks are independent ifs, and at most one can match because each
                // compares the exact type.
                if (target.Addresses.GetType() == typeof(FolderNameIdentity))
                {
                    // FolderNameIdentity maps to an AddressListId element.
                    this.folderIdentitySerializer = FolderIdentitySerializer.GetOrCreate("AddressListId", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.folderIdentitySerializer.WriteXml(writer, (FolderNameIdentity)target.Addresses);
                }
                if (target.Addresses.GetType() == typeof(AliasEntry))
                {
                    // AliasEntry maps to a FolderId element.
                    this.itemIdentitySerializer = ItemIdentitySerializer.GetOrCreate("FolderId", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.itemIdentitySerializer.WriteXml(writer, (AliasEntry)target.Addresses);
                }
            }
            // Closes the wrapper only when the name was non-null.
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
}
