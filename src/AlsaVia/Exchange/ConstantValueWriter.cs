/*
 * Writes a ContainsValue as an optional wrapper element that holds a single Value element in the
 * types namespace.
 */
using System.Xml;
using AlsaVia.Exchange;

namespace AlsaVia.Exchange
{
    class ConstantValueWriter : ElementWriter<ContainsValue>
    {
        public ConstantValueWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
        }

        /// <summary>
        /// Returns the instance registered under namespace plus "/" plus element name, creating and
        /// registering it on the first call. For example, GetOrCreate("Constant", ns) yields the
        /// same object on every later call with those two arguments.
        /// </summary>
        public static ConstantValueWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            ConstantValueWriter instance = NamespacedObjectRegistry.FindObject<ConstantValueWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new ConstantValueWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }
        
        public override void WriteXml(XmlWriter xmlWriter, ContainsValue constant)
        {
            // When ElementName is null, no wrapper is opened and the Value element is written into
            // whatever element the caller has open.
            if (ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            ValueWriter.WriteString(xmlWriter, constant.Value, "Value", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            if (ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
