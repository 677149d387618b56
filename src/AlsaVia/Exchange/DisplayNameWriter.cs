/*
 * Writes a KeyOperation as the base content from the null-named ExchangeElement2 writer, followed
 * by Key as a DisplayName element in the messages namespace. The output is optionally wrapped in
 * an element named by ElementName.
 */
using System.Xml;
using System.Xml.Schema;
using System.ComponentModel;

namespace AlsaVia.Exchange
{
internal class DisplayNameWriter:ElementWriter<KeyOperation>
{
	private ExchangeElement2 baseWriter;
	public DisplayNameWriter(string elementName,string xmlNamespace) : base(elementName,xmlNamespace)
	{
		this.baseWriter=ExchangeElement2.GetOrCreate(null,xmlNamespace);
	}
	public static DisplayNameWriter Create(string elementName,string xmlNamespace)
	{
		// Instances are looked up by namespace, slash and element name. A new writer is built and
		// registered only on a miss.
		DisplayNameWriter instance=NamespacedObjectRegistry.FindObject<DisplayNameWriter>(xmlNamespace+"/"+elementName);
		if(instance==null)
		{
			instance=new DisplayNameWriter(elementName,xmlNamespace);
			NamespacedObjectRegistry.RegisterObject(instance);
		}
		return instance;
	}
	public override void WriteXml(System.Xml.XmlWriter writer, KeyOperation value)
	{
		if(this.ElementName!=null)
		{
			writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace),this.ElementName,this.XmlNamespace);
		}
		this.baseWriter.WriteElement(writer,value);
		// Key is passed to ValueWriter without a null check, so WriteNullableString decides what a
		// null Key produces.
		ValueWriter.WriteNullableString(writer,value.Key,"DisplayName","http://schemas.microsoft.com/exchange/services/2006/messages",WriteOptions.Default2);
		if(this.ElementName!=null)
		{
			writer.WriteEndElement();
		}
	}
}}
