using System;
using System.Xml;

using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// Writes rights-management data. Each permission flag is paired with a separate presence flag.
	/// </summary>
	internal class RightsManagementWriter : ElementWriter<RightsManagementData>
	{
		
		public RightsManagementWriter(String elementName, String xmlNamespace) : base(elementName, xmlNamespace)
		{
		}
		
		public static RightsManagementWriter GetOrCreate(String elementName, String xmlNamespace)
		{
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
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(base.XmlNamespace), base.ElementName, base.XmlNamespace);
            }
            // The decryption status is written only when bool_0 is set, so an unset int_0 is not
            // emitted as a value.
            if (data.bool_0)
            {
                ValueWriter.WriteInt(writer, data.int_0, "RightsManagedMessageDecryptionStatus", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // The template id, name and description strings are passed to method_6 without any
            // check here.
            ValueWriter.WriteNullableString(writer, data.string_0, "RmsTemplateId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteNullableString(writer, data.string_1, "TemplateName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteNullableString(writer, data.string_2, "TemplateDescription", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // Each permission follows the same pattern: the even-numbered flag decides presence
            // and the odd-numbered flag just before it is the value. For example, bool_2 gates
            // EditAllowed and bool_1 supplies its value.
            if (data.bool_2)
            {
                ValueWriter.WriteBoolean(writer, data.bool_1, "EditAllowed", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (data.bool_4)
            {
                ValueWriter.WriteBoolean(writer, data.bool_3, "ReplyAllowed", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (data.bool_6)
            {
                ValueWriter.WriteBoolean(writer, data.bool_5, "ReplyAllAllowed", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (data.bool_8)
            {
                ValueWriter.WriteBoolean(writer, data.bool_7, "ForwardAllowed", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (data.bool_10)
            {
                ValueWriter.WriteBoolean(writer, data.bool_9, "ModifyRecipientsAllowed", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (data.bool_12)
            {
                ValueWriter.WriteBoolean(writer, data.bool_11, "ExtractAllowed", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (data.bool_14)
            {
                ValueWriter.WriteBoolean(writer, data.bool_13, "PrintAllowed", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (data.bool_16)
            {
                ValueWriter.WriteBoolean(writer, data.bool_15, "ExportAllowed", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (data.bool_18)
            {
                ValueWriter.WriteBoolean(writer, data.bool_17, "ProgrammaticAccessAllowed", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // IsOwner follows the same pairing, with bool_20 as the presence flag and bool_19 as
            // the value.
            if (data.bool_20)
            {
                ValueWriter.WriteBoolean(writer, data.bool_19, "IsOwner", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // ContentExpiryDate is written from a string, so no date formatting is applied here.
            ValueWriter.WriteNullableString(writer, data.string_3, "ContentOwner", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteNullableString(writer, data.string_4, "ContentExpiryDate", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (base.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
	}
}
