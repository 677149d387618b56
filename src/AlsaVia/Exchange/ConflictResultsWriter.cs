/*
 * Serializes an OptionSet as a conflict-results element that holds a single integer Count in the
 * types namespace, taken from the Flags value. For Flags 3 the output carries Count 3. Writers are
 * shared through GetOrCreate, keyed by namespace and element name.
 */
namespace AlsaVia.Exchange
{
    internal class ConflictResultsWriter : ElementWriter<OptionSet>
    {

        public ConflictResultsWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
        }


        public static ConflictResultsWriter GetOrCreate(string elementName, string xmlNamespace)
        {

            ConflictResultsWriter writer = NamespacedObjectRegistry.FindObject<ConflictResultsWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new ConflictResultsWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }


        public override void WriteXml(System.Xml.XmlWriter xmlWriter, OptionSet options)
        {

            if (base.ElementName != null)
            {
                // The wrapper is opened only for a non-null name, with a prefix looked up for this
                // writer's namespace.
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            ValueWriter.WriteInt(xmlWriter, options.Flags, "Count", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (base.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }


    }
}
