/*
 * Writes an expression as an XML element, reusing one writer per parent and tag pair held in a
 * namespaced registry.
 */
using System.Xml;
using AlsaVia.Exchange;

namespace AlsaVia.Exchange
{
	#region ExpressionWriter
	internal class ExpressionWriter : ElementSerializerBase
	{
		public ExpressionWriter(string tag, string parentPropertyMiddlename)
			: base(tag, parentPropertyMiddlename)
		{
		}

		public static ExpressionWriter GetOrCreate(string tag, string parentPropertyMiddlename)
		{
			// The lookup key joins parent and tag with a slash, so parent "Filter" and tag "And"
			// give "Filter/And"; a new writer is built and registered only on a miss.
			ExpressionWriter ret = NamespacedObjectRegistry.FindObject<ExpressionWriter>(parentPropertyMiddlename + "/" + tag);
			if (ret == null)
			{
				ret = new ExpressionWriter(tag, parentPropertyMiddlename);
				NamespacedObjectRegistry.RegisterObject(ret);
			}

			return ret;
		}

		public void WriteElement(XmlWriter writer, FilterBase filter)
		{
			// A null ElementName writes nothing; otherwise matching start and end tags are written
			// with the prefix looked up for XmlNamespace.
			if (ElementName != null)
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			if (ElementName != null)
				writer.WriteEndElement();
		}
	}
	#endregion
}
