/*
 * Writes a TimezoneInfo as up to four child elements in the shared types namespace. Id goes out as
 * ReminderText and Name as Location. Start and End follow as StartTime and EndTime only when their
 * flags say they are set. GetCached supplies shared instances.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// ReminderSerializer XmlSerializable element.
	/// </summary>
	internal class ReminderSerializer : ElementWriter<TimezoneInfo> {

	    /// <summary>ReminderSerializer Constructor.</summary>
	    public ReminderSerializer(string serviceName, string namespaceUri) : base(serviceName, namespaceUri) {
	    }

	    public static ReminderSerializer GetCached(string serviceName, string namespaceUri) {
	        var serializer = NamespacedObjectRegistry.FindObject<ReminderSerializer>(namespaceUri + "/" + serviceName);
	        if (serializer == null) {
	            serializer = new ReminderSerializer(serviceName, namespaceUri);
	            NamespacedObjectRegistry.RegisterObject(serializer);
	        }
	        return serializer;
	    }

	    public override void WriteXml(XmlWriter writer, TimezoneInfo reminder) {
	        if (ElementName != null) {
	            writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
	        }
	        // Both strings are written unconditionally, and WriteNullableString decides what a
	        // null value produces.
	        ValueWriter.WriteNullableString(writer, reminder.Id, "ReminderText", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
	        ValueWriter.WriteNullableString(writer, reminder.Name, "Location", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
	        // HasStart and HasEnd are checked separately, so either time can be written without
	        // the other. For example, HasStart true and HasEnd false gives StartTime only.
	        if (reminder.HasStart) {
	            ValueWriter.WriteDateTime(writer, reminder.Start, "StartTime", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
	        }
	        if (reminder.HasEnd) {
	            ValueWriter.WriteDateTime(writer, reminder.End, "EndTime", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
	        }
	        if (ElementName != null) {
	            writer.WriteEndElement();
	        }
	    }
	}
}
