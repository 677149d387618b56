/*
 * Serializes a GetSharingFolderRequest into XML: an optional wrapper element named by ElementName,
 * then the base content from a null-named ExchangeElement2 writer, then an m:Actions list with one
 * Action element per FolderRequests entry. Create pools instances through
 * NamespacedObjectRegistry, so callers share one writer per namespace and element name.
 */
using System;
using System.Xml;
using System.Xml.Schema;

namespace AlsaVia.Exchange
{
internal class ActionsWriter:ElementWriter<GetSharingFolderRequest>
{
	private ExchangeElement2 baseWriter;
	private ClientExtensionActionWriter actionWriter;
	public ActionsWriter(string elementName,string xmlNamespace) : base(elementName,xmlNamespace)
	{
		this.baseWriter=ExchangeElement2.GetOrCreate(null,xmlNamespace);
	}
	public static ActionsWriter Create(string elementName,string xmlNamespace)
	{
		// The lookup key joins namespace and name with a slash, so "ns" and "Foo" give "ns/Foo". A
		// null elementName gives "ns/" because C# concatenation treats null as empty.
		ActionsWriter instance=NamespacedObjectRegistry.FindObject<ActionsWriter>(xmlNamespace+"/"+elementName);
		if(instance==null)
		{
			instance=new ActionsWriter(elementName,xmlNamespace);
			NamespacedObjectRegistry.RegisterObject(instance);
		}
		return instance;
	}
	public override void WriteXml(System.Xml.XmlWriter writer, GetSharingFolderRequest value)
	{
		// This check and the one at the end must agree to keep start and end elements balanced.
		// With a null name, the children go straight into whatever element the caller has open.
		if(this.ElementName!=null)
		{
			writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace),this.ElementName,this.XmlNamespace);
		}
		this.baseWriter.WriteElement(writer,value);
		// Only null skips this block, so an empty FolderRequests still writes an empty Actions
		// element.
		if(value.FolderRequests!=null)
		{
			writer.WriteStartElement("m","Actions","http://schemas.microsoft.com/exchange/services/2006/messages");
			foreach(ClientExtensionAction action in value.FolderRequests)
			{
				// The actionWriter field is reassigned on every pass and keeps only the last
				// writer fetched.
				this.actionWriter=ClientExtensionActionWriter.GetOrCreate("Action","http://schemas.microsoft.com/exchange/services/2006/types");
				this.actionWriter.WriteXml(writer,action);
			}
			writer.WriteEndElement();
		}
		if(this.ElementName!=null)
		{
			writer.WriteEndElement();
		}
	}
}}
