/*
 * Writes a GetRoomsRequest, which has no fields of its own. The output is only the base content
 * from the null-named ExchangeElement2 writer, wrapped in an element when ElementName is set.
 */
using System.Xml;
using System.Xml.Schema;

namespace AlsaVia.Exchange
{
internal class SimpleInfoWriter:ElementWriter<GetRoomsRequest>
{
	private ExchangeElement2 baseWriter;
	public SimpleInfoWriter(string elementName,string xmlNamespace) : base(elementName,xmlNamespace)
	{
		// The base writer shares this writer's namespace but gets a null element name. It is
		// fetched once here and reused for every WriteXml call.
		this.baseWriter=ExchangeElement2.GetOrCreate(null,xmlNamespace);
	}
	public static SimpleInfoWriter Create(string elementName,string xmlNamespace)
	{
		// Lookup uses namespace, slash and element name, and a new writer is registered only when
		// none is found.
		SimpleInfoWriter instance=NamespacedObjectRegistry.FindObject<SimpleInfoWriter>(xmlNamespace+"/"+elementName);
		if(instance==null)
		{
			instance=new SimpleInfoWriter(elementName,xmlNamespace);
			NamespacedObjectRegistry.RegisterObject(instance);
		}
		return instance;
	}
	public override void WriteXml(System.Xml.XmlWriter writer, GetRoomsRequest value)
	{
		if(this.ElementName!=null)
		{
			writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace),this.ElementName,this.XmlNamespace);
		}
		this.baseWriter.WriteElement(writer,value);
		if(this.ElementName!=null)
		{
			writer.WriteEndElement();
		}
	}
}}
