/*
 * Writes a PermissionEntry inside an optional wrapper element. The user-permission fields from the
 * shared UserPermissionElement come first, then ReadItems when flagged as set, then the
 * PermissionLevel value. The calendar permission writer uses the same layout under a different
 * level element name.
 */
using System.Xml;
using AlsaVia.Exchange;

namespace AlsaVia.Exchange
{
    class PermissionWriter : ElementWriter<PermissionEntry>
    {
        UserPermissionElement baseWriter;
        public PermissionWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            // The null element name makes the shared writer emit its fields directly into this
            // element.
            baseWriter = UserPermissionElement.GetOrCreate(null, xmlNamespace);
        }

        public static PermissionWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            PermissionWriter instance = NamespacedObjectRegistry.FindObject<PermissionWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new PermissionWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }
        
        public override void WriteXml(XmlWriter xmlWriter, PermissionEntry entry)
        {
            if (ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            baseWriter.WriteUserPermission(xmlWriter, entry);
            if (entry.IsReadAccessSet)
            {
                ValueWriter.WriteEnum(xmlWriter, entry.ReadAccess, "ReadItems", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // PermissionLevel is written unconditionally on every call, after the optional
            // ReadItems.
            ValueWriter.WriteEnum(xmlWriter, entry.Level, "PermissionLevel", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
