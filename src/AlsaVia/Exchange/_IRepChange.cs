/*
 * Serializes free/busy availability results to XML through a tree of element writers. The array
 * writer writes each response; each response writes its message and its view; a view writes its
 * calendar events and working hours; an event writes its details. Separately, the time-zone writer
 * writes its standard and daylight transitions. Every writer is fetched through a static
 * GetOrCreate that reuses a registered instance per namespace and element name, so a parent looks
 * up its child writer each time it needs one. Each WriteXml opens its own element only when
 * ElementName is non-null, writes children in a fixed order, skips null nested objects, and closes
 * the element under the same condition.
 */
using System;
using System.Xml;
using System.Globalization;

namespace AlsaVia.Exchange
{
    /// <summary>
    /// Writes a TimeZoneRules as one int child followed by optional StandardTime and DaylightTime
    /// elements, each produced by the TimeZoneTransitionSerializer registered for that element
    /// name.
    /// </summary>
    internal class TimeZoneSerializer : ElementWriter<TimeZoneRules>
    {
        /// <summary>
        /// Holds whichever transition writer was fetched last. WriteXml reassigns it before each
        /// use, so after a rule that has both transitions it refers to the DaylightTime instance.
        /// </summary>
        private TimeZoneTransitionSerializer transitionSerializer;
        public TimeZoneSerializer(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
        }
        /// <summary>
        /// Looks up an existing writer by a key built as namespace, a slash, then element name. For
        /// example, ("StandardTime", ns) and ("DaylightTime", ns) give two different keys and so
        /// two writers. A new writer is built and passed to the registry only when the lookup
        /// returns null.
        /// </summary>
        public static TimeZoneSerializer GetOrCreate(string elementName, string xmlNamespace)
        {
            TimeZoneSerializer instance = NamespacedObjectRegistry.FindObject<TimeZoneSerializer>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new TimeZoneSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }
        public override void WriteXml(XmlWriter writer, TimeZoneRules timeZone)
        {
            // With a null ElementName the fields go straight into whatever element the caller has
            // open, with no wrapper of this writer's own.
            if (this.ElementName != null)
            {
                // The prefix is looked up from the namespace registry for this writer's namespace,
                // whereas the array wrappers further down pass fixed prefixes.
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // The order of the value writes below fixes the order of the child elements in the
            // output.
            this.ValueWriter.WriteInt(writer, timeZone.Version, "Bias", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // Each transition is optional; a null one writes no element at all, and Standard is
            // always written before Daylight when both are present.
            if (timeZone.StandardTime != null)
            {
                this.transitionSerializer = TimeZoneTransitionSerializer.GetOrCreate("StandardTime", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.transitionSerializer.WriteXml(writer, timeZone.StandardTime);
            }
            if (timeZone.DaylightTime != null)
            {
                this.transitionSerializer = TimeZoneTransitionSerializer.GetOrCreate("DaylightTime", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.transitionSerializer.WriteXml(writer, timeZone.DaylightTime);
            }
            // This must test exactly the same condition as the start element. Otherwise the writer
            // would close the caller's element, or leave its own element open.
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// Writes one TransitionRule as a flat run of int and nullable string child elements in the
    /// types namespace, with no nested objects.
    /// </summary>
    internal class TimeZoneTransitionSerializer : ElementWriter<TransitionRule>
    {
        public TimeZoneTransitionSerializer(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
        }
        /// <summary>
        /// Same lookup-then-register pattern as the time-zone writer. The time-zone writer calls it
        /// once per transition it writes, with "StandardTime" or "DaylightTime" as the name.
        /// </summary>
        public static TimeZoneTransitionSerializer GetOrCreate(string elementName, string xmlNamespace)
        {
            TimeZoneTransitionSerializer instance = NamespacedObjectRegistry.FindObject<TimeZoneTransitionSerializer>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new TimeZoneTransitionSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }
        public override void WriteXml(XmlWriter writer, TransitionRule rule)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // The six value writes run unconditionally, so every field of the rule is passed to
            // the value writer on every call; the child order is the order of these calls.
            this.ValueWriter.WriteInt(writer, rule.Year, "Bias", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            this.ValueWriter.WriteNullableString(writer, rule.Name, "Time", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            this.ValueWriter.WriteInt(writer, rule.Month, "DayOrder", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            this.ValueWriter.WriteInt(writer, rule.Day, "Month", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            this.ValueWriter.WriteNullableString(writer, rule.Start, "DayOfWeek", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            this.ValueWriter.WriteNullableString(writer, rule.End, "Year", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// Writes a FreeBusyDetail as three nullable strings followed by five booleans, all child
    /// elements in the types namespace.
    /// </summary>
    internal class CalendarEventDetailsSerializer : ElementWriter<FreeBusyDetail>
    {
        public CalendarEventDetailsSerializer(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
        }
        public static CalendarEventDetailsSerializer GetOrCreate(string elementName, string xmlNamespace)
        {
            CalendarEventDetailsSerializer instance = NamespacedObjectRegistry.FindObject<CalendarEventDetailsSerializer>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new CalendarEventDetailsSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }
        /// <summary>
        /// Unlike the other writers here, this one has no nested objects, so its output depends
        /// only on the value writes and the optional wrapper.
        /// </summary>
        public override void WriteXml(XmlWriter writer, FreeBusyDetail detail)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            this.ValueWriter.WriteNullableString(writer, detail.Subject, "ID", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            this.ValueWriter.WriteNullableString(writer, detail.Location, "Subject", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            this.ValueWriter.WriteNullableString(writer, detail.Organizer, "Location", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // The five booleans follow the three strings, and the order of these calls is the
            // order the elements appear in the XML.
            this.ValueWriter.WriteBoolean(writer, detail.IsAllDay, "IsMeeting", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            this.ValueWriter.WriteBoolean(writer, detail.IsPrivate, "IsRecurring", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            this.ValueWriter.WriteBoolean(writer, detail.IsMeeting, "IsException", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            this.ValueWriter.WriteBoolean(writer, detail.IsRecurring, "IsReminderSet", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            this.ValueWriter.WriteBoolean(writer, detail.IsCancelled, "IsPrivate", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// Writes one FreeBusyInterval as start time, end time and status, then the optional details
    /// element.
    /// </summary>
    internal class CalendarEventSerializer : ElementWriter<FreeBusyInterval>
    {
        /// <summary>
        /// Caches the details writer from the most recent interval that had details; intervals
        /// without details leave it unchanged.
        /// </summary>
        private CalendarEventDetailsSerializer detailsSerializer;
        public CalendarEventSerializer(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
        }
        public static CalendarEventSerializer GetOrCreate(string elementName, string xmlNamespace)
        {
            CalendarEventSerializer instance = NamespacedObjectRegistry.FindObject<CalendarEventSerializer>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new CalendarEventSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }
        public override void WriteXml(XmlWriter writer, FreeBusyInterval interval)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // The two dates and the status enum are written unconditionally, before the optional
            // details.
            this.ValueWriter.WriteDateTime(writer, interval.Start, "StartTime", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            this.ValueWriter.WriteDateTime(writer, interval.End, "EndTime", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            this.ValueWriter.WriteEnum(writer, interval.Status, "BusyType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // When Detail is null, the event's content ends after the status element.
            if (interval.Detail != null)
            {
                // Always fetched under the name CalendarEventDetails, so the details of every
                // event go through the lookup with the same key.
                this.detailsSerializer = CalendarEventDetailsSerializer.GetOrCreate("CalendarEventDetails", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.detailsSerializer.WriteXml(writer, interval.Detail);
            }
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// Writes a FreeBusyView as its type enum and merged string, then the optional event array,
    /// then the optional working-hours element.
    /// </summary>
    internal class FreeBusyViewSerializer : ElementWriter<FreeBusyView>
    {
        /// <summary>
        /// Both fields are overwritten on every use inside WriteXml and only hold the writer from
        /// the latest lookup.
        /// </summary>
        private CalendarEventSerializer eventSerializer;
        private WorkingHoursWriter workingHoursWriter;
        public FreeBusyViewSerializer(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
        }
        public static FreeBusyViewSerializer GetOrCreate(string elementName, string xmlNamespace)
        {
            FreeBusyViewSerializer instance = NamespacedObjectRegistry.FindObject<FreeBusyViewSerializer>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new FreeBusyViewSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }
        public override void WriteXml(XmlWriter writer, FreeBusyView view)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            this.ValueWriter.WriteEnum(writer, view.ViewType, "FreeBusyViewType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            this.ValueWriter.WriteNullableString(writer, view.MergedFreeBusy, "MergedFreeBusy", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // A null Intervals collection leaves out the CalendarEventArray element entirely. An
            // empty collection still writes an empty CalendarEventArray element.
            if (view.Intervals != null)
            {
                // The wrapper uses the fixed prefix t rather than a registry lookup for the types
                // namespace.
                writer.WriteStartElement("t", "CalendarEventArray", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (FreeBusyInterval interval in view.Intervals)
                {
                    // The lookup runs once per interval with the same arguments, and the returned
                    // writer is kept in eventSerializer before it writes that interval.
                    this.eventSerializer = CalendarEventSerializer.GetOrCreate("", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.eventSerializer.WriteXml(writer, interval);
                }
                // This closes CalendarEventArray, and it runs only when the wrapper was opened,
                // inside the same null check.
                writer.WriteEndElement();
            }
            // The view's TimeZone is handed to WorkingHoursWriter under the WorkingHours element;
            // a null TimeZone writes nothing here.
            if (view.TimeZone != null)
            {
                this.workingHoursWriter = WorkingHoursWriter.GetOrCreate("WorkingHours", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.workingHoursWriter.WriteXml(writer, view.TimeZone);
            }
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// Writes one FreeBusyResponse as its optional response message followed by its optional view.
    /// Both child writers are looked up in the messages namespace.
    /// </summary>
    internal class FreeBusyResponseSerializer : ElementWriter<FreeBusyResponse>
    {
        private ResponseMessageSerializer2 responseMessageSerializer;
        private FreeBusyViewSerializer viewSerializer;
        public FreeBusyResponseSerializer(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
        }
        public static FreeBusyResponseSerializer GetOrCreate(string elementName, string xmlNamespace)
        {
            FreeBusyResponseSerializer instance = NamespacedObjectRegistry.FindObject<FreeBusyResponseSerializer>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new FreeBusyResponseSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }
        public override void WriteXml(XmlWriter writer, FreeBusyResponse response)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // The response message and the view are each optional and independent, so a response
            // can carry either one, both, or neither.
            if (response.Response != null)
            {
                this.responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate("ResponseMessage", "http://schemas.microsoft.com/exchange/services/2006/messages");
                // The message goes through WriteContent, while every other child in this document
                // goes through WriteXml.
                this.responseMessageSerializer.WriteContent(writer, response.Response);
            }
            if (response.View != null)
            {
                // The view writer is registered in the messages namespace, while the view's own
                // children are written in the types namespace.
                this.viewSerializer = FreeBusyViewSerializer.GetOrCreate("FreeBusyView", "http://schemas.microsoft.com/exchange/services/2006/messages");
                this.viewSerializer.WriteXml(writer, response.View);
            }
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// Top-level writer: writes the collection of free/busy responses inside a
    /// FreeBusyResponseArray wrapper, followed by the optional suggestions response.
    /// </summary>
    internal class FreeBusyResponseArraySerializer : ElementWriter<MultiFreeBusyResponse>
    {
        /// <summary>
        /// Each field keeps the child writer fetched most recently for its kind of child.
        /// </summary>
        private FreeBusyResponseSerializer responseSerializer;
        private SuggestionsResponseWriter suggestionsWriter;
        public FreeBusyResponseArraySerializer(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
        }
        public static FreeBusyResponseArraySerializer GetOrCreate(string elementName, string xmlNamespace)
        {
            FreeBusyResponseArraySerializer instance = NamespacedObjectRegistry.FindObject<FreeBusyResponseArraySerializer>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new FreeBusyResponseArraySerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }
        public override void WriteXml(XmlWriter writer, MultiFreeBusyResponse multiResponse)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // A null Responses collection leaves out the FreeBusyResponseArray wrapper. An empty
            // collection still writes the wrapper with no children.
            if (multiResponse.Responses != null)
            {
                // The fixed prefix m is used here, in the same way the event array uses t.
                writer.WriteStartElement("m", "FreeBusyResponseArray", "http://schemas.microsoft.com/exchange/services/2006/messages");
                foreach (FreeBusyResponse response in multiResponse.Responses)
                {
                    // Each response becomes a FreeBusyResponse element, which the response writer
                    // opens itself because it is fetched with a non-null name.
                    this.responseSerializer = FreeBusyResponseSerializer.GetOrCreate("FreeBusyResponse", "http://schemas.microsoft.com/exchange/services/2006/messages");
                    this.responseSerializer.WriteXml(writer, response);
                }
                writer.WriteEndElement();
            }
            // When present, Suggestions are written after the response array and before this
            // writer's closing element.
            if (multiResponse.Suggestions != null)
            {
                this.suggestionsWriter = SuggestionsResponseWriter.GetOrCreate("SuggestionsResponse", "http://schemas.microsoft.com/exchange/services/2006/messages");
                this.suggestionsWriter.WriteXml(writer, multiResponse.Suggestions);
            }
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// Writes a FieldName's Name as a single ExternalDirectoryObjectId element in the types
    /// namespace, wrapped in this writer's own element when ElementName is set.
    /// </summary>
    internal class ExternalDirectoryIdSerializer : ElementWriter<FieldName>
    {
        public ExternalDirectoryIdSerializer(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
        }
        public static ExternalDirectoryIdSerializer GetOrCreate(string elementName, string xmlNamespace)
        {
            ExternalDirectoryIdSerializer instance = NamespacedObjectRegistry.FindObject<ExternalDirectoryIdSerializer>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new ExternalDirectoryIdSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }
        public override void WriteXml(XmlWriter writer, FieldName fieldName)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // The value goes through WriteNullableString like the other optional strings in this
            // document.
            this.ValueWriter.WriteNullableString(writer, fieldName.Name, "ExternalDirectoryObjectId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
}
