/*
 * Writes a GetAppManifestRequest as the base content from the null-named ExchangeElement2 writer,
 * followed by AppId as an ID element in the messages namespace, inside an optional wrapper.
 * DisableReasonWriter writes the same ID element as its first value.
 */
using System.Xml;
using System.Xml.Schema;

namespace AlsaVia.Exchange
{
internal class IdWriter:ElementWriter<GetAppManifestRequest>
{
	private ExchangeElement2 baseWriter;
	public IdWriter(string elementName,string xmlNamespace) : base(elementName,xmlNamespace)
	{
		this.baseWriter=ExchangeElement2.GetOrCreate(null,xmlNamespace);
	}
	public static IdWriter Create(string elementName,string xmlNamespace)
	{
		// The key is namespace + "/" + elementName, and a miss builds and registers a new
		// IdWriter.
		IdWriter instance=NamespacedObjectRegistry.FindObject<IdWriter>(xmlNamespace+"/"+elementName);
		if(instance==null)
		{
			instance=new IdWriter(elementName,xmlNamespace);
			NamespacedObjectRegistry.RegisterObject(instance);
		}
		return instance;
	}
	public override void WriteXml(System.Xml.XmlWriter writer, GetAppManifestRequest value)
	{
		if(this.ElementName!=null)
		{
			writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace),this.ElementName,this.XmlNamespace);
		}
		this.baseWriter.WriteElement(writer,value);
		// AppId goes straight to WriteNullableString with no check here.
		ValueWriter.WriteNullableString(writer,value.AppId,"ID","http://schemas.microsoft.com/exchange/services/2006/messages",WriteOptions.Default2);
		if(this.ElementName!=null)
		{
			writer.WriteEndElement();
		}
	}
}}
