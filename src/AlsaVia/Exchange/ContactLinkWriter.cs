/*
 * Writes an OwnerRefreshOperation as the base content from the null-named ExchangeElement2 writer,
 * followed by Owner as a ContactId element in the messages namespace. Both sit inside an optional
 * wrapper named by ElementName.
 */
using System.Xml;
using System.Xml.Schema;

namespace AlsaVia.Exchange
{
internal class ContactLinkWriter:ElementWriter<OwnerRefreshOperation>
{
	private ExchangeElement2 baseWriter;
	private ItemIdWriter itemIdWriter;
	public ContactLinkWriter(string elementName,string xmlNamespace) : base(elementName,xmlNamespace)
	{
		this.baseWriter=ExchangeElement2.GetOrCreate(null,xmlNamespace);
	}
	public static ContactLinkWriter Create(string elementName,string xmlNamespace)
	{
		// The key is namespace + "/" + elementName. A miss builds a new instance and passes it to
		// RegisterObject before returning it.
		ContactLinkWriter instance=NamespacedObjectRegistry.FindObject<ContactLinkWriter>(xmlNamespace+"/"+elementName);
		if(instance==null)
		{
			instance=new ContactLinkWriter(elementName,xmlNamespace);
			NamespacedObjectRegistry.RegisterObject(instance);
		}
		return instance;
	}
	public override void WriteXml(System.Xml.XmlWriter writer, OwnerRefreshOperation value)
	{
		if(this.ElementName!=null)
		{
			writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace),this.ElementName,this.XmlNamespace);
		}
		this.baseWriter.WriteElement(writer,value);
		// When Owner is null the output holds only the base content, with no ContactId element.
		if(value.Owner!=null)
		{
			this.itemIdWriter=ItemIdWriter.GetOrCreate("ContactId","http://schemas.microsoft.com/exchange/services/2006/messages");
			this.itemIdWriter.WriteXml(writer,value.Owner);
		}
		if(this.ElementName!=null)
		{
			writer.WriteEndElement();
		}
	}
}}
