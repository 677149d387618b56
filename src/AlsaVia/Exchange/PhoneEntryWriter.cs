/*
 * Writes a DepartmentEntry as a phone record of three strings in the types namespace: Name as
 * OriginalPhoneString, Code as PhoneString and Manager as Type. They are written in that order,
 * with no presence flags. PersonaWriter uses this writer under the name "Phone" for each entry of
 * its Departments list. GetOrCreate returns the registered instance or makes and registers one.
 */
using System;
using System.Xml;

using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
	internal class PhoneEntryWriter : ElementWriter<DepartmentEntry>
	{
		
		public PhoneEntryWriter(String elementName, String xmlNamespace) : base(elementName, xmlNamespace)
		{
		}
		
		public static PhoneEntryWriter GetOrCreate(String elementName, String xmlNamespace)
		{
			PhoneEntryWriter instance = NamespacedObjectRegistry.FindObject<PhoneEntryWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
            	instance  = new PhoneEntryWriter(elementName, xmlNamespace);
            	NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
		}
		
		public override void WriteXml(XmlWriter writer, DepartmentEntry entry)
        {
            if (base.ElementName != null)
            {
                // When ElementName is null, the three values are written without an enclosing
                // element, into whatever element the caller has open.
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(base.XmlNamespace), base.ElementName, base.XmlNamespace);
            }
            ValueWriter.WriteNullableString(writer, entry.Name, "OriginalPhoneString", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteNullableString(writer, entry.Code, "PhoneString", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteNullableString(writer, entry.Manager, "Type", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (base.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
	}
}
