/*
 * Writes a GetRoomListsRequest, which has no fields of its own. The output is only the base
 * content from the null-named ExchangeElement2 writer, wrapped in an element when ElementName is
 * set.
 */
using System.Xml;
using System.Xml.Schema;

namespace AlsaVia.Exchange
{
internal class EmptyInfoWriter:ElementWriter<GetRoomListsRequest>
{
	private ExchangeElement2 baseWriter;
	public EmptyInfoWriter(string elementName,string xmlNamespace) : base(elementName,xmlNamespace)
	{
		this.baseWriter=ExchangeElement2.GetOrCreate(null,xmlNamespace);
	}
	public static EmptyInfoWriter Create(string elementName,string xmlNamespace)
	{
		// The key is namespace + "/" + elementName, and a miss creates and registers a new writer.
		EmptyInfoWriter instance=NamespacedObjectRegistry.FindObject<EmptyInfoWriter>(xmlNamespace+"/"+elementName);
		if(instance==null)
		{
			instance=new EmptyInfoWriter(elementName,xmlNamespace);
			NamespacedObjectRegistry.RegisterObject(instance);
		}
		return instance;
	}
	public override void WriteXml(System.Xml.XmlWriter writer, GetRoomListsRequest value)
	{
		// With a null ElementName the call writes exactly what the base writer emits and nothing
		// else.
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
