/*
 * Writes an UploadAttachmentRequest as the base content from the null-named ExchangeElement2
 * writer, followed by Content as a Manifest element in the messages namespace. The output is
 * optionally wrapped in an element named by ElementName.
 */
using System.Xml;
using System.Xml.Schema;

namespace AlsaVia.Exchange
{
internal class ManifestWriter:ElementWriter<UploadAttachmentRequest>
{
	private ExchangeElement2 baseWriter;
	public ManifestWriter(string elementName,string xmlNamespace) : base(elementName,xmlNamespace)
	{
		this.baseWriter=ExchangeElement2.GetOrCreate(null,xmlNamespace);
	}
	public static ManifestWriter Create(string elementName,string xmlNamespace)
	{
		// The key is namespace + "/" + elementName, and a miss creates and registers a new writer.
		ManifestWriter instance=NamespacedObjectRegistry.FindObject<ManifestWriter>(xmlNamespace+"/"+elementName);
		if(instance==null)
		{
			instance=new ManifestWriter(elementName,xmlNamespace);
			NamespacedObjectRegistry.RegisterObject(instance);
		}
		return instance;
	}
	public override void WriteXml(System.Xml.XmlWriter writer, UploadAttachmentRequest value)
	{
		if(this.ElementName!=null)
		{
			writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace),this.ElementName,this.XmlNamespace);
		}
		// The base content is written first, so it always precedes Manifest inside the wrapper.
		this.baseWriter.WriteElement(writer,value);
		// Content goes through WriteBytes, unlike the text fields in the other writers, which use
		// WriteNullableString.
		ValueWriter.WriteBytes(writer,value.Content,"Manifest","http://schemas.microsoft.com/exchange/services/2006/messages",WriteOptions.Default2);
		if(this.ElementName!=null)
		{
			writer.WriteEndElement();
		}
	}
}}
