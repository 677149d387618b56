/*
 * Writes RightsManagementData as rights-management XML in the types namespace, in a fixed order.
 * The order is decryption status, template id, template name, template description, nine
 * permission flags, IsOwner, then ContentOwner and ContentExpiryDate. The decryption status and
 * the ten boolean values are gated by their own Is...Set flags, while the five strings are always
 * passed to WriteNullableString. A null element name leaves out the enclosing element, and
 * GetOrCreate caches one instance per namespace and element name.
 */
using System;
using System.Xml;

using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
	internal class RightsManagementWriter : ElementWriter<RightsManagementData>
	{
		
		public RightsManagementWriter(String elementName, String xmlNamespace) : base(elementName, xmlNamespace)
		{
		}
		
		public static RightsManagementWriter GetOrCreate(String elementName, String xmlNamespace)
		{
			// As in every writer here, the key is the namespace, a slash and the element name. A
			// null name leaves the key ending in the slash.
			RightsManagementWriter instance = NamespacedObjectRegistry.FindObject<RightsManagementWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
            	instance  = new RightsManagementWriter(elementName, xmlNamespace);
            	NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
		}
		
		public override void WriteXml(XmlWriter writer, RightsManagementData data)
        {
            if (base.ElementName != null)
            {
                // The outer element's prefix comes from XmlNamespaceRegistry, while the children
                // below are named with an explicit namespace on each call.
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(base.XmlNamespace), base.ElementName, base.XmlNamespace);
            }
            // The decryption status is written only when IsOutgoingDecryptionStatusSet is set, so an unset OutgoingDecryptionStatus is not
            // emitted as a value.
            if (data.IsOutgoingDecryptionStatusSet)
            {
                // The status goes out through WriteInt, so it is written as a number rather than
                // through WriteEnum as enum values are elsewhere.
                ValueWriter.WriteInt(writer, data.OutgoingDecryptionStatus, "RightsManagedMessageDecryptionStatus", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // The template id, name and description strings are passed to WriteNullableString without any
            // check here.
            ValueWriter.WriteNullableString(writer, data.OutgoingTemplateId, "RmsTemplateId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // Name and description follow the id in that order, ahead of every permission flag.
            ValueWriter.WriteNullableString(writer, data.OutgoingTemplateName, "TemplateName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteNullableString(writer, data.OutgoingTemplateDescription, "TemplateDescription", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // Each permission follows the same pattern: the IsOutgoing...Set flag decides presence
            // and the Outgoing... flag just before it is the value. For example, IsOutgoingEditAllowedSet gates
            // EditAllowed and OutgoingEditAllowed supplies its value.
            if (data.IsOutgoingEditAllowedSet)
            {
                // With IsOutgoingEditAllowedSet true and OutgoingEditAllowed false, WriteBoolean
                // is still called with false. With the flag false, nothing is written whatever the
                // value. The separate flag is what lets an explicit false differ from an absent
                // permission.
                ValueWriter.WriteBoolean(writer, data.OutgoingEditAllowed, "EditAllowed", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (data.IsOutgoingReplyAllowedSet)
            {
                ValueWriter.WriteBoolean(writer, data.OutgoingReplyAllowed, "ReplyAllowed", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (data.IsOutgoingReplyAllAllowedSet)
            {
                ValueWriter.WriteBoolean(writer, data.OutgoingReplyAllAllowed, "ReplyAllAllowed", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (data.IsOutgoingForwardAllowedSet)
            {
                ValueWriter.WriteBoolean(writer, data.OutgoingForwardAllowed, "ForwardAllowed", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (data.IsOutgoingModifyRecipientsAllowedSet)
            {
                // ModifyRecipientsAllowed sits between ForwardAllowed and ExtractAllowed, and
                // moving any of these calls changes the element order in the output.
                ValueWriter.WriteBoolean(writer, data.OutgoingModifyRecipientsAllowed, "ModifyRecipientsAllowed", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (data.IsOutgoingExtractAllowedSet)
            {
                ValueWriter.WriteBoolean(writer, data.OutgoingExtractAllowed, "ExtractAllowed", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (data.IsOutgoingPrintAllowedSet)
            {
                ValueWriter.WriteBoolean(writer, data.OutgoingPrintAllowed, "PrintAllowed", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (data.IsOutgoingExportAllowedSet)
            {
                ValueWriter.WriteBoolean(writer, data.OutgoingExportAllowed, "ExportAllowed", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (data.IsOutgoingProgrammaticAccessAllowedSet)
            {
                // ProgrammaticAccessAllowed is the last of the nine permission flags; IsOwner and
                // the two trailing strings come after it.
                ValueWriter.WriteBoolean(writer, data.OutgoingProgrammaticAccessAllowed, "ProgrammaticAccessAllowed", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // IsOwner follows the same pairing, with IsOutgoingOwnerSet as the presence flag and OutgoingIsOwner as
            // the value.
            if (data.IsOutgoingOwnerSet)
            {
                ValueWriter.WriteBoolean(writer, data.OutgoingIsOwner, "IsOwner", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // ContentOwner and ContentExpiryDate are written after every flag, with no presence
            // check of their own.
            ValueWriter.WriteNullableString(writer, data.OutgoingContentOwner, "ContentOwner", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // The expiry date is handled as a string through WriteNullableString, not
            // WriteDateTime as MeetingWriter uses for its times, so no date formatting happens in
            // this class.
            ValueWriter.WriteNullableString(writer, data.OutgoingContentExpiryDate, "ContentExpiryDate", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (base.ElementName != null)
            {
                // Closes the outer element only when one was opened above, keeping start and end
                // calls balanced.
                writer.WriteEndElement();
            }
        }
	}
}
