/*
 * Serializes one reminder in a fixed child order: Subject, Location, three date-time values,
 * optional ItemId and RecurringMasterItemId, an optional ReminderGroup, and finally UID.
 * RemindersResponseWriter calls it for each entry of its Reminders list.
 */
using System;
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class ReminderWriter : ElementWriter<ReminderEntry>
    {
        /// <summary>
        /// One field serves both id elements. It is reassigned to the ItemId or the
        /// RecurringMasterItemId writer just before each use.
        /// </summary>
        private ItemIdWriter itemIdWriter;

        public ReminderWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
        }

        public static ReminderWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            ReminderWriter instance = NamespacedObjectRegistry.FindObject<ReminderWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new ReminderWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter writer, ReminderEntry reminder)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            ValueWriter.WriteString(writer, reminder.Subject, "Subject", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteString(writer, reminder.Location, "Location", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // Properties map to element names by position: StartTime goes to ReminderTime, EndTime
            // to StartDate, and ReminderTime to EndDate.
            ValueWriter.WriteDateTime(writer, reminder.StartTime, "ReminderTime", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteDateTime(writer, reminder.EndTime, "StartDate", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteDateTime(writer, reminder.ReminderTime, "EndDate", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (reminder.ItemId != null)
            {
                this.itemIdWriter = ItemIdWriter.GetOrCreate("ItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.itemIdWriter.WriteXml(writer, reminder.ItemId);
            }
            // FolderId is written by the same writer type but under the element name
            // RecurringMasterItemId, and only when it is non-null.
            if (reminder.FolderId != null)
            {
                this.itemIdWriter = ItemIdWriter.GetOrCreate("RecurringMasterItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.itemIdWriter.WriteXml(writer, reminder.FolderId);
            }
            // ReminderGroup is emitted only when IsDismissed is true. Group is cast to System.Enum
            // for the general enum writer.
            if (reminder.IsDismissed)
            {
                ValueWriter.WriteEnum(writer, (System.Enum)reminder.Group, "ReminderGroup", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // UID is taken from Text and always written last, after the optional elements.
            ValueWriter.WriteString(writer, reminder.Text, "UID", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
}
