/*
 * Writes a MoveItemRequest: an optional wrapper, the base content from the null-named
 * ExchangeElement2 writer, then SourceItem as a ContactId element and TargetItem as a GroupId
 * element. Both ids are in the messages namespace and both go through ItemIdWriter. Each id is
 * skipped when its property is null, so the output can hold either, both or neither.
 */
using System.Xml;
using System.Xml.Schema;

namespace AlsaVia.Exchange
{
internal class ContactAndGroupWriter:ElementWriter<MoveItemRequest>
{
	private ExchangeElement2 baseWriter;
	private ItemIdWriter itemIdWriter;
	public ContactAndGroupWriter(string elementName,string xmlNamespace) : base(elementName,xmlNamespace)
	{
		this.baseWriter=ExchangeElement2.GetOrCreate(null,xmlNamespace);
	}
	public static ContactAndGroupWriter Create(string elementName,string xmlNamespace)
	{
		ContactAndGroupWriter instance=NamespacedObjectRegistry.FindObject<ContactAndGroupWriter>(xmlNamespace+"/"+elementName);
		if(instance==null)
		{
			instance=new ContactAndGroupWriter(elementName,xmlNamespace);
			NamespacedObjectRegistry.RegisterObject(instance);
		}
		return instance;
	}
	public override void WriteXml(System.Xml.XmlWriter writer, MoveItemRequest value)
	{
		if(this.ElementName!=null)
		{
			writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace),this.ElementName,this.XmlNamespace);
		}
		this.baseWriter.WriteElement(writer,value);
		if(value.SourceItem!=null)
		{
			// The itemIdWriter field is reassigned for each id. After a call it holds the GroupId
			// writer if TargetItem was set, and the ContactId writer otherwise.
			this.itemIdWriter=ItemIdWriter.GetOrCreate("ContactId","http://schemas.microsoft.com/exchange/services/2006/messages");
			this.itemIdWriter.WriteXml(writer,value.SourceItem);
		}
		if(value.TargetItem!=null)
		{
			this.itemIdWriter=ItemIdWriter.GetOrCreate("GroupId","http://schemas.microsoft.com/exchange/services/2006/messages");
			this.itemIdWriter.WriteXml(writer,value.TargetItem);
		}
		if(this.ElementName!=null)
		{
			writer.WriteEndElement();
		}
	}
}}
