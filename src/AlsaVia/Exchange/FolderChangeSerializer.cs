using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	//-----------------------------------------------------------------------------
	// This is an class that represents an Exchange message element:
	//
	//	<xs:complexType name="NewMailEvent">          
	//		<xs:all>															
	//			<xs:element name="Watermark" type="t:Int64"/>
	//			<xs:element name="TimeStamp" type="xs:dateTime"/>
	//			<xs:element name="ItemId" type="t:ItemId" minOccurs="0"/>                       
	//			<xs:element name="FolderId" type="t:FolderId" minOccurs="0"/>
	//			<xs:element name="ParentFolderId" type="t:FolderId" minOccurs="0"/>            
	//			<xs:element name="UnreadCount" type="xs:int" minOccurs="0"/>               
	//		</xs:all>                        
	// 	</xs:complexType>
	//-----------------------------------------------------------------------------
	internal class FolderChangeSerializer : ElementWriter<CountedExpressionPart>
	{
		/// <summary>
		/// Shares the event content with ItemChangeSerializer, which writes it without a wrapper
		/// element.
		/// </summary>
		private ItemChangeSerializer itemChangeSerializer = null;

		//- CONSTRUCTORS ---------------------------------------------------------------
		public FolderChangeSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			// Passing a null name makes the inner writer emit children only, so they land directly
			// inside this element.
			itemChangeSerializer = ItemChangeSerializer.GetOrCreate(null, xmlNamespace);
		}

		public static FolderChangeSerializer GetOrCreate(string elementName, string xmlNamespace)
		{
			FolderChangeSerializer genericClass = NamespacedObjectRegistry.FindObject<FolderChangeSerializer>(xmlNamespace + "/" + elementName);
			if (genericClass == null)
				{
				genericClass = new FolderChangeSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(genericClass);
				}
			return genericClass;
		}

		//- METHODS ---------------------------------------------------------------
		public override void WriteXml(XmlWriter xmlWriter, CountedExpressionPart folderChange)
			{
			if (this.ElementName != null)
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			itemChangeSerializer.WriteXml(xmlWriter, folderChange);
			// IsPartial decides whether UnreadCount is present. When it is false the element is
			// left out entirely, instead of being written as zero.
			if (folderChange.IsPartial)
				ValueWriter.WriteInt32(xmlWriter, folderChange.Count, "UnreadCount", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			// Must mirror the start-element condition so the document stays balanced when no
			// element name is given.
			if (this.ElementName != null)
				xmlWriter.WriteEndElement();
			}
	} // End of FolderChangeSerializer
} // End of namespace
