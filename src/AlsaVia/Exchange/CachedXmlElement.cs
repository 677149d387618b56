/*
 * Keeps one element writer per namespace and name in a shared registry and writes it as an empty
 * XML element using that namespace's registered prefix.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
	internal class CachedXmlElement : ElementSerializerBase
	{
		public CachedXmlElement(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
		}

		public static CachedXmlElement GetOrCreate(string elementName, string xmlNamespace)
		{
			// The lookup key is the namespace, a slash, then the name, e.g. "ns" and "Item" give
			// "ns/Item"; on a miss a new instance is registered.
			CachedXmlElement element = NamespacedObjectRegistry.FindObject<CachedXmlElement>(xmlNamespace + "/" + elementName);
			if (element == null)
			{
				element = new CachedXmlElement(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(element);
			}
			return element;
		}

		public void WriteElement(XmlWriter writer, FolderIdentity folderIdentity)
		{
			// With a null name nothing is written; otherwise the start and end calls produce an
			// empty element.
			if (ElementName != null)
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			if (ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
	}
}
