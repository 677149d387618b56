/*
 * Serializes a MultiListOperation into three optional lists, each written after the base content
 * from the null-named ExchangeElement2 writer: To becomes m:ContactIds, Cc becomes m:GroupIds, and
 * Items becomes m:ExtendedProperties. Each identity entry is routed by its exact runtime type to
 * one of four writers: ranges, occurrence, item id or recurring master. Each writer is fetched by
 * element name and namespace as it is needed. The writer fields keep only the writer used last,
 * and each is reassigned before every use.
 */
using System.Xml;
using System.Xml.Schema;

namespace AlsaVia.Exchange
{
internal class ContactGroupWriter:ElementWriter<MultiListOperation>
{
	private ExchangeElement2 baseWriter;
	private OccurrenceItemIdWriter occurrenceItemIdWriter;
	private ItemRangesWriter itemRangesWriter;
	private ItemIdWriter itemIdWriter;
	private RecurringMasterItemIdWriter recurringMasterItemIdWriter;
	private ExtendedFieldUriSerializer extendedPropertyWriter;
	public ContactGroupWriter(string elementName,string xmlNamespace) : base(elementName,xmlNamespace)
	{
		this.baseWriter=ExchangeElement2.GetOrCreate(null,xmlNamespace);
	}
	public static ContactGroupWriter Create(string elementName,string xmlNamespace)
	{
		ContactGroupWriter instance=NamespacedObjectRegistry.FindObject<ContactGroupWriter>(xmlNamespace+"/"+elementName);
		if(instance==null)
		{
			instance=new ContactGroupWriter(elementName,xmlNamespace);
			NamespacedObjectRegistry.RegisterObject(instance);
		}
		return instance;
	}
	public override void WriteXml(System.Xml.XmlWriter writer, MultiListOperation value)
	{
		if(this.ElementName!=null)
		{
			writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace),this.ElementName,this.XmlNamespace);
		}
		this.baseWriter.WriteElement(writer,value);
		if(value.To!=null)
		{
			// Only null skips this block, so an empty To still produces an empty ContactIds
			// element.
			writer.WriteStartElement("m","ContactIds","http://schemas.microsoft.com/exchange/services/2006/messages");
			foreach(ItemIdentity itemId in value.To)
			{
				// Matching uses GetType()==typeof rather than a type test, so a subclass of one of
				// these four types matches no branch and is left out silently. The same goes for
				// any other ItemIdentity type. Entries must be non-null, because GetType on null
				// throws NullReferenceException.
				if(itemId.GetType()==typeof(ItemReference))
				{
					this.occurrenceItemIdWriter=OccurrenceItemIdWriter.GetOrCreate("RecurringMasterItemId","http://schemas.microsoft.com/exchange/services/2006/types");
					this.occurrenceItemIdWriter.WriteXml(writer,(ItemReference)itemId);
				}
				// An object has exactly one runtime type, so at most one of these branches fires
				// per entry and the if chain needs no else.
				if(itemId.GetType()==typeof(ContactAddressBook))
				{
					this.itemRangesWriter=ItemRangesWriter.GetOrCreate("RecurringMasterItemIdRanges","http://schemas.microsoft.com/exchange/services/2006/types");
					this.itemRangesWriter.WriteXml(writer,(ContactAddressBook)itemId);
				}
				if(itemId.GetType()==typeof(EmailAddress))
				{
					this.itemIdWriter=ItemIdWriter.GetOrCreate("ItemId","http://schemas.microsoft.com/exchange/services/2006/types");
					this.itemIdWriter.WriteXml(writer,(EmailAddress)itemId);
				}
				if(itemId.GetType()==typeof(AttachmentReference))
				{
					this.recurringMasterItemIdWriter=RecurringMasterItemIdWriter.GetOrCreate("OccurrenceItemId","http://schemas.microsoft.com/exchange/services/2006/types");
					this.recurringMasterItemIdWriter.WriteXml(writer,(AttachmentReference)itemId);
				}
			}
			writer.WriteEndElement();
		}
		if(value.Cc!=null)
		{
			writer.WriteStartElement("m","GroupIds","http://schemas.microsoft.com/exchange/services/2006/messages");
			// The branches here are tested in a different order than in the To loop. With exact
			// type matching each entry still hits at most one branch, so an entry writes the same
			// output in either list.
			foreach(ItemIdentity itemId in value.Cc)
			{
				if(itemId.GetType()==typeof(ContactAddressBook))
				{
					this.itemRangesWriter=ItemRangesWriter.GetOrCreate("RecurringMasterItemIdRanges","http://schemas.microsoft.com/exchange/services/2006/types");
					this.itemRangesWriter.WriteXml(writer,(ContactAddressBook)itemId);
				}
				if(itemId.GetType()==typeof(AttachmentReference))
				{
					this.recurringMasterItemIdWriter=RecurringMasterItemIdWriter.GetOrCreate("OccurrenceItemId","http://schemas.microsoft.com/exchange/services/2006/types");
					this.recurringMasterItemIdWriter.WriteXml(writer,(AttachmentReference)itemId);
				}
				if(itemId.GetType()==typeof(ItemReference))
				{
					this.occurrenceItemIdWriter=OccurrenceItemIdWriter.GetOrCreate("RecurringMasterItemId","http://schemas.microsoft.com/exchange/services/2006/types");
					this.occurrenceItemIdWriter.WriteXml(writer,(ItemReference)itemId);
				}
				if(itemId.GetType()==typeof(EmailAddress))
				{
					this.itemIdWriter=ItemIdWriter.GetOrCreate("ItemId","http://schemas.microsoft.com/exchange/services/2006/types");
					this.itemIdWriter.WriteXml(writer,(EmailAddress)itemId);
				}
			}
			writer.WriteEndElement();
		}
		if(value.Items!=null)
		{
			// The wrapper element is in the messages namespace, while each path inside it gets an
			// ExtendedProperty element in the types namespace.
			writer.WriteStartElement("m","ExtendedProperties","http://schemas.microsoft.com/exchange/services/2006/messages");
			foreach(ExtendedPropertyPath property in value.Items)
			{
				this.extendedPropertyWriter=ExtendedFieldUriSerializer.GetCached("ExtendedProperty","http://schemas.microsoft.com/exchange/services/2006/types");
				this.extendedPropertyWriter.WriteXml(writer,property);
			}
			writer.WriteEndElement();
		}
		if(this.ElementName!=null)
		{
			writer.WriteEndElement();
		}
	}
}}
