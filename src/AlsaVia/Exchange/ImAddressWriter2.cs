/*
 * Writes an UpdateFolderRequest after the base content from the null-named ExchangeElement2
 * writer, with everything in the messages namespace. FolderId becomes ImAddress and DisplayName
 * becomes DisplayName. Folder, when non-null, then becomes a GroupId element through ItemIdWriter.
 */
using System.Xml;
using System.Xml.Schema;
using System.ComponentModel;

namespace AlsaVia.Exchange
{
internal class ImAddressWriter2:ElementWriter<UpdateFolderRequest>
{
	private ExchangeElement2 baseWriter;
	private ItemIdWriter itemIdWriter;
	public ImAddressWriter2(string elementName,string xmlNamespace) : base(elementName,xmlNamespace)
	{
		this.baseWriter=ExchangeElement2.GetOrCreate(null,xmlNamespace);
	}
	public static ImAddressWriter2 Create(string elementName,string xmlNamespace)
	{
		ImAddressWriter2 instance=NamespacedObjectRegistry.FindObject<ImAddressWriter2>(xmlNamespace+"/"+elementName);
		if(instance==null)
		{
			instance=new ImAddressWriter2(elementName,xmlNamespace);
			NamespacedObjectRegistry.RegisterObject(instance);
		}
		return instance;
	}
	public override void WriteXml(System.Xml.XmlWriter writer, UpdateFolderRequest value)
	{
		if(this.ElementName!=null)
		{
			writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace),this.ElementName,this.XmlNamespace);
		}
		this.baseWriter.WriteElement(writer,value);
		// The two strings are always passed to ValueWriter, whereas the GroupId element is skipped
		// entirely when Folder is null.
		ValueWriter.WriteNullableString(writer,value.FolderId,"ImAddress","http://schemas.microsoft.com/exchange/services/2006/messages",WriteOptions.Default2);
		ValueWriter.WriteNullableString(writer,value.DisplayName,"DisplayName","http://schemas.microsoft.com/exchange/services/2006/messages",WriteOptions.Default2);
		if(value.Folder!=null)
		{
			// The ItemIdWriter is fetched by element name and namespace on each call rather than
			// in the constructor, then stored in the field.
			this.itemIdWriter=ItemIdWriter.GetOrCreate("GroupId","http://schemas.microsoft.com/exchange/services/2006/messages");
			this.itemIdWriter.WriteXml(writer,value.Folder);
		}
		if(this.ElementName!=null)
		{
			writer.WriteEndElement();
		}
	}
}}
