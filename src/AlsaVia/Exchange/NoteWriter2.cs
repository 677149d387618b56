/*
 * Writes a GetSearchableMailboxesRequest, which has no fields of its own. Only the base content
 * from the null-named ExchangeElement2 writer is emitted, inside an optional wrapper element.
 */
using System.Xml;
using System.Xml.Schema;

namespace AlsaVia.Exchange
{
internal class NoteWriter2:ElementWriter<GetSearchableMailboxesRequest>
{
	private ExchangeElement2 baseWriter;
	public NoteWriter2(string elementName,string xmlNamespace) : base(elementName,xmlNamespace)
	{
		this.baseWriter=ExchangeElement2.GetOrCreate(null,xmlNamespace);
	}
	public static NoteWriter2 Create(string elementName,string xmlNamespace)
	{
		// The key is namespace + "/" + elementName; a miss builds a new NoteWriter2 and registers
		// it.
		NoteWriter2 instance=NamespacedObjectRegistry.FindObject<NoteWriter2>(xmlNamespace+"/"+elementName);
		if(instance==null)
		{
			instance=new NoteWriter2(elementName,xmlNamespace);
			NamespacedObjectRegistry.RegisterObject(instance);
		}
		return instance;
	}
	public override void WriteXml(System.Xml.XmlWriter writer, GetSearchableMailboxesRequest value)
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
