/*
 * Writes a ListOperation: after the base content from the null-named ExchangeElement2 writer, each
 * ExtendedPropertyPath in Items becomes an ExtendedProperty element in the types namespace. These
 * are grouped under an m:ExtendedProperties element. The group has the same shape
 * ContactGroupWriter emits for the Items of a MultiListOperation.
 */
using System.Xml;
using System.Xml.Schema;

namespace AlsaVia.Exchange
{
internal class ExtendedPropertiesWriter:ElementWriter<ListOperation>
{
	private ExchangeElement2 baseWriter;
	private ExtendedFieldUriSerializer extendedPropertyWriter;
	public ExtendedPropertiesWriter(string elementName,string xmlNamespace) : base(elementName,xmlNamespace)
	{
		this.baseWriter=ExchangeElement2.GetOrCreate(null,xmlNamespace);
	}
	public static ExtendedPropertiesWriter Create(string elementName,string xmlNamespace)
	{
		ExtendedPropertiesWriter instance=NamespacedObjectRegistry.FindObject<ExtendedPropertiesWriter>(xmlNamespace+"/"+elementName);
		if(instance==null)
		{
			instance=new ExtendedPropertiesWriter(elementName,xmlNamespace);
			NamespacedObjectRegistry.RegisterObject(instance);
		}
		return instance;
	}
	public override void WriteXml(System.Xml.XmlWriter writer, ListOperation value)
	{
		if(this.ElementName!=null)
		{
			writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace),this.ElementName,this.XmlNamespace);
		}
		this.baseWriter.WriteElement(writer,value);
		// Null Items omits the group element entirely, while an empty list writes an empty
		// ExtendedProperties element.
		if(value.Items!=null)
		{
			writer.WriteStartElement("m","ExtendedProperties","http://schemas.microsoft.com/exchange/services/2006/messages");
			foreach(ExtendedPropertyPath property in value.Items)
			{
				// GetCached is called on every pass, and the field keeps only the last writer
				// returned.
				this.extendedPropertyWriter=ExtendedFieldUriSerializer.GetCached("ExtendedProperty","http://schemas.microsoft.com/exchange/services/2006/types");
				this.extendedPropertyWriter.WriteXml(writer,property);
			}
			writer.WriteEndElement();
		}
		if(this.ElementName!=null)
		{
			writer.WriteEndElement();
		}
	}
}}
