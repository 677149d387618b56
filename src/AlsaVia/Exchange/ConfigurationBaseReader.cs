/*
 * Fallback for configuration children that the specific configuration readers do not recognise: it
 * stores nothing into the ProtectionBase it receives and only moves the XmlReader forward. The
 * mail-tips and protection-rules readers obtain it with a null element name and pass it any child
 * they do not handle.
 */
using System.Xml;
#pragma warning disable 1591
namespace AlsaVia.Exchange
{
    internal class ConfigurationBaseReader : ElementReader<ProtectionBase>
    {
        public ConfigurationBaseReader(string elementName)
            : base(elementName)
        {
        }

        public static ConfigurationBaseReader GetReader(string elementName)
        {
            ConfigurationBaseReader instance = ElementObjectRegistry.FindElement<ConfigurationBaseReader>(elementName);
            if (instance == null)
            {
                instance = new ConfigurationBaseReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        public override void ReadContent(XmlReader reader, ProtectionBase configuration)
        {
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            // The loop body makes no assignment; it calls AdvanceReader only when HasElementName
            // is true and stops once CanReadElement returns false.
            do
            {
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }
}
#pragma warning restore 1591
