/*
 * Writes an IndexError as four child elements in the types namespace, in order: Code as Mailbox,
 * Count as ErrorCode, Description as ErrorMessage and IsFatal as IsArchive. No presence flag gates
 * them, so all four calls are made for every error. NonIndexableItemDetailsResultWriter obtains
 * this writer under the name "FailedMailbox" for each entry of its Errors list.
 */
using System;
using System.Linq;
using System.Xml;

using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
	internal class FailedMailboxWriter : ElementWriter<IndexError>
	{
		
		public FailedMailboxWriter(String elementName, String xmlNamespace) : base(elementName, xmlNamespace)
		{
		}
		
		public static FailedMailboxWriter GetOrCreate(String elementName, String xmlNamespace)
		{
			// For that use the lookup key is the types namespace followed by "/FailedMailbox". The
			// instance found or registered under it is the one returned.
			FailedMailboxWriter instance = NamespacedObjectRegistry.FindObject<FailedMailboxWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
            	instance  = new FailedMailboxWriter(elementName, xmlNamespace);
            	NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
		}
		
		public override void WriteXml(XmlWriter writer, IndexError error)
        {
            if (base.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(base.XmlNamespace), base.ElementName, base.XmlNamespace);
            }
            ValueWriter.WriteNullableString(writer, error.Code, "Mailbox", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // Count goes out through WriteInt, so ErrorCode is a number rather than a string here.
            ValueWriter.WriteInt(writer, error.Count, "ErrorCode", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteNullableString(writer, error.Description, "ErrorMessage", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteBoolean(writer, error.IsFatal, "IsArchive", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (base.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
	}
}
