/*
 * Writes a FolderPermissionData as a fixed sequence of Boolean elements in the Exchange types
 * namespace. CreateAssociated, CreateContents, CreateHierarchy, Delete, Modify and Read are
 * written on every call, and ViewPrivateItems follows only when the data reports having that
 * value. The writer holds no state and is cached per namespace and element name.
 */
#region Using directives

using System.Xml;

#endregion

namespace AlsaVia.Exchange
{
    internal class FolderPermissionWriter : ElementWriter<FolderPermissionData>
    {
        public FolderPermissionWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
        }

        #region Online member(s)

        public static FolderPermissionWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            FolderPermissionWriter writer = NamespacedObjectRegistry.FindObject<FolderPermissionWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new FolderPermissionWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }

        #endregion

        #region Instance method(s)

        public override void WriteXml(XmlWriter writer, FolderPermissionData permission)
        {
            if (ElementName != null)
            {
                // Omitted for a null ElementName, in which case the Boolean elements go straight
                // into the caller's open element.
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // The six flags are written even when false, in this order; reordering these calls
            // reorders the child elements.
            ValueWriter.WriteBoolean(writer, permission.CanCreateAssociated, "CreateAssociated", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteBoolean(writer, permission.CanCreateContents, "CreateContents", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteBoolean(writer, permission.CanCreateHierarchy, "CreateHierarchy", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteBoolean(writer, permission.CanDelete, "Delete", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteBoolean(writer, permission.CanModify, "Modify", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteBoolean(writer, permission.CanRead, "Read", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // HasViewPrivateItems decides whether the element appears and CanViewPrivateItems
            // gives its value: Has false omits it even if Can is true, while Has true with Can
            // false writes a false element.
            if (permission.HasViewPrivateItems)
            {
                ValueWriter.WriteBoolean(writer, permission.CanViewPrivateItems, "ViewPrivateItems", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }

        #endregion
    }
}
