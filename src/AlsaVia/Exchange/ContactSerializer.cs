/*
 * Writes a RuleDefinition as a run of elements: Id, an optional SourceId through ItemIdWriter,
 * DisplayName, three booleans each gated by its own flag, and an optional FolderId through
 * ItemIdentitySerializer. Child serializers come from the registry as needed and are held in
 * fields of this shared instance.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class ContactSerializer: ElementWriter<RuleDefinition>
	{
		/// <summary>
		/// Both fields are set only when the related property is non-null; otherwise they keep what
		/// an earlier write left.
		/// </summary>
		private ItemIdWriter itemIdWriter;
		private ItemIdentitySerializer itemIdentitySerializer;
	
		public ContactSerializer(string elementName, string xmlNamespace): base(elementName, xmlNamespace)
		{
		}
	
		public static ContactSerializer GetOrCreate(string elementName, string xmlNamespace)
		{
			ContactSerializer serializer = NamespacedObjectRegistry.FindObject<ContactSerializer>(xmlNamespace + "/" + elementName);
			if(serializer == null)
			{
				serializer = new ContactSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}
		
		public override void WriteXml(XmlWriter writer, RuleDefinition rule)
		{
			if(ElementName != null)
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
	
			// Id and DisplayName are written with no checks; the elements between and after them
			// are conditional.
			ValueWriter.WriteString(writer, rule.RuleId, "Id", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if(rule.Sender!=null)
			{
				itemIdWriter = ItemIdWriter.GetOrCreate("SourceId", "http://schemas.microsoft.com/exchange/services/2006/types");
				itemIdWriter.WriteXml(writer, rule.Sender);
			}
	
			ValueWriter.WriteString(writer, rule.Action, "DisplayName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			// The gate and the written value are different properties: StopProcessing decides
			// whether IsWritable appears, and IsEnabled is its value. With StopProcessing false
			// and IsEnabled true, nothing is written.
			if(rule.StopProcessing)
				ValueWriter.WriteBoolean(writer, rule.IsEnabled, "IsWritable", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
	
			// Same pattern: MoveToFolder gates the element, and MarkAsRead is written as
			// IsQuickContact.
			if(rule.MoveToFolder)
				ValueWriter.WriteBoolean(writer, rule.MarkAsRead, "IsQuickContact", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
	
			// Forward gates the element, and Delete is written as IsHidden.
			if(rule.Forward)
				ValueWriter.WriteBoolean(writer, rule.Delete, "IsHidden", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
	
			// Alias is an AliasEntry, written as a FolderId element by ItemIdentitySerializer.
			if(rule.Alias!=null)
			{
				itemIdentitySerializer = ItemIdentitySerializer.GetOrCreate("FolderId", "http://schemas.microsoft.com/exchange/services/2006/types");
				itemIdentitySerializer.WriteXml(writer, rule.Alias);
			}
	
			if(ElementName != null)
				writer.WriteEndElement();
		}
	}
}
