/*
 * Writes a FindConversationRequest inside an optional wrapper. The base content from the
 * null-named ExchangeElement2 writer comes first. It is followed by ConversationIds as a
 * RequestedExtensionIds list of String elements, Paging as a UserParameters element, and a
 * conditional IsDebug flag.
 */
using System;
using System.Xml;
using System.Xml.Schema;

namespace AlsaVia.Exchange
{
internal class ExtensionRequestWriter:ElementWriter<FindConversationRequest>
{
	private ExchangeElement2 baseWriter;
	private ExtensionUserWriter userWriter;
	public ExtensionRequestWriter(string elementName,string xmlNamespace) : base(elementName,xmlNamespace)
	{
		this.baseWriter=ExchangeElement2.GetOrCreate(null,xmlNamespace);
	}
	public static ExtensionRequestWriter Create(string elementName,string xmlNamespace)
	{
		ExtensionRequestWriter instance=NamespacedObjectRegistry.FindObject<ExtensionRequestWriter>(xmlNamespace+"/"+elementName);
		if(instance==null)
		{
			instance=new ExtensionRequestWriter(elementName,xmlNamespace);
			NamespacedObjectRegistry.RegisterObject(instance);
		}
		return instance;
	}
	public override void WriteXml(System.Xml.XmlWriter writer, FindConversationRequest value)
	{
		if(this.ElementName!=null)
		{
			writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace),this.ElementName,this.XmlNamespace);
		}
		this.baseWriter.WriteElement(writer,value);
		// Only null skips the list, so an empty ConversationIds still writes an empty
		// RequestedExtensionIds element.
		if(value.ConversationIds!=null)
		{
			writer.WriteStartElement("m","RequestedExtensionIds","http://schemas.microsoft.com/exchange/services/2006/messages");
			// Each id goes through WriteNullableString as a String element in the types namespace,
			// while the list element itself is in the messages namespace.
			foreach(string id in value.ConversationIds)
			{
				ValueWriter.WriteNullableString(writer,id,"String","http://schemas.microsoft.com/exchange/services/2006/types",WriteOptions.Default2);
			}
			writer.WriteEndElement();
		}
		if(value.Paging!=null)
		{
			this.userWriter=ExtensionUserWriter.GetOrCreate("UserParameters","http://schemas.microsoft.com/exchange/services/2006/messages");
			this.userWriter.WriteXml(writer,value.Paging);
		}
		// SortByLastDelivery only decides whether the element is written; the value written comes
		// from IncludeHiddenItems. For example, SortByLastDelivery=false with
		// IncludeHiddenItems=true writes no IsDebug at all, while true and false writes IsDebug
		// carrying false.
		if(value.SortByLastDelivery)
		{
			ValueWriter.WriteBoolean(writer,value.IncludeHiddenItems,"IsDebug","http://schemas.microsoft.com/exchange/services/2006/messages",WriteOptions.Default2);
		}
		if(this.ElementName!=null)
		{
			writer.WriteEndElement();
		}
	}
}}
