/*
 * Writes one exclusion entry as an element holding a Name child and, only when IsSet is true, an
 * IncludeSubdomains child taken from IsExcluded. MailTipsWriter and RuleSettingsWriter call it for
 * each Domain inside their InternalDomains lists.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class InternalDomainWriter : ElementWriter<ExclusionEntry>
    {
        public InternalDomainWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
        }

        public static InternalDomainWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            InternalDomainWriter instance = NamespacedObjectRegistry.FindObject<InternalDomainWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new InternalDomainWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter writer, ExclusionEntry entry)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // entry must be non-null. Its Name is always written, using NameOnly options.
            ValueWriter.WriteString(writer, entry.Name, "Name", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            // IsSet gates the optional boolean. An entry with IsSet false yields just the Name
            // child, whatever IsExcluded holds.
            if (entry.IsSet)
            {
                ValueWriter.WriteBoolean(writer, entry.IsExcluded, "IncludeSubdomains", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            }
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
}
