/*
 * Writes a PermissionSet as two optional lists. The first is a Permissions element holding one
 * Permission element per entry, written by PermissionWriter. The second is an UnknownEntries
 * element holding one UnknownEntry string per name.
 */
using System.Xml;
using AlsaVia.Exchange;

namespace AlsaVia.Exchange
{
    class PermissionSetWriter2 : ElementWriter<PermissionSet>
    {
        PermissionWriter permissionWriter;
        public PermissionSetWriter2(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
        }

        public static PermissionSetWriter2 GetOrCreate(string elementName, string xmlNamespace)
        {
            PermissionSetWriter2 instance = NamespacedObjectRegistry.FindObject<PermissionSetWriter2>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new PermissionSetWriter2(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }
        
        public override void WriteXml(XmlWriter xmlWriter, PermissionSet permissionSet)
        {
            if (ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // A null Permissions collection omits the whole Permissions element, while an empty
            // one still writes an empty Permissions element.
            if (permissionSet.Permissions != null)
            {
                // The list element uses the fixed "t" prefix rather than a prefix looked up
                // through XmlNamespaceRegistry as the outer element does.
                xmlWriter.WriteStartElement("t", "Permissions", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (var item in permissionSet.Permissions)
                {
                    // The cached writer is fetched on each iteration. Every lookup with these
                    // arguments returns the same instance, so the field simply holds it.
                    permissionWriter = PermissionWriter.GetOrCreate("Permission", "http://schemas.microsoft.com/exchange/services/2006/types");
                    permissionWriter.WriteXml(xmlWriter, item);
                }
                xmlWriter.WriteEndElement();
            }
            // Names follows the same rule: null writes nothing, and an empty collection writes an
            // empty UnknownEntries element. With two names, two UnknownEntry elements follow in
            // collection order.
            if (permissionSet.Names != null)
            {
                xmlWriter.WriteStartElement("t", "UnknownEntries", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (var item in permissionSet.Names)
                {
                    ValueWriter.WriteString(xmlWriter, item, "UnknownEntry", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
                }
                xmlWriter.WriteEndElement();
            }
            if (ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
