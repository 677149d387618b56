/*
 * Serializes a SetHoldRequest into an XML element that sets a hold on mailboxes. It writes the
 * shared base content, then ActionType, HoldId, Query, an optional Mailboxes list, Language,
 * IncludeNonIndexableItems, Deduplication, InPlaceHoldIdentity and ItemHoldPeriod in that fixed
 * order. Most values are always written; the Mailboxes list depends on a null check and two
 * booleans depend on flags. Instances are cached per namespace and element name in
 * NamespacedObjectRegistry.
 */
namespace AlsaVia.Exchange
{
    using System;
    using System.Xml;
    
    
    
    internal class SetHoldOnMailboxesWriter : ElementWriter<SetHoldRequest>
    {
        
        private ExchangeElement2 baseWriter;
        
        public SetHoldOnMailboxesWriter(string elementName, string xmlNamespace) : 
                base(elementName, xmlNamespace)
        {
            this.baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
        }
        
        public static SetHoldOnMailboxesWriter GetOrCreateSetHoldOnMailboxes(string elementName, string xmlNamespace)
        {
            // The key is namespace + "/" + elementName; if nothing is registered yet, a new writer
            // is created and registered.
            SetHoldOnMailboxesWriter reflectionSerializer = NamespacedObjectRegistry.FindObject<SetHoldOnMailboxesWriter>(xmlNamespace + "/" + elementName);
            if ((reflectionSerializer == null))
            {
                reflectionSerializer = new SetHoldOnMailboxesWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(reflectionSerializer);
            }
            return reflectionSerializer;
        }
        
        public override void WriteContent(System.Xml.XmlWriter writer, SetHoldRequest request)
        {
            // A null ElementName writes the children into the caller's open element, and the
            // matching end check skips the close.
            if ((this.ElementName != null))
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            this.baseWriter.WriteElement(writer, request);
            // ActionType, HoldId and Query have no guard and are written on every call, in this
            // order.
            ValueWriter.WriteEnum(writer, request.Action, "ActionType", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            ValueWriter.WriteString(writer, request.HoldId, "HoldId", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            ValueWriter.WriteString(writer, request.Query, "Query", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            if ((request.Mailboxes != null))
            {
                // Each mailbox string becomes a String child in the types namespace inside a
                // messages-namespace Mailboxes wrapper; a non-null empty list still gives an empty
                // Mailboxes element.
                writer.WriteStartElement("m", "Mailboxes", "http://schemas.microsoft.com/exchange/services/2006/messages");
                foreach (string mailbox in request.Mailboxes)
                {
                    ValueWriter.WriteString(writer, mailbox, "String", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
                }
                writer.WriteEndElement();
            }
            ValueWriter.WriteString(writer, request.Language, "Language", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            // IncludeNonIndexableItems is written only when AllowEmptyHold is true.
            if (request.AllowEmptyHold)
            {
                ValueWriter.WriteBoolean(writer, request.IncludeNonIndexable, "IncludeNonIndexableItems", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            }
            // Deduplication carries IncludeArchive and is written only when IncludeRecoverable is
            // true.
            if (request.IncludeRecoverable)
            {
                ValueWriter.WriteBoolean(writer, request.IncludeArchive, "Deduplication", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            }
            // InPlaceHoldIdentity takes Description and ItemHoldPeriod takes Comment; both are
            // written on every call.
            ValueWriter.WriteString(writer, request.Description, "InPlaceHoldIdentity", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            ValueWriter.WriteString(writer, request.Comment, "ItemHoldPeriod", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            if ((this.ElementName != null))
            {
                writer.WriteEndElement();
            }
        }
    }
}
