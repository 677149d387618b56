/*
 * Writes a CreateFolderRequest after the base content from the null-named ExchangeElement2 writer,
 * with all elements in the messages namespace. DisplayName, FolderClass and ParentFolderId become
 * TelUriAddress, ImContactSipUriAddress and ImTelephoneNumber. ParentFolder, when non-null, then
 * becomes a GroupId element via ItemIdWriter.
 */
using System.Xml;
using System.Xml.Schema;
using System.ComponentModel;

namespace AlsaVia.Exchange
{
internal class PhoneNumbersWriter:ElementWriter<CreateFolderRequest>
{
	private ExchangeElement2 baseWriter;
	private ItemIdWriter itemIdWriter;
	public PhoneNumbersWriter(string elementName,string xmlNamespace) : base(elementName,xmlNamespace)
	{
		this.baseWriter=ExchangeElement2.GetOrCreate(null,xmlNamespace);
	}
	public static PhoneNumbersWriter Create(string elementName,string xmlNamespace)
	{
		PhoneNumbersWriter instance=NamespacedObjectRegistry.FindObject<PhoneNumbersWriter>(xmlNamespace+"/"+elementName);
		if(instance==null)
		{
			instance=new PhoneNumbersWriter(elementName,xmlNamespace);
			NamespacedObjectRegistry.RegisterObject(instance);
		}
		return instance;
	}
	public override void WriteXml(System.Xml.XmlWriter writer, CreateFolderRequest value)
	{
		if(this.ElementName!=null)
		{
			writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace),this.ElementName,this.XmlNamespace);
		}
		this.baseWriter.WriteElement(writer,value);
		// The three strings are always passed on, in this fixed order; only the GroupId element
		// depends on a null check.
		ValueWriter.WriteNullableString(writer,value.DisplayName,"TelUriAddress","http://schemas.microsoft.com/exchange/services/2006/messages",WriteOptions.Default2);
		ValueWriter.WriteNullableString(writer,value.FolderClass,"ImContactSipUriAddress","http://schemas.microsoft.com/exchange/services/2006/messages",WriteOptions.Default2);
		ValueWriter.WriteNullableString(writer,value.ParentFolderId,"ImTelephoneNumber","http://schemas.microsoft.com/exchange/services/2006/messages",WriteOptions.Default2);
		// ParentFolder and the ParentFolderId string are written separately, so both can appear in
		// one output.
		if(value.ParentFolder!=null)
		{
			this.itemIdWriter=ItemIdWriter.GetOrCreate("GroupId","http://schemas.microsoft.com/exchange/services/2006/messages");
			this.itemIdWriter.WriteXml(writer,value.ParentFolder);
		}
		if(this.ElementName!=null)
		{
			writer.WriteEndElement();
		}
	}
}}
