/*
 * Writes a ManagedFolderInfo as a sequence of optional child elements in a fixed order. Boolean
 * and integer members are emitted only when their matching set flag is true, which lets an unset
 * value be told apart from false or zero. The string members ManagedFolderId, Comment and HomePage
 * are passed to ValueWriter on every call.
 */
using System.Xml;
using AlsaVia.Exchange;

namespace AlsaVia.Exchange
{
    class ManagedFolderInfoWriter : ElementWriter<ManagedFolderInfo>
    {
        public ManagedFolderInfoWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
        }

        public static ManagedFolderInfoWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            ManagedFolderInfoWriter instance = NamespacedObjectRegistry.FindObject<ManagedFolderInfoWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new ManagedFolderInfoWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }
        
        public override void WriteXml(XmlWriter xmlWriter, ManagedFolderInfo folderInfo)
        {
            if (ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // The order of these calls fixes the element order in the output: the five booleans,
            // then ManagedFolderId and Comment, then the two integers, then HomePage. Reordering
            // these calls changes the emitted document.
            if (folderInfo.IsCanDeleteSet)
            {
                ValueWriter.WriteBoolean(xmlWriter, folderInfo.CanDelete, "CanDelete", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (folderInfo.IsCanRenameOrMoveSet)
            {
                ValueWriter.WriteBoolean(xmlWriter, folderInfo.CanRenameOrMove, "CanRenameOrMove", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (folderInfo.IsMustDisplayCommentSet)
            {
                ValueWriter.WriteBoolean(xmlWriter, folderInfo.MustDisplayComment, "MustDisplayComment", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (folderInfo.IsHasQuotaSet)
            {
                // With IsHasQuotaSet true and HasQuota false, a HasQuota element is still written.
                // With the flag false, nothing is written whatever the value.
                ValueWriter.WriteBoolean(xmlWriter, folderInfo.HasQuota, "HasQuota", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (folderInfo.IsManagedFoldersRootSet)
            {
                ValueWriter.WriteBoolean(xmlWriter, folderInfo.IsManagedFoldersRoot, "IsManagedFoldersRoot", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // The three strings are handed to ValueWriter here with no set flag and no null check
            // of their own.
            ValueWriter.WriteString(xmlWriter, folderInfo.ManagedFolderId, "ManagedFolderId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteString(xmlWriter, folderInfo.Comment, "Comment", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // A quota of 0 with IsStorageQuotaSet true is still written. The same value with the
            // flag false produces no StorageQuota element.
            if (folderInfo.IsStorageQuotaSet)
            {
                ValueWriter.WriteInt32(xmlWriter, folderInfo.StorageQuota, "StorageQuota", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (folderInfo.IsFolderSizeSet)
            {
                ValueWriter.WriteInt32(xmlWriter, folderInfo.FolderSize, "FolderSize", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            ValueWriter.WriteString(xmlWriter, folderInfo.HomePage, "HomePage", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // The wrapper is closed only if it was opened, matching the earlier start call.
            if (ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
