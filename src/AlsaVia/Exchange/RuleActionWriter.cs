/*
 * Writes a rule action: its Kind enum as a Name child, then one Argument element per target
 * through RuleArgumentWriter. TransportRuleWriter uses it for a rule's Action element.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class RuleActionWriter : ElementWriter<RuleAction>
    {
        private RuleArgumentWriter argumentWriter;

        public RuleActionWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
        }

        public static RuleActionWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            RuleActionWriter instance = NamespacedObjectRegistry.FindObject<RuleActionWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new RuleActionWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter writer, RuleAction action)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // Name is always written, even when there are no targets.
            ValueWriter.WriteEnum(writer, action.Kind, "Name", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            // When Targets is null, the action contains only Name.
            if (action.Targets != null)
            {
                RuleTarget[] array = action.Targets;
                for (int i = 0; i < array.Length; i++)
                {
                    RuleTarget argument = array[i];
                    // This is an exact runtime-type match. If RuleTarget has subclasses, their
                    // instances are skipped silently, and a null entry makes GetType throw.
                    if (argument.GetType() == typeof(RuleTarget))
                    {
                        this.argumentWriter = RuleArgumentWriter.GetOrCreate("Argument", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.argumentWriter.WriteXml(writer, argument);
                    }
                }
            }
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
}
