/*
 * Writes a GetItemRequest after the base content from the null-named ExchangeElement2 writer. Two
 * booleans follow, IncludeMimeContent as IsJunk and IncludeBody as MoveItem, then an m:ItemIds
 * list. Each ItemIds entry is routed on its exact runtime type to the ranges, occurrence, item id
 * or recurring-master writer, the same four-way routing ContactGroupWriter uses.
 */
using System.Xml;
using System.Xml.Schema;

namespace AlsaVia.Exchange
{
internal class ItemMoveWriter:ElementWriter<GetItemRequest>
{
	private ExchangeElement2 baseWriter;
	private ItemRangesWriter itemRangesWriter;
	private OccurrenceItemIdWriter occurrenceItemIdWriter;
	private ItemIdWriter itemIdWriter;
	private RecurringMasterItemIdWriter recurringMasterItemIdWriter;
	public ItemMoveWriter(string elementName,string xmlNamespace) : base(elementName,xmlNamespace)
	{
		this.baseWriter=ExchangeElement2.GetOrCreate(null,xmlNamespace);
	}
	public static ItemMoveWriter Create(string elementName,string xmlNamespace)
	{
		ItemMoveWriter instance=NamespacedObjectRegistry.FindObject<ItemMoveWriter>(xmlNamespace+"/"+elementName);
		if(instance==null)
		{
			instance=new ItemMoveWriter(elementName,xmlNamespace);
			NamespacedObjectRegistry.RegisterObject(instance);
		}
		return instance;
	}
	public override void WriteXml(System.Xml.XmlWriter writer, GetItemRequest value)
	{
		if(this.ElementName!=null)
		{
			writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace),this.ElementName,this.XmlNamespace);
		}
		this.baseWriter.WriteElement(writer,value);
		// Unlike the string values written elsewhere in this namespace, these booleans use
		// WriteOptions.NameOnly. Both are passed to ValueWriter on every call, since a bool has no
		// null to test.
		ValueWriter.WriteBoolean(writer,value.IncludeMimeContent,"IsJunk","http://schemas.microsoft.com/exchange/services/2006/messages",WriteOptions.NameOnly);
		ValueWriter.WriteBoolean(writer,value.IncludeBody,"MoveItem","http://schemas.microsoft.com/exchange/services/2006/messages",WriteOptions.NameOnly);
		// Only null skips the list, so an empty ItemIds still writes an empty ItemIds element.
		if(value.ItemIds!=null)
		{
			writer.WriteStartElement("m","ItemIds","http://schemas.microsoft.com/exchange/services/2006/messages");
			// Entries of any other type, or of subclasses of the four tested types, match no
			// branch and produce nothing. A null entry throws NullReferenceException at GetType.
			foreach(ItemIdentity itemId in value.ItemIds)
			{
				// Each entry hits at most one branch, since its exact type can equal only one of
				// the four.
				if(itemId.GetType()==typeof(ContactAddressBook))
				{
					this.itemRangesWriter=ItemRangesWriter.GetOrCreate("RecurringMasterItemIdRanges","http://schemas.microsoft.com/exchange/services/2006/types");
					this.itemRangesWriter.WriteXml(writer,(ContactAddressBook)itemId);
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
				if(itemId.GetType()==typeof(AttachmentReference))
				{
					this.recurringMasterItemIdWriter=RecurringMasterItemIdWriter.GetOrCreate("OccurrenceItemId","http://schemas.microsoft.com/exchange/services/2006/types");
					this.recurringMasterItemIdWriter.WriteXml(writer,(AttachmentReference)itemId);
				}
			}
			writer.WriteEndElement();
		}
		if(this.ElementName!=null)
		{
			writer.WriteEndElement();
		}
	}
}}
