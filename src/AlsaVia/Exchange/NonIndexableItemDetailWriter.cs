/*
 * Serializes an IndexedItem into a fixed sequence of child elements, wrapped in an element named
 * by ElementName unless that name is null. GetOrCreate caches one writer per namespace and element
 * name in NamespacedObjectRegistry, so callers share instances. WriteXml writes the scalar fields
 * through ValueWriter and hands a present ItemId to the cached ItemIdWriter registered as ItemId
 * in the types namespace. Two children are skipped when their value or flag is absent, and the
 * rest are always written.
 */
using System;
using System.Xml;

using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// Writes one non-indexable item detail. The child order is fixed and must be kept.
	/// </summary>
	internal class NonIndexableItemDetailWriter : ElementWriter<IndexedItem>
	{
		/// <summary>
		/// Set only inside WriteXml when an item carries an ItemId, so it stays null until such an
		/// item is written.
		/// </summary>
		ItemIdWriter itemIdWriter;
		
		public NonIndexableItemDetailWriter(String elementName, String xmlNamespace) : base(elementName, xmlNamespace)
		{
		}
		
		public static NonIndexableItemDetailWriter GetOrCreate(String elementName, String xmlNamespace)
		{
			// The lookup key joins the namespace and the name with a slash, so a null name gives a
			// key ending in the slash.
			NonIndexableItemDetailWriter instance = NamespacedObjectRegistry.FindObject<NonIndexableItemDetailWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
            	instance  = new NonIndexableItemDetailWriter(elementName, xmlNamespace);
            	NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
		}
		
		public override void WriteXml(XmlWriter writer, IndexedItem detail)
        {
            // This check and the one that closes the element must stay in step, or the element is
            // left open.
            if (base.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(base.XmlNamespace), base.ElementName, base.XmlNamespace);
            }
            // ItemId is written only when it is non-null.
            if (detail.ItemId != null)
            {
                this.itemIdWriter = ItemIdWriter.GetOrCreate("ItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.itemIdWriter.WriteXml(writer, detail.ItemId);
            }
            // ErrorType has no presence flag, so ErrorCode is written for every item, including
            // when it holds the enum's default value.
            ValueWriter.WriteEnum(writer, detail.ErrorType, "ErrorCode", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteNullableString(writer, detail.Name, "ErrorDescription", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // The property names differ from the element names: IsIndexed goes to
            // IsPartiallyIndexed and IsSearchable to IsPermanentFailure. Both are always written.
            ValueWriter.WriteBoolean(writer, detail.IsIndexed, "IsPartiallyIndexed", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteBoolean(writer, detail.IsSearchable, "IsPermanentFailure", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // Path goes to SortValue and Size goes to AttemptCount.
            ValueWriter.WriteNullableString(writer, detail.Path, "SortValue", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // AttemptCount has no presence check, so a Size of 0 is written as it is.
            ValueWriter.WriteInt(writer, detail.Size, "AttemptCount", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // LastAttemptTime is written only when IsIndexedTimeSet is true.
            if (detail.IsIndexedTimeSet)
            {
                ValueWriter.WriteDateTime(writer, detail.IndexedTime, "LastAttemptTime", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // AdditionalInfo comes after the optional LastAttemptTime, so it stays last whether or
            // not that time is present.
            ValueWriter.WriteNullableString(writer, detail.Message, "AdditionalInfo", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (base.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
	}
}
