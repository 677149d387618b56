/*
 * Serializes a reminders response. Common response content from an unnamed
 * ResponseMessageSerializer2 comes first. It is followed by an m:Reminders list in the messages
 * namespace, whose items ReminderWriter writes as Reminder elements in the types namespace.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class RemindersResponseWriter : ElementWriter<ReminderResponse>
    {
        private ResponseMessageSerializer2 baseWriter;
        private ReminderWriter reminderWriter;

        public RemindersResponseWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            // The null element name makes the base serializer write its content inline inside this
            // element.
            this.baseWriter = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
        }

        public static RemindersResponseWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            RemindersResponseWriter instance = NamespacedObjectRegistry.FindObject<RemindersResponseWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new RemindersResponseWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter writer, ReminderResponse response)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // The shared response content comes before the Reminders list.
            this.baseWriter.WriteContent(writer, response);
            // A null Reminders omits the list, while an empty array writes an empty Reminders
            // element.
            if (response.Reminders != null)
            {
                writer.WriteStartElement("m", "Reminders", "http://schemas.microsoft.com/exchange/services/2006/messages");
                ReminderEntry[] array = response.Reminders;
                for (int i = 0; i < array.Length; i++)
                {
                    ReminderEntry reminder = array[i];
                    // GetOrCreate is called for every item and reuses a registered instance
                    // whenever the lookup finds one.
                    this.reminderWriter = ReminderWriter.GetOrCreate("Reminder", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.reminderWriter.WriteXml(writer, reminder);
                }
                writer.WriteEndElement();
            }
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
}
