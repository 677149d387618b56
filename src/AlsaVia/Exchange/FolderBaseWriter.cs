/*
 * Serializes a folder object into XML: an optional wrapper element, then a fixed sequence of child
 * elements, each written only when its source value is present. Nested parts such as identities,
 * extended properties, managed-folder data, rights and tags are passed to other serializers
 * obtained from their GetOrCreate or GetCached factories. Scalar values go through ValueWriter.
 * Instances are shared through NamespacedObjectRegistry, keyed by namespace and element name, so
 * callers normally obtain one through GetOrCreate.
 */
namespace AlsaVia.Exchange
{
    using System;
    using System.Xml;

    internal class FolderBaseWriter : ElementSerializerBase
    {
        /// <summary>
        /// Holds whichever identity serializer was fetched most recently. It is reassigned right
        /// before each use, so nothing written depends on its earlier value.
        /// </summary>
        private ItemIdentitySerializer itemIdentitySerializer;
        private ExtendedPropertySerializer extendedPropertySerializer;
        private ManagedFolderInfoWriter managedFolderInfoWriter;
        private FolderPermissionWriter folderPermissionWriter;
        private ExplicitValueWriter explicitValueWriter;

        public FolderBaseWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
        }

        /// <summary>
        /// Looks up an instance under the key namespace + "/" + element name, so "ns" and "Folder"
        /// give "ns/Folder". If no instance is found, it builds one and registers it so later
        /// lookups with the same pair can reuse it.
        /// </summary>
        public static FolderBaseWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            FolderBaseWriter writer = NamespacedObjectRegistry.FindObject<FolderBaseWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new FolderBaseWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }

        /// <summary>
        /// Children are written in the order of the statements below, so reordering them changes
        /// the order of elements in the output.
        /// </summary>
        public void WriteFolder(XmlWriter writer, FolderPermissionBase folder)
        {
            // When ElementName is null, only the children are written, with no wrapper. The same
            // check before WriteEndElement keeps start and end elements paired.
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            if (folder.Owner != null)
            {
                // Owner and Delegate use the same serializer type but are written under different
                // element names, FolderId and ParentFolderId.
                this.itemIdentitySerializer = ItemIdentitySerializer.GetOrCreate("FolderId", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.itemIdentitySerializer.WriteXml(writer, folder.Owner);
            }
            if (folder.Delegate != null)
            {
                this.itemIdentitySerializer = ItemIdentitySerializer.GetOrCreate("ParentFolderId", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.itemIdentitySerializer.WriteXml(writer, folder.Delegate);
            }
            // Name is written under FolderClass and Id under DisplayName. Each value is passed
            // through as is, so how a null is written is decided by
            // ValueWriter.WriteNullableString.
            ValueWriter.WriteNullableString(writer, folder.Name, "FolderClass", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteNullableString(writer, folder.Id, "DisplayName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // The IsMinimumSet and IsMaximumSet flags decide whether the ints are written. A count
            // of 0 is still emitted when its flag is true and is skipped when the flag is false.
            if (folder.IsMinimumSet)
            {
                ValueWriter.WriteInt(writer, folder.Minimum, "TotalCount", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (folder.IsMaximumSet)
            {
                ValueWriter.WriteInt(writer, folder.Maximum, "ChildFolderCount", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (folder.Flags != null)
            {
                foreach (RuleCondition condition in folder.Flags)
                {
                    // The type check is an exact comparison, so elements whose runtime type is a
                    // subclass of RuleCondition are not written.
                    if (condition.GetType() == typeof(RuleCondition))
                    {
                        this.extendedPropertySerializer = ExtendedPropertySerializer.GetCached("ExtendedProperty", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.extendedPropertySerializer.WriteXml(writer, condition);
                    }
                }
            }
            if (folder.Folder != null)
            {
                this.managedFolderInfoWriter = ManagedFolderInfoWriter.GetOrCreate("ManagedFolderInformation", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.managedFolderInfoWriter.WriteXml(writer, folder.Folder);
            }
            if (folder.Range != null)
            {
                this.folderPermissionWriter = FolderPermissionWriter.GetOrCreate("EffectiveRights", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.folderPermissionWriter.WriteXml(writer, folder.Range);
            }
            // DistinguishedFolder is written only when IsDistinguishedSet is true, whatever its
            // enum value.
            if (folder.IsDistinguishedSet)
            {
                ValueWriter.WriteEnum(writer, folder.DistinguishedFolder, "DistinguishedFolderId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // StartChange and EndChange use the same writer type but are emitted as PolicyTag and
            // ArchiveTag respectively.
            if (folder.StartChange != null)
            {
                this.explicitValueWriter = ExplicitValueWriter.GetOrCreate("PolicyTag", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.explicitValueWriter.WriteXml(writer, folder.StartChange);
            }
            if (folder.EndChange != null)
            {
                this.explicitValueWriter = ExplicitValueWriter.GetOrCreate("ArchiveTag", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.explicitValueWriter.WriteXml(writer, folder.EndChange);
            }
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
}
