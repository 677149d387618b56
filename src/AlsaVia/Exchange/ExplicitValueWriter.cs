/*
 * Writes a ChangeRecord as an IsExplicit value written with WriteOptions.NameOnly, followed by the
 * record's Value. Instances are cached per namespace and element name through GetOrCreate and
 * NamespacedObjectRegistry.
 */
using System;
using System.Xml;

using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
	internal class ExplicitValueWriter : ElementWriter<ChangeRecord>
	{
		
		public ExplicitValueWriter(String elementName, String xmlNamespace) : base(elementName, xmlNamespace)
		{
		}
		
		public static ExplicitValueWriter GetOrCreate(String elementName, String xmlNamespace)
		{
			// For a null elementName the lookup key is the namespace followed by "/", since C#
			// concatenates null as an empty string.
			ExplicitValueWriter instance = NamespacedObjectRegistry.FindObject<ExplicitValueWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
            	instance  = new ExplicitValueWriter(elementName, xmlNamespace);
            	NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
		}
		
		public override void WriteXml(XmlWriter writer, ChangeRecord record)
        {
            if (base.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(base.XmlNamespace), base.ElementName, base.XmlNamespace);
            }
            ValueWriter.WriteBoolean(writer, record.IsChanged, "IsExplicit", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            // Value is passed without an element name or namespace, unlike the IsExplicit call
            // before it. It comes after IsExplicit, inside the outer element when one was opened.
            ValueWriter.WriteString(writer, record.Value);
            if (base.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
	}
}
