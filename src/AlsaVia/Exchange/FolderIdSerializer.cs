/*
 * Writes an IdEntry: base mailbox content from a MailboxBaseWriter created with no element name,
 * followed by the entry's Id string as a FolderId child in the types namespace.
 */
using System.Xml;
using System.Xml.Serialization;
namespace AlsaVia.Exchange 
{
	internal class FolderIdSerializer : ElementWriter<IdEntry> 
	{
		private MailboxBaseWriter mailboxBaseWriter_;

		public FolderIdSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) 
		{
			// A null name keeps the base writer from opening its own element, so its output merges
			// into this one ahead of FolderId.
			mailboxBaseWriter_ = MailboxBaseWriter.GetOrCreate(null, xmlNamespace);
		}

		public static FolderIdSerializer GetOrCreate(string elementName, string xmlNamespace)  
		{
			FolderIdSerializer serializer = NamespacedObjectRegistry.FindObject<FolderIdSerializer>(xmlNamespace + "/" + elementName);
			if (serializer == null) 
			{
				serializer = new FolderIdSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}

		public override void WriteXml(XmlWriter writer, IdEntry entry) 
		{
			if (ElementName != null) 
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			// The base content is written first; moving this call would change the order of
			// children.
			mailboxBaseWriter_.WriteXml(writer, entry);
			//FolderId
			ValueWriter.WriteString(writer, entry.Id, "FolderId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			if (ElementName != null) 
			{
				writer.WriteEndElement();
			}
		}
	}
}
