/*
 * Writes one rule target as an element whose only child is a Value string taken from Address.
 * RuleActionWriter calls it once per target.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class RuleArgumentWriter : ElementWriter<RuleTarget>
    {
        public RuleArgumentWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
        }

        public static RuleArgumentWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            RuleArgumentWriter instance = NamespacedObjectRegistry.FindObject<RuleArgumentWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new RuleArgumentWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter writer, RuleTarget argument)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // argument must be non-null, since Address is read without a check.
            ValueWriter.WriteString(writer, argument.Address, "Value", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
}
