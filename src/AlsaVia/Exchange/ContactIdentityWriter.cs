/*
 * Writes a CopyItemRequest: an optional wrapper, the base content from a null-named
 * ExchangeElement2 writer, then SourceItem as ContactId and TargetItem as GroupId in the messages
 * namespace via ItemIdWriter. The element layout is the same one ContactAndGroupWriter produces
 * for MoveItemRequest; only the input type differs.
 */
using System.Xml;
using System.Xml.Schema;

namespace AlsaVia.Exchange
{
internal class ContactIdentityWriter:ElementWriter<CopyItemRequest>
{
	private ExchangeElement2 baseWriter;
	private ItemIdWriter itemIdWriter;
	public ContactIdentityWriter(string elementName,string xmlNamespace) : base(elementName,xmlNamespace)
	{
		this.baseWriter=ExchangeElement2.GetOrCreate(null,xmlNamespace);
	}
	public static ContactIdentityWriter Create(string elementName,string xmlNamespace)
	{
		ContactIdentityWriter instance=NamespacedObjectRegistry.FindObject<ContactIdentityWriter>(xmlNamespace+"/"+elementName);
		if(instance==null)
		{
			instance=new ContactIdentityWriter(elementName,xmlNamespace);
			NamespacedObjectRegistry.RegisterObject(instance);
		}
		return instance;
	}
	public override void WriteXml(System.Xml.XmlWriter writer, CopyItemRequest value)
	{
		// With a null ElementName no wrapper is opened, and the matching check at the end skips
		// the close.
		if(this.ElementName!=null)
		{
			writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace),this.ElementName,this.XmlNamespace);
		}
		this.baseWriter.WriteElement(writer,value);
		// The two ids are written independently in a fixed order, ContactId before GroupId. A null
		// property drops only its own element.
		if(value.SourceItem!=null)
		{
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
