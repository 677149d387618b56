/*
 * Writes an AndFilter as XML. The body is an optional wrapper element whose whole content comes
 * from a shared SearchExpressionListWriter. That writer emits the base expression content and then
 * each child filter.
 */
using System.Xml;
using AlsaVia.Exchange;

namespace AlsaVia.Exchange
{
    class AndExpressionWriter : ElementWriter<AndFilter>
    {
        SearchExpressionListWriter listWriter;
        public AndExpressionWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            // The list writer is obtained with a null element name, so it opens no element of its
            // own. The child expressions therefore land directly inside this writer's And element.
            listWriter = SearchExpressionListWriter.GetOrCreate(null, xmlNamespace);
        }

        public static AndExpressionWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            // The cache key joins namespace and element name with a slash. Each namespace and name
            // pair therefore maps to one shared instance after the first call.
            AndExpressionWriter instance = NamespacedObjectRegistry.FindObject<AndExpressionWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new AndExpressionWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }
        
        public override void WriteXml(XmlWriter xmlWriter, AndFilter filter)
        {
            if (ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            listWriter.WriteExpressions(xmlWriter, filter);
            if (ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
