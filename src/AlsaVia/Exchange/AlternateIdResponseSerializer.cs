/*
 * Turns a FolderIdResponse into XML: an optional wrapper element, then the shared response content
 * from a namespace-wide ResponseMessageSerializer2, then an AlternateId child when FolderId is not
 * null. Instances are cached by namespace and element name in NamespacedObjectRegistry, and
 * GetOrCreate is how callers obtain one.
 */
using System.Xml;
using System.Xml.Serialization;
namespace AlsaVia.Exchange 
{
	internal class AlternateIdResponseSerializer : ElementWriter<FolderIdResponse> 
	{
		private ResponseMessageSerializer2 _rootNodeDef;
		private MailboxBaseWriter mailboxBaseWriter_;

		public AlternateIdResponseSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) 
		{
			// Created with a null element name, so its content goes directly inside this element
			// instead of a nested wrapper of its own.
			_rootNodeDef = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}

		public static AlternateIdResponseSerializer GetOrCreate(string elementName, string xmlNamespace)  
		{
			AlternateIdResponseSerializer serializer = NamespacedObjectRegistry.FindObject<AlternateIdResponseSerializer>(xmlNamespace + "/" + elementName);
			if (serializer == null) 
			{
				serializer = new AlternateIdResponseSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}

		public override void WriteXml(XmlWriter writer, FolderIdResponse response) 
		{
			if (ElementName != null) 
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			// The shared content is written before AlternateId, so it always comes first among the
			// children.
			_rootNodeDef.WriteContent(writer, response);
			//AlternateId
			if (response.FolderId != null) 
			{
				// Looked up on every write; the field only keeps the last instance returned.
				mailboxBaseWriter_ = MailboxBaseWriter.GetOrCreate("AlternateId", "http://schemas.microsoft.com/exchange/services/2006/messages");
				mailboxBaseWriter_.WriteXml(writer, response.FolderId);
			}
			if (ElementName != null) 
			{
				writer.WriteEndElement();
			}
		}
	}
}
