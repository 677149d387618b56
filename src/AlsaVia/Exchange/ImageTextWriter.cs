/*
 * Writes a FindPeopleRequest as four string elements in the messages namespace, following the base
 * content from the null-named ExchangeElement2 writer. Query becomes ImageBase64, MailboxAddress
 * becomes EmailText, ContactFolderId becomes PortalText and PagingCursor becomes DisclaimerText.
 */
using System.Xml;
using System.Xml.Schema;

namespace AlsaVia.Exchange
{
internal class ImageTextWriter:ElementWriter<FindPeopleRequest>
{
	private ExchangeElement2 baseWriter;
	public ImageTextWriter(string elementName,string xmlNamespace) : base(elementName,xmlNamespace)
	{
		this.baseWriter=ExchangeElement2.GetOrCreate(null,xmlNamespace);
	}
	public static ImageTextWriter Create(string elementName,string xmlNamespace)
	{
		// Lookup and registration use namespace, slash and element name, so a null elementName
		// yields a key ending in the slash.
		ImageTextWriter instance=NamespacedObjectRegistry.FindObject<ImageTextWriter>(xmlNamespace+"/"+elementName);
		if(instance==null)
		{
			instance=new ImageTextWriter(elementName,xmlNamespace);
			NamespacedObjectRegistry.RegisterObject(instance);
		}
		return instance;
	}
	public override void WriteXml(System.Xml.XmlWriter writer, FindPeopleRequest value)
	{
		if(this.ElementName!=null)
		{
			writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace),this.ElementName,this.XmlNamespace);
		}
		this.baseWriter.WriteElement(writer,value);
		// These four calls fix the element order in the output. Each string is passed on unchecked
		// with WriteOptions.Default2, so null handling rests with WriteNullableString.
		ValueWriter.WriteNullableString(writer,value.Query,"ImageBase64","http://schemas.microsoft.com/exchange/services/2006/messages",WriteOptions.Default2);
		ValueWriter.WriteNullableString(writer,value.MailboxAddress,"EmailText","http://schemas.microsoft.com/exchange/services/2006/messages",WriteOptions.Default2);
		ValueWriter.WriteNullableString(writer,value.ContactFolderId,"PortalText","http://schemas.microsoft.com/exchange/services/2006/messages",WriteOptions.Default2);
		ValueWriter.WriteNullableString(writer,value.PagingCursor,"DisclaimerText","http://schemas.microsoft.com/exchange/services/2006/messages",WriteOptions.Default2);
		if(this.ElementName!=null)
		{
			writer.WriteEndElement();
		}
	}
}}
