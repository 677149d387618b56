/*
 * Writes a distribution-list expansion response: the common response-message content, then up to
 * five gated paging values, then the DLExpansion recipient list. Each paging value sits behind its
 * own boolean on SyncStateResponse; for example, PageSize is written as IndexedPagingOffset only
 * when IncludeDeleted is true. The recipient list is delegated to DLExpansionSerializer, which
 * writes the same five paging names again, in the types namespace, from response.Options.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	//-----------------------------------------------------------------------------
	// This is an class that represents an Exchange message element:
	//
	//	<define name="message.ExpandDLResponseMessage">
	// 		<element name="m:IndexedPagingOffset">
	//			<ref name="type.int"/>
	//		</element>                                        
	// 		<element name="m:NumeratorOffset">
	//			<ref name="type.int"/>
	//		</element>                                        
	// 		<element name="m:AbsoluteDenominator">
	//			<ref name="type.int"/>
	//		</element>                                        
	// 		<element name="m:IncludesLastItemInRange">
	//			<ref name="type.boolean"/>
	//		</element>                                        
	// 		<element name="m:TotalItemsInView">
	//			<ref name="type.int"/>
	//		</element>                                        
	// 		<element name="m:DLExpansion" ns="m">
	//			<ref name="type.ArrayOfRecipients"/>
	//		</element>                                        
	// 	</define>                        
	//-----------------------------------------------------------------------------
	internal class PagingInfoSerializer : ElementWriter<SyncStateResponse>
	{
		private ResponseMessageSerializer2 responseMessageSerializer = null;
		/// <summary>
		/// Filled from GetOrCreate only when response.Options is present, so it stays null on
		/// instances that have never written Options.
		/// </summary>
		private DLExpansionSerializer dlExpansionSerializer = null;

		//- CONSTRUCTORS ---------------------------------------------------------------
		public PagingInfoSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}

		public static PagingInfoSerializer GetOrCreate(string elementName, string xmlNamespace)
		{
			PagingInfoSerializer genericClass = NamespacedObjectRegistry.FindObject<PagingInfoSerializer>(xmlNamespace + "/" + elementName);
			if (genericClass == null)
				{
				genericClass = new PagingInfoSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(genericClass);
				}
			return genericClass;
		}

		//- METHODS ---------------------------------------------------------------
		public override void WriteXml(XmlWriter xmlWriter, SyncStateResponse response)
			{
			if (this.ElementName != null)
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			responseMessageSerializer.WriteContent(xmlWriter, response);
			// Worked case: IncludeDeleted true with PageSize 50, IncludeHidden false, and
			// Recursive true with Depth 3. This writes IndexedPagingOffset 50 and
			// AbsoluteDenominator 3 and skips NumeratorOffset. The remaining gates work the same
			// way.
			if (response.IncludeDeleted)
				ValueWriter.WriteInt32(xmlWriter, response.PageSize, "IndexedPagingOffset", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.NameOnly);
			if (response.IncludeHidden)
				ValueWriter.WriteInt32(xmlWriter, response.Offset, "NumeratorOffset", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.NameOnly);
			if (response.Recursive)
				ValueWriter.WriteInt32(xmlWriter, response.Depth, "AbsoluteDenominator", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.NameOnly);
			// This is the only boolean value written here. Flat supplies the
			// IncludesLastItemInRange value, while Compact decides whether the element appears at
			// all.
			if (response.Compact)
				ValueWriter.WriteBoolean(xmlWriter, response.Flat, "IncludesLastItemInRange", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.NameOnly);
			if (response.Enabled)
				ValueWriter.WriteInt32(xmlWriter, response.Version, "TotalItemsInView", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.NameOnly);
			if (response.Options != null)
				{
				// The element name and the messages namespace are fixed, so every call that has
				// Options looks up the same registry key.
				dlExpansionSerializer = DLExpansionSerializer.GetOrCreate("DLExpansion", "http://schemas.microsoft.com/exchange/services/2006/messages");
				dlExpansionSerializer.WriteXml(xmlWriter, response.Options);
				}
			if (this.ElementName != null)
				xmlWriter.WriteEndElement();
			}
	} // End of PagingInfoSerializer
} // End of namespace
