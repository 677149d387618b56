/*
 * Writes a PairOperation with Key as SmtpAddress and Value as DisplayName, both in the messages
 * namespace. Both follow the base content from the null-named ExchangeElement2 writer and sit
 * inside an optional wrapper element.
 */
using System.Xml;
using System.Xml.Schema;
using System.ComponentModel;

namespace AlsaVia.Exchange
{
internal class EmailAddressWriter3:ElementWriter<PairOperation>
{
	private ExchangeElement2 baseWriter;
	public EmailAddressWriter3(string elementName,string xmlNamespace) : base(elementName,xmlNamespace)
	{
		this.baseWriter=ExchangeElement2.GetOrCreate(null,xmlNamespace);
	}
	public static EmailAddressWriter3 Create(string elementName,string xmlNamespace)
	{
		EmailAddressWriter3 instance=NamespacedObjectRegistry.FindObject<EmailAddressWriter3>(xmlNamespace+"/"+elementName);
		if(instance==null)
		{
			instance=new EmailAddressWriter3(elementName,xmlNamespace);
			NamespacedObjectRegistry.RegisterObject(instance);
		}
		return instance;
	}
	public override void WriteXml(System.Xml.XmlWriter writer, PairOperation value)
	{
		// A null ElementName writes the children directly into the caller's open element; the
		// closing check below mirrors this one.
		if(this.ElementName!=null)
		{
			writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace),this.ElementName,this.XmlNamespace);
		}
		this.baseWriter.WriteElement(writer,value);
		// SmtpAddress is always emitted ahead of DisplayName, and neither string is null-checked
		// here.
		ValueWriter.WriteNullableString(writer,value.Key,"SmtpAddress","http://schemas.microsoft.com/exchange/services/2006/messages",WriteOptions.Default2);
		ValueWriter.WriteNullableString(writer,value.Value,"DisplayName","http://schemas.microsoft.com/exchange/services/2006/messages",WriteOptions.Default2);
		if(this.ElementName!=null)
		{
			writer.WriteEndElement();
		}
	}
}}
