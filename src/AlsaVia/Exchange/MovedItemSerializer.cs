/*
 * Writes a moved-or-copied event: the full ItemChangeSerializer content first, then the item's old
 * location. ItemChangeSerializer is fetched with a null element name, so it writes no wrapper, and
 * its status-event, TimeStamp and identifier children go straight into this element. After those,
 * movedItem.Argument selects OldItemId or OldFolderId by exact runtime type, and
 * movedItem.Reference, when present, becomes OldParentFolderId.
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
	//			<xs:element name="OldItemId" type="t:ItemId" minOccurs="0"/>                       
	//			<xs:element name="OldFolderId" type="t:FolderId" minOccurs="0"/>
	//			<xs:element name="OldParentFolderId" type="t:FolderId" minOccurs="0"/>                                                                    
	//		</xs:all>                        
	// 	</xs:complexType>
	//-----------------------------------------------------------------------------
	internal class MovedItemSerializer : ElementWriter<ExtendedExpressionPart>
	{
		/// <summary>
		/// Obtained once in the constructor. The ExtendedExpressionPart is passed to it directly,
		/// so both the current identifiers and the Old* identifiers are read from the same object.
		/// </summary>
		private ItemChangeSerializer itemChangeSerializer = null;
		private ItemIdWriter itemIdWriter = null;
		private ItemIdentitySerializer itemIdentitySerializer = null;

		//- CONSTRUCTORS ---------------------------------------------------------------
		public MovedItemSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			itemChangeSerializer = ItemChangeSerializer.GetOrCreate(null, xmlNamespace);
		}

		public static MovedItemSerializer GetOrCreate(string elementName, string xmlNamespace)
		{
			MovedItemSerializer genericClass = NamespacedObjectRegistry.FindObject<MovedItemSerializer>(xmlNamespace + "/" + elementName);
			if (genericClass == null)
				{
				genericClass = new MovedItemSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(genericClass);
				}
			return genericClass;
		}

		//- METHODS ---------------------------------------------------------------
		public override void WriteXml(XmlWriter xmlWriter, ExtendedExpressionPart movedItem)
			{
			if (this.ElementName != null)
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			itemChangeSerializer.WriteXml(xmlWriter, movedItem);
			if (movedItem.Argument != null)
				{
				// Same dispatch as in ItemChangeSerializer, but on Argument: EmailAddress gives
				// OldItemId and AliasEntry gives OldFolderId. Any other type, subclasses included,
				// writes nothing.
				if (movedItem.Argument.GetType() == typeof(EmailAddress))
					{
					itemIdWriter = ItemIdWriter.GetOrCreate("OldItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
					itemIdWriter.WriteXml(xmlWriter, (EmailAddress)movedItem.Argument);
					}
				if (movedItem.Argument.GetType() == typeof(AliasEntry))
					{
					itemIdentitySerializer = ItemIdentitySerializer.GetOrCreate("OldFolderId", "http://schemas.microsoft.com/exchange/services/2006/types");
					itemIdentitySerializer.WriteXml(xmlWriter, (AliasEntry)movedItem.Argument);
					}
				}
			if (movedItem.Reference != null)
				{
				// Fetched on each call, replacing whatever the OldFolderId branch stored in the
				// same field.
				itemIdentitySerializer = ItemIdentitySerializer.GetOrCreate("OldParentFolderId", "http://schemas.microsoft.com/exchange/services/2006/types");
				itemIdentitySerializer.WriteXml(xmlWriter, movedItem.Reference);
				}
			if (this.ElementName != null)
				xmlWriter.WriteEndElement();
			}
	} // End of MovedItemSerializer
} // End of namespace
