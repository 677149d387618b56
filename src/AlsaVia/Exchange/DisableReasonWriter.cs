/*
 * Writes a DisableAppRequest: an optional wrapper, the base content from the null-named
 * ExchangeElement2 writer, then AppId as ID and DisableReason as DisableReason, both in the
 * messages namespace with WriteOptions.Default2. Both values are handed to ValueWriter with no
 * check here, so any null handling is left to ValueWriter.
 */
using System.Xml;
using System.Xml.Schema;

namespace AlsaVia.Exchange
{
internal class DisableReasonWriter:ElementWriter<DisableAppRequest>
{
	private ExchangeElement2 baseWriter;
	public DisableReasonWriter(string elementName,string xmlNamespace) : base(elementName,xmlNamespace)
	{
		this.baseWriter=ExchangeElement2.GetOrCreate(null,xmlNamespace);
	}
	public static DisableReasonWriter Create(string elementName,string xmlNamespace)
	{
		// A miss in the registry creates and registers a new writer. With elementName "X" and
		// namespace "ns" the key is "ns/X".
		DisableReasonWriter instance=NamespacedObjectRegistry.FindObject<DisableReasonWriter>(xmlNamespace+"/"+elementName);
		if(instance==null)
		{
			instance=new DisableReasonWriter(elementName,xmlNamespace);
			NamespacedObjectRegistry.RegisterObject(instance);
		}
		return instance;
	}
	public override void WriteXml(System.Xml.XmlWriter writer, DisableAppRequest value)
	{
		if(this.ElementName!=null)
		{
			writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace),this.ElementName,this.XmlNamespace);
		}
		this.baseWriter.WriteElement(writer,value);
		// ID is written before DisableReason; swapping these two calls changes the element order
		// in the output.
		ValueWriter.WriteNullableString(writer,value.AppId,"ID","http://schemas.microsoft.com/exchange/services/2006/messages",WriteOptions.Default2);
		// DisableReason goes through WriteEnum while ID uses WriteNullableString, so the two values are
		// written by different value writers.
		ValueWriter.WriteEnum(writer,value.DisableReason,"DisableReason","http://schemas.microsoft.com/exchange/services/2006/messages",WriteOptions.Default2);
		if(this.ElementName!=null)
		{
			writer.WriteEndElement();
		}
	}
}}
