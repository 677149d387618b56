/*
 * Writes an event element in this order: the status-event content, a TimeStamp, an identifier
 * chosen by the runtime type of itemChange.Operand, and an optional ParentFolderId taken from
 * itemChange.Source. MovedItemSerializer fetches this class with a null element name, so these
 * children are appended inside its own open element. The status-event writer is fetched once in
 * the constructor; the identifier serializers are fetched through GetOrCreate on each call.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	//-----------------------------------------------------------------------------
	// This is an class that represents an Exchange message element:
	//
	//	<xs:complexType name="MovedCopiedEvent">          
	//		<xs:all>															
	//			<xs:element name="Watermark" type="t:Int64"/>
	//			<xs:element name="TimeStamp" type="xs:dateTime"/>
	//			<xs:element name="ItemId" type="t:ItemId" minOccurs="0"/>                       
	//			<xs:element name="FolderId" type="t:FolderId" minOccurs="0"/>
	//			<xs:element name="ParentFolderId" type="t:FolderId" minOccurs="0"/>                                               
	//		</xs:all>                        
	// 	</xs:complexType>
	//-----------------------------------------------------------------------------
	internal class ItemChangeSerializer : ElementWriter<TypedExpressionPart>
	{
		/// <summary>
		/// Set once in the constructor. The other two fields are reassigned on each WriteXml call
		/// just before use.
		/// </summary>
		private StatusEventWriter statusEventWriter = null;
		private ItemIdWriter itemIdWriter = null;
		private ItemIdentitySerializer itemIdentitySerializer = null;

		//- CONSTRUCTORS ---------------------------------------------------------------
		public ItemChangeSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			statusEventWriter = StatusEventWriter.GetOrCreate(null, xmlNamespace);
		}

		public static ItemChangeSerializer GetOrCreate(string elementName, string xmlNamespace)
		{
			ItemChangeSerializer genericClass = NamespacedObjectRegistry.FindObject<ItemChangeSerializer>(xmlNamespace + "/" + elementName);
			if (genericClass == null)
				{
				genericClass = new ItemChangeSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(genericClass);
				}
			return genericClass;
		}

		//- METHODS ---------------------------------------------------------------
		public override void WriteXml(XmlWriter xmlWriter, TypedExpressionPart itemChange)
			{
			if (this.ElementName != null)
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			// The status-event content comes first, so its children precede TimeStamp in the
			// output.
			statusEventWriter.WriteXml(xmlWriter, itemChange);
			ValueWriter.WriteDateTime(xmlWriter, itemChange.Timestamp, "TimeStamp", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (itemChange.Operand != null)
				{
				// These are exact type tests. An EmailAddress operand is written as ItemId and an
				// AliasEntry operand as FolderId. Any other type, including subclasses of these
				// two, writes neither element.
				if (itemChange.Operand.GetType() == typeof(EmailAddress))
					{
					itemIdWriter = ItemIdWriter.GetOrCreate("ItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
					itemIdWriter.WriteXml(xmlWriter, (EmailAddress)itemChange.Operand);
					}
				if (itemChange.Operand.GetType() == typeof(AliasEntry))
					{
					// The same field also serves the ParentFolderId write below, so after a call
					// it holds whichever serializer was fetched last.
					itemIdentitySerializer = ItemIdentitySerializer.GetOrCreate("FolderId", "http://schemas.microsoft.com/exchange/services/2006/types");
					itemIdentitySerializer.WriteXml(xmlWriter, (AliasEntry)itemChange.Operand);
					}
				}
			if (itemChange.Source != null)
				{
				itemIdentitySerializer = ItemIdentitySerializer.GetOrCreate("ParentFolderId", "http://schemas.microsoft.com/exchange/services/2006/types");
				itemIdentitySerializer.WriteXml(xmlWriter, itemChange.Source);
				}
			if (this.ElementName != null)
				xmlWriter.WriteEndElement();
			}
	} // End of ItemChangeSerializer
} // End of namespace
