/*
 * Writes a DistinguishedFolderIdentity: an optional wrapper, content from a CachedXmlElement base
 * serializer, then Id from the FolderName enum, ChangeKey, and an optional Mailbox through
 * MailboxSerializer. The base serializer is fixed at construction, while the mailbox serializer is
 * fetched during each write that needs it.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class DistinguishedFolderIdSerializer: ElementWriter<DistinguishedFolderIdentity>
	{
		/// <summary>
		/// Fetched once, in the constructor, under a null element name and this serializer's
		/// namespace, and shared through the registry.
		/// </summary>
		private CachedXmlElement baseSerializer;
		private MailboxSerializer mailboxSerializer;
	
		public DistinguishedFolderIdSerializer(string elementName, string xmlNamespace): base(elementName, xmlNamespace)
		{
			baseSerializer = CachedXmlElement.GetOrCreate(null, xmlNamespace);
		}
	
		public static DistinguishedFolderIdSerializer GetOrCreate(string elementName, string xmlNamespace)
		{
			DistinguishedFolderIdSerializer serializer = NamespacedObjectRegistry.FindObject<DistinguishedFolderIdSerializer>(xmlNamespace + "/" + elementName);
			if(serializer == null)
			{
				serializer = new DistinguishedFolderIdSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}
		
		public override void WriteXml(XmlWriter writer, DistinguishedFolderIdentity folderId)
		{
			if(ElementName != null)
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
	
			// Base content is written first, so it comes before Id and ChangeKey.
			baseSerializer.WriteElement(writer, folderId);
			// Id and ChangeKey use WriteOptions.NameOnly, while the other children use Default2.
			ValueWriter.WriteEnum(writer, folderId.FolderName, "Id", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			ValueWriter.WriteString(writer, folderId.ChangeKey, "ChangeKey", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			// Without a Mailbox no Mailbox element is written and the field is left unchanged.
			if(folderId.Mailbox!=null)
			{
				mailboxSerializer = MailboxSerializer.GetOrCreate("Mailbox", "http://schemas.microsoft.com/exchange/services/2006/types");
				mailboxSerializer.WriteXml(writer, folderId.Mailbox);
			}
	
			if(ElementName != null)
				writer.WriteEndElement();
		}
	}
}
