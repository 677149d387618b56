/*
 * Builds shared writers that emit one XML element, with its prefix taken from the namespace
 * registry.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
	internal class PathWriter : ElementSerializerBase
	{
		public PathWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
		}
		public static PathWriter GetOrCreate(string elementName, string xmlNamespace)
		{
			// Looks up a writer under the key namespace + "/" + name, such as "ns/Path"; when none
			// is found, a new one is created and registered.
			PathWriter writer = NamespacedObjectRegistry.FindObject<PathWriter>(xmlNamespace + "/" + elementName);
			if (writer == null)
			{
				writer = new PathWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}
		public void WriteElement(XmlWriter xmlWriter, PropertyPath propertyPath)
		{
			// A null element name writes nothing; otherwise the start and end tags are written
			// back to back, giving an empty element.
			bool flag = base.ElementName != null;
			if (flag)
			{
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), base.ElementName, this.XmlNamespace);
			}
			bool flag2 = base.ElementName != null;
			if (flag2)
			{
				xmlWriter.WriteEndElement();
			}
		}
	}
}
