/*
 * Writes a recipient list: up to five optional paging values, then one Mailbox child for each
 * qualifying entry of options.Items. Each paging value is emitted only when its paired boolean on
 * SyncOptions is true, and the value and its gate are different members; for example, Limit is
 * gated by Ascending. PagingInfoSerializer reaches this class under the DLExpansion name in the
 * messages namespace, while every child written here goes into the types namespace.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	//-----------------------------------------------------------------------------
	// This is an class that represents an Exchange message element:
	//
	//	<xs:complexType name="ArrayOfRecipients">
	//		<xs:sequence>
	//			<xs:element name="IndexedPagingOffset" type="xs:int" minOccurs="0" />
	//			<xs:element name="NumeratorOffset" type="xs:int" minOccurs="0" />
	//			<xs:element name="AbsoluteDenominator" type="xs:int" minOccurs="0" />
	//			<xs:element name="IncludesLastItemInRange" type="xs:boolean" minOccurs="0" />
	//			<xs:element name="TotalItemsInView" type="xs:int" minOccurs="0" />
	//			<xs:element name="Mailbox" type="t:EmailAddressType" minOccurs="0" maxOccurs="unbounded" />
	//		</xs:sequence>
	//	</xs:complexType>
	//-----------------------------------------------------------------------------
	internal class DLExpansionSerializer : ElementWriter<SyncOptions>
	{
		/// <summary>
		/// Reassigned from GetOrCreate inside the loop for each mailbox rather than in the
		/// constructor. It stays null until the first qualifying entry is written.
		/// </summary>
		private MailboxSerializer mailboxSerializer = null;

		//- CONSTRUCTORS ---------------------------------------------------------------
		public DLExpansionSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
		}

		public static DLExpansionSerializer GetOrCreate(string elementName, string xmlNamespace)
		{
			DLExpansionSerializer genericClass = NamespacedObjectRegistry.FindObject<DLExpansionSerializer>(xmlNamespace + "/" + elementName);
			if (genericClass == null)
				{
				genericClass = new DLExpansionSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(genericClass);
				}
			return genericClass;
		}

		//- METHODS ---------------------------------------------------------------
		public override void WriteXml(XmlWriter xmlWriter, SyncOptions options)
			{
			if (this.ElementName != null)
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			// The five paging children are written in schema order, and each check is independent.
			// For example, Ascending true with Limit 20 and every other gate false writes only
			// IndexedPagingOffset with the value 20.
			if (options.Ascending)
				ValueWriter.WriteInt32(xmlWriter, options.Limit, "IndexedPagingOffset", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			if (options.Distinct)
				ValueWriter.WriteInt32(xmlWriter, options.Skip, "NumeratorOffset", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			if (options.Verbose)
				ValueWriter.WriteInt32(xmlWriter, options.Timeout, "AbsoluteDenominator", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			if (options.Cached)
				ValueWriter.WriteBoolean(xmlWriter, options.Strict, "IncludesLastItemInRange", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			if (options.Debug)
				ValueWriter.WriteInt32(xmlWriter, options.Retries, "TotalItemsInView", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			if (options.Items != null)
				{     
				foreach (MailboxAddress mailbox in options.Items)
					{
					// This is an exact type comparison. An entry whose runtime type derives from
					// MailboxAddress fails the test and is left out of the output without notice.
					if (mailbox.GetType() == typeof(MailboxAddress))
						{
						mailboxSerializer = MailboxSerializer.GetOrCreate("Mailbox", "http://schemas.microsoft.com/exchange/services/2006/types");
						mailboxSerializer.WriteXml(xmlWriter, mailbox);
						}
					}
				}
			if (this.ElementName != null)
				xmlWriter.WriteEndElement();
			}
	} // End of DLExpansionSerializer
} // End of namespace
