/*
 * Writes a set of change flags, each optionally followed by a related value, from an
 * AutoReplySettings object into one element, using the same registry-backed Create and the same
 * optional wrapping element as the other writers.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class ChangeHighlightsWriter : ElementWriter<AutoReplySettings>
	{
		public ChangeHighlightsWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
		}

		public static ChangeHighlightsWriter Create(string elementName, string xmlNamespace)
		{
			ChangeHighlightsWriter instance = NamespacedObjectRegistry.FindObject<ChangeHighlightsWriter>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new ChangeHighlightsWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

		/// <summary>
		/// Each boolean is written only when its own flag is true, and the Start and End times
		/// likewise; the Location string is always handed to ValueWriter. Flags and values come out
		/// interleaved, in statement order.
		/// </summary>
		public override void WriteContent(XmlWriter writer, AutoReplySettings settings)
		{
			// A null ElementName skips this tag and the closing one, leaving the children in the
			// caller's open element.
			if (base.ElementName != null)
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(base.XmlNamespace), base.ElementName, base.XmlNamespace);
			}
			if (settings.IsSendReplySet)
			{
				ValueWriter.WriteBoolean(writer, settings.IsSendReplyEnabled, "HasLocationChanged", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			ValueWriter.WriteString(writer, settings.Message, "Location", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (settings.IsExternalSet)
			{
				ValueWriter.WriteBoolean(writer, settings.IsExternalEnabled, "HasStartTimeChanged", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (settings.IsStartSet)
			{
				ValueWriter.WriteDateTime(writer, settings.StartTime, "Start", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (settings.IsScheduleSet)
			{
				ValueWriter.WriteBoolean(writer, settings.IsScheduleEnabled, "HasEndTimeChanged", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (settings.IsEndSet)
			{
				ValueWriter.WriteDateTime(writer, settings.EndTime, "End", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (base.ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
	}
}
