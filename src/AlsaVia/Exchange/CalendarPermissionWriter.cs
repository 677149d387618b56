/*
 * Serializes a CalendarPermissionEntry inside an optional wrapper element. The shared
 * user-permission fields from UserPermissionElement come first. They are followed by the optional
 * ReadItems value and then the CalendarPermissionLevel value.
 */
using System.Xml;
using AlsaVia.Exchange;

namespace AlsaVia.Exchange
{
    class CalendarPermissionWriter : ElementWriter<CalendarPermissionEntry>
    {
        UserPermissionElement baseWriter;
        public CalendarPermissionWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            // The null element name makes the shared writer emit its user fields straight into
            // this element instead of inside a nested wrapper.
            baseWriter = UserPermissionElement.GetOrCreate(null, xmlNamespace);
        }

        public static CalendarPermissionWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            CalendarPermissionWriter instance = NamespacedObjectRegistry.FindObject<CalendarPermissionWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new CalendarPermissionWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }
        
        public override void WriteXml(XmlWriter xmlWriter, CalendarPermissionEntry entry)
        {
            if (ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            baseWriter.WriteUserPermission(xmlWriter, entry);
            // ReadItems appears only when the entry marks it as set. CalendarPermissionLevel below
            // is written on every call, so the output order is user fields, ReadItems if flagged,
            // then level.
            if (entry.IsReadAccessSet)
            {
                ValueWriter.WriteEnum(xmlWriter, entry.ReadAccess, "ReadItems", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            ValueWriter.WriteEnum(xmlWriter, entry.Level, "CalendarPermissionLevel", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // The wrapper is closed only if one was opened above, which keeps start and end calls
            // balanced when ElementName is null.
            if (ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }        
    }
}
