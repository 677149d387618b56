/*
 * Serializes request objects to XML, with one writer class per object type, and each writer emits
 * its child values in a fixed order. Every writer is obtained through a static GetOrCreate.
 * GetOrCreate looks in NamespacedObjectRegistry under the key namespace + "/" + element name, and
 * on a miss it creates a new writer and registers it, so repeated requests for the same pair share
 * one instance. WriteXml opens the writer's own element only when ElementName is non-null. A
 * writer built with a null name writes its children straight into whatever element the caller
 * already has open, and that is how base and shared writers are embedded inside composite ones.
 * Composite writers fetch their nested writers at the point of use and pass the same XmlWriter
 * down, so all output lands in one stream in call order.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
    #region RuleIdentitySerializer
    /// <summary>
    /// Writes a NoteAvailability as the content produced by the base writer, followed by its Note
    /// value as a RuleId child.
    /// </summary>
    internal class RuleIdentitySerializer : ElementWriter<NoteAvailability>
    {
        /// <summary>
        /// Base writer with no element name of its own. It is resolved once in the constructor and
        /// reused on every write, and its output sits inside this writer's element ahead of RuleId.
        /// </summary>
        private BaseElementWriter baseWriter;

        public RuleIdentitySerializer(string elementName, string xmlNamespace)
        : base(elementName, xmlNamespace)
        {
            // Requests the base writer with a null element name, which is this file's convention
            // for writing children only with no wrapper element. The base content therefore merges
            // into this writer's element instead of nesting one level deeper.
            this.baseWriter = BaseElementWriter.GetOrCreate(null, xmlNamespace);
        }

        /// <summary>
        /// Returns the shared writer for this element and namespace. For example, namespace "ns"
        /// with element "Rule" gives the key "ns/Rule". A null elementName adds nothing to the
        /// concatenated key, so "ns" with null gives "ns/". On a miss a new writer is built and
        /// registered, so a later call with the same pair finds it instead of building another.
        /// </summary>
        public static RuleIdentitySerializer GetOrCreate(string elementName, string xmlNamespace)
        {
            RuleIdentitySerializer instance = NamespacedObjectRegistry.FindObject<RuleIdentitySerializer>(((xmlNamespace + "/") + elementName));
            if (instance == null)
            {
                instance = new RuleIdentitySerializer(elementName, xmlNamespace);
                // Registration comes after construction, so any nested GetOrCreate calls made
                // inside the constructor have finished before this instance can be found by
                // others.
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        /// <summary>
        /// Output order is wrapper start, base content, RuleId, wrapper end. Both ElementName
        /// checks test the same field, so an element that was opened is always closed. A name-less
        /// instance leaves the caller's open element balanced.
        /// </summary>
        public override void WriteXml(XmlWriter writer, NoteAvailability noteAvailability)
        {
            if (this.ElementName != null)
            {
                // The prefix is looked up from XmlNamespaceRegistry for this writer's namespace
                // rather than fixed, so the emitted prefix follows that registry's mapping.
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // Base content is written before RuleId, so its children come first inside the
            // element.
            this.baseWriter.WriteContent(writer, noteAvailability);
            // Note is written on every call, and always in the fixed types namespace, whatever
            // namespace this writer itself was created with.
            ValueWriter.WriteString(writer, noteAvailability.Note, "RuleId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
    #endregion

    #region RuleOperationSerializer
    /// <summary>
    /// Writes a ScheduleAvailability as base content, followed by a nested Rule element when
    /// Schedule is set.
    /// </summary>
    internal class RuleOperationSerializer : ElementWriter<ScheduleAvailability>
    {
        /// <summary>
        /// Name-less base writer resolved once in the constructor; its children precede the
        /// optional Rule child.
        /// </summary>
        private BaseElementWriter baseWriter;
        /// <summary>
        /// Holds the Rule writer fetched on the most recent write that had a Schedule. The
        /// constructor does not set it, so it stays null until such a write happens.
        /// </summary>
        private RuleWriter ruleWriter;

        public RuleOperationSerializer(string elementName, string xmlNamespace)
        : base(elementName, xmlNamespace)
        {
            this.baseWriter = BaseElementWriter.GetOrCreate(null, xmlNamespace);
        }

        public static RuleOperationSerializer GetOrCreate(string elementName, string xmlNamespace)
        {
            RuleOperationSerializer instance = NamespacedObjectRegistry.FindObject<RuleOperationSerializer>(((xmlNamespace + "/") + elementName));
            if (instance == null)
            {
                instance = new RuleOperationSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        /// <summary>
        /// Produces the wrapper start, the base content, an optional Rule child, then the wrapper
        /// end.
        /// </summary>
        public override void WriteXml(XmlWriter writer, ScheduleAvailability scheduleAvailability)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // Base content goes first, so moving this call would change the order of children
            // inside the element.
            this.baseWriter.WriteContent(writer, scheduleAvailability);
            // A null Schedule leaves the Rule element out entirely rather than writing an empty
            // one.
            if (scheduleAvailability.Schedule != null)
            {
                // The Rule writer is requested with the same fixed name and types namespace on
                // every call, then handed the Schedule to write as a child of the current element.
                this.ruleWriter = RuleWriter.GetOrCreate("Rule", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.ruleWriter.WriteXml(writer, scheduleAvailability.Schedule);
            }
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
    #endregion

    #region RuleChangeSerializer
    /// <summary>
    /// Same layout as RuleOperationSerializer, but for CalendarAvailability: base content, then a
    /// Rule element built from Calendar when it is non-null.
    /// </summary>
    internal class RuleChangeSerializer : ElementWriter<CalendarAvailability>
    {
        private BaseElementWriter baseWriter;
        /// <summary>
        /// Filled lazily on the first write that has a Calendar, and refreshed from GetOrCreate on
        /// each such write afterwards.
        /// </summary>
        private RuleWriter ruleWriter;

        public RuleChangeSerializer(string elementName, string xmlNamespace)
        : base(elementName, xmlNamespace)
        {
            this.baseWriter = BaseElementWriter.GetOrCreate(null, xmlNamespace);
        }

        public static RuleChangeSerializer GetOrCreate(string elementName, string xmlNamespace)
        {
            RuleChangeSerializer instance = NamespacedObjectRegistry.FindObject<RuleChangeSerializer>(((xmlNamespace + "/") + elementName));
            if (instance == null)
            {
                instance = new RuleChangeSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter writer, CalendarAvailability calendarAvailability)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // Base content is written first, so when Calendar is null the element holds nothing
            // but these children.
            this.baseWriter.WriteContent(writer, calendarAvailability);
            // A null Calendar means no Rule child is written.
            if (calendarAvailability.Calendar != null)
            {
                this.ruleWriter = RuleWriter.GetOrCreate("Rule", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.ruleWriter.WriteXml(writer, calendarAvailability.Calendar);
            }
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
    #endregion

    #region EmptyPayloadSerializer2
    /// <summary>
    /// Writes nothing from its payload. The result is an empty element named ElementName, or no
    /// output at all when ElementName is null.
    /// </summary>
    internal class EmptyPayloadSerializer2 : ElementWriter<XmlPayload>
    {
        public EmptyPayloadSerializer2(string elementName, string xmlNamespace)
        : base(elementName, xmlNamespace)
        {
        }

        public static EmptyPayloadSerializer2 GetOrCreate(string elementName, string xmlNamespace)
        {
            EmptyPayloadSerializer2 instance = NamespacedObjectRegistry.FindObject<EmptyPayloadSerializer2>(((xmlNamespace + "/") + elementName));
            if (instance == null)
            {
                instance = new EmptyPayloadSerializer2(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        /// <summary>
        /// The payload argument is never read, so every XmlPayload value, null included, gives the
        /// same output.
        /// </summary>
        public override void WriteXml(XmlWriter writer, XmlPayload payload)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
    #endregion

    #region ReminderUpdateSerializer
    /// <summary>
    /// Writes a ReminderAction as ActionType, an optional ItemId and NewReminderTime, in that
    /// order.
    /// </summary>
    internal class ReminderUpdateSerializer : ElementWriter<ReminderAction>
    {
        /// <summary>
        /// Last ItemId writer fetched. It is assigned only on writes where Owner is non-null.
        /// </summary>
        private ItemIdWriter itemIdWriter;

        public ReminderUpdateSerializer(string elementName, string xmlNamespace)
        : base(elementName, xmlNamespace)
        {
        }

        public static ReminderUpdateSerializer GetOrCreate(string elementName, string xmlNamespace)
        {
            ReminderUpdateSerializer instance = NamespacedObjectRegistry.FindObject<ReminderUpdateSerializer>(((xmlNamespace + "/") + elementName));
            if (instance == null)
            {
                instance = new ReminderUpdateSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter writer, ReminderAction reminderAction)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // ActionType is written as an enum value on every call, with no flag guarding it.
            ValueWriter.WriteEnum(writer, reminderAction.ActionType, "ActionType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // The ItemId child appears only when Owner is non-null, and when present it sits
            // between ActionType and NewReminderTime.
            if (reminderAction.Owner != null)
            {
                this.itemIdWriter = ItemIdWriter.GetOrCreate("ItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.itemIdWriter.WriteXml(writer, reminderAction.Owner);
            }
            // Text is written on every call as NewReminderTime, after the optional ItemId.
            ValueWriter.WriteString(writer, reminderAction.Text, "NewReminderTime", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
    #endregion

    #region SuggestionSettingsSerializer
    /// <summary>
    /// Writes SuggestionOptions as a sequence of optional children. Each numeric, enum or date
    /// value is gated by its own boolean flag on the options object, and one string closes the
    /// sequence unconditionally.
    /// </summary>
    internal class SuggestionSettingsSerializer : ElementWriter<SuggestionOptions>
    {
        /// <summary>
        /// Duration writer obtained through DurationSerializer.Create, not GetOrCreate. It is
        /// assigned only on writes where Window is non-null.
        /// </summary>
        private DurationSerializer durationSerializer;

        public SuggestionSettingsSerializer(string elementName, string xmlNamespace)
        : base(elementName, xmlNamespace)
        {
        }

        public static SuggestionSettingsSerializer GetOrCreate(string elementName, string xmlNamespace)
        {
            SuggestionSettingsSerializer instance = NamespacedObjectRegistry.FindObject<SuggestionSettingsSerializer>(((xmlNamespace + "/") + elementName));
            if (instance == null)
            {
                instance = new SuggestionSettingsSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        /// <summary>
        /// Example trace: with IncludeWeekends true, every other flag false, Window null and
        /// Refresh false, the element holds only GoodThreshold (from MinCount) followed by
        /// GlobalObjectId (from Location).
        /// </summary>
        public override void WriteXml(XmlWriter writer, SuggestionOptions suggestionOptions)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // The flag decides, not the value. A MinCount of zero is still written when
            // IncludeWeekends is true, and any MinCount is dropped when it is false.
            if (suggestionOptions.IncludeWeekends)
            {
                ValueWriter.WriteInt(writer, suggestionOptions.MinCount, "GoodThreshold", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // AllowOverlap gates MaxCount, which is written as MaximumResultsByDay.
            if (suggestionOptions.AllowOverlap)
            {
                ValueWriter.WriteInt(writer, suggestionOptions.MaxCount, "MaximumResultsByDay", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // IncludeTentative gates Duration, which is written as MaximumNonWorkHourResultsByDay.
            if (suggestionOptions.IncludeTentative)
            {
                ValueWriter.WriteInt(writer, suggestionOptions.Duration, "MaximumNonWorkHourResultsByDay", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // IncludeOutOfOffice gates Buffer, which is written as MeetingDurationInMinutes.
            if (suggestionOptions.IncludeOutOfOffice)
            {
                ValueWriter.WriteInt(writer, suggestionOptions.Buffer, "MeetingDurationInMinutes", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // UseRange gates the Quality enum, which is written as MinimumSuggestionQuality.
            if (suggestionOptions.UseRange)
            {
                ValueWriter.WriteEnum(writer, suggestionOptions.Quality, "MinimumSuggestionQuality", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // Window is the only child gated on a null reference rather than a flag. When it is
            // null, DetailedSuggestionsWindow is omitted.
            if (suggestionOptions.Window != null)
            {
                this.durationSerializer = DurationSerializer.Create("DetailedSuggestionsWindow", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.durationSerializer.WriteXml(writer, suggestionOptions.Window);
            }
            // Refresh gates Start, which is written as a date-time value named CurrentMeetingTime.
            if (suggestionOptions.Refresh)
            {
                ValueWriter.WriteDateTime(writer, suggestionOptions.Start, "CurrentMeetingTime", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // Location is written last and with no guard, as GlobalObjectId.
            ValueWriter.WriteString(writer, suggestionOptions.Location, "GlobalObjectId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
    #endregion

    #region FreeBusySettingsSerializer
    /// <summary>
    /// Writes a FreeBusyQuery as an optional TimeWindow, an optional merge interval and an optional
    /// requested view, in that order.
    /// </summary>
    internal class FreeBusySettingsSerializer : ElementWriter<FreeBusyQuery>
    {
        /// <summary>
        /// Set only on writes that carry a Window. Like SuggestionSettingsSerializer, it comes from
        /// DurationSerializer.Create rather than GetOrCreate.
        /// </summary>
        private DurationSerializer durationSerializer;

        public FreeBusySettingsSerializer(string elementName, string xmlNamespace)
        : base(elementName, xmlNamespace)
        {
        }

        public static FreeBusySettingsSerializer GetOrCreate(string elementName, string xmlNamespace)
        {
            FreeBusySettingsSerializer instance = NamespacedObjectRegistry.FindObject<FreeBusySettingsSerializer>(((xmlNamespace + "/") + elementName));
            if (instance == null)
            {
                instance = new FreeBusySettingsSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter writer, FreeBusyQuery freeBusyQuery)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // TimeWindow comes first and is skipped when Window is null.
            if (freeBusyQuery.Window != null)
            {
                this.durationSerializer = DurationSerializer.Create("TimeWindow", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.durationSerializer.WriteXml(writer, freeBusyQuery.Window);
            }
            // Interval is written only when MergeSlots is true; a false flag drops it whatever its
            // value, zero included.
            if (freeBusyQuery.MergeSlots)
            {
                ValueWriter.WriteInt(writer, freeBusyQuery.Interval, "MergedFreeBusyIntervalInMinutes", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // IncludeDetails gates ViewType, which is written as RequestedView.
            if (freeBusyQuery.IncludeDetails)
            {
                ValueWriter.WriteEnum(writer, freeBusyQuery.ViewType, "RequestedView", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
    #endregion

    #region RoutingAddressSerializer
    /// <summary>
    /// Writes an AttendeeName as three string children, Name, Address and RoutingType, always all
    /// three and always in that order.
    /// </summary>
    internal class RoutingAddressSerializer : ElementWriter<AttendeeName>
    {
        public RoutingAddressSerializer(string elementName, string xmlNamespace)
        : base(elementName, xmlNamespace)
        {
        }

        public static RoutingAddressSerializer GetOrCreate(string elementName, string xmlNamespace)
        {
            RoutingAddressSerializer instance = NamespacedObjectRegistry.FindObject<RoutingAddressSerializer>(((xmlNamespace + "/") + elementName));
            if (instance == null)
            {
                instance = new RoutingAddressSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        /// <summary>
        /// No field is tested here, so the element always contains the same three child calls
        /// regardless of which values are set.
        /// </summary>
        public override void WriteXml(XmlWriter writer, AttendeeName attendeeName)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            ValueWriter.WriteString(writer, attendeeName.DisplayName, "Name", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteString(writer, attendeeName.EmailAddress, "Address", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteString(writer, attendeeName.RoutingType, "RoutingType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
    #endregion

    #region MeetingAttendeeSerializer
    /// <summary>
    /// Writes a MeetingAttendee as an optional Email element, its AttendeeType and an optional
    /// ExcludeConflicts flag.
    /// </summary>
    internal class MeetingAttendeeSerializer : ElementWriter<MeetingAttendee>
    {
        /// <summary>
        /// Address writer fetched on writes that carry a Mailbox. It is not set in the constructor.
        /// </summary>
        private RoutingAddressSerializer addressSerializer;

        public MeetingAttendeeSerializer(string elementName, string xmlNamespace)
        : base(elementName, xmlNamespace)
        {
        }

        public static MeetingAttendeeSerializer GetOrCreate(string elementName, string xmlNamespace)
        {
            MeetingAttendeeSerializer instance = NamespacedObjectRegistry.FindObject<MeetingAttendeeSerializer>(((xmlNamespace + "/") + elementName));
            if (instance == null)
            {
                instance = new MeetingAttendeeSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter writer, MeetingAttendee attendee)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // A null Mailbox leaves out the Email child; the rest of the attendee is still
            // written.
            if (attendee.Mailbox != null)
            {
                // Because the nested writer is requested under the name Email, its own ElementName
                // check wraps Name, Address and RoutingType in an Email element.
                this.addressSerializer = RoutingAddressSerializer.GetOrCreate("Email", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.addressSerializer.WriteXml(writer, attendee.Mailbox);
            }
            // AttendeeType is written on every call, after the optional Email.
            ValueWriter.WriteEnum(writer, attendee.AttendeeType, "AttendeeType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // IsOrganizer gates IsRequired, which is written as the boolean ExcludeConflicts.
            if (attendee.IsOrganizer)
            {
                ValueWriter.WriteBool(writer, attendee.IsRequired, "ExcludeConflicts", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
    #endregion

    #region NotificationSubscriptionSerializer
    /// <summary>
    /// Writes a SubscriptionRequest as an optional SubscribeToAllFolders flag, an optional
    /// FolderIds list and an optional EventTypes list, in that order.
    /// </summary>
    internal class NotificationSubscriptionSerializer : ElementWriter<SubscriptionRequest>
    {
        /// <summary>
        /// Assigned inside the folder loop, only when a DistinguishedFolderIdentity is met.
        /// </summary>
        private DistinguishedFolderIdSerializer distinguishedFolderIdSerializer;
        /// <summary>
        /// Assigned inside the folder loop, only when an AliasEntry is met, and used to write it as
        /// FolderId.
        /// </summary>
        private ItemIdentitySerializer folderIdSerializer;

        public NotificationSubscriptionSerializer(string elementName, string xmlNamespace)
        : base(elementName, xmlNamespace)
        {
        }

        public static NotificationSubscriptionSerializer GetOrCreate(string elementName, string xmlNamespace)
        {
            NotificationSubscriptionSerializer instance = NamespacedObjectRegistry.FindObject<NotificationSubscriptionSerializer>(((xmlNamespace + "/") + elementName));
            if (instance == null)
            {
                instance = new NotificationSubscriptionSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter writer, SubscriptionRequest subscription)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // IncludeModified gates the IncludeDeleted value, which is written as
            // SubscribeToAllFolders.
            if (subscription.IncludeModified)
            {
                // This value is written with WriteOptions.NameOnly, while every other value in
                // this method uses Default2.
                ValueWriter.WriteBool(writer, subscription.IncludeDeleted, "SubscribeToAllFolders", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            }
            // A null Folders skips the list. A non-null but empty collection still writes an empty
            // FolderIds element.
            if (subscription.Folders != null)
            {
                // The list wrapper uses the literal prefix t, not a prefix looked up through
                // XmlNamespaceRegistry as the writer's own start element does.
                writer.WriteStartElement("t", "FolderIds", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (FolderIdentity folder in subscription.Folders)
                {
                    // Matching is on the exact runtime type, so a folder whose type is a subclass
                    // of either listed type matches neither branch and adds nothing to FolderIds.
                    if (folder.GetType() == typeof(DistinguishedFolderIdentity))
                    {
                        this.distinguishedFolderIdSerializer = DistinguishedFolderIdSerializer.GetOrCreate("DistinguishedFolderId", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.distinguishedFolderIdSerializer.WriteXml(writer, (DistinguishedFolderIdentity)folder);
                    }
                    // The two checks are separate ifs, but a folder has one runtime type, so at
                    // most one of them writes each entry.
                    if (folder.GetType() == typeof(AliasEntry))
                    {
                        this.folderIdSerializer = ItemIdentitySerializer.GetOrCreate("FolderId", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.folderIdSerializer.WriteXml(writer, (AliasEntry)folder);
                    }
                }
                // Closes FolderIds only after every folder is written, which keeps each folder
                // element nested inside it.
                writer.WriteEndElement();
            }
            // EventTypes follows the same rule as Folders: null omits the wrapper, and an empty
            // collection writes a wrapper with no EventType children.
            if (subscription.EventTypes != null)
            {
                writer.WriteStartElement("t", "EventTypes", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (NotificationEventTypeType notificationEventType in subscription.EventTypes)
                {
                    // Each enum value becomes its own EventType element, in collection order.
                    // Repeated values are written as many times as they occur.
                    ValueWriter.WriteEnum(writer, notificationEventType, "EventType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
                }
                writer.WriteEndElement();
            }
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
    #endregion

    #region TimeoutSettingsSerializer
    /// <summary>
    /// Writes a PollSubscription as the shared subscription content from
    /// StreamingSubscriptionRequest, followed by a Timeout value.
    /// </summary>
    internal class TimeoutSettingsSerializer : ElementWriter<PollSubscription>
    {
        /// <summary>
        /// Name-less StreamingSubscriptionRequest resolved once per instance. Its WriteSubscription
        /// output sits inside this writer's element, before Timeout.
        /// </summary>
        private StreamingSubscriptionRequest timedWriter;

        public TimeoutSettingsSerializer(string elementName, string xmlNamespace)
        : base(elementName, xmlNamespace)
        {
            // A null name is passed so the shared subscription children merge into this element
            // rather than forming their own wrapper.
            this.timedWriter = StreamingSubscriptionRequest.GetOrCreate(null, xmlNamespace);
        }

        public static TimeoutSettingsSerializer GetOrCreate(string elementName, string xmlNamespace)
        {
            TimeoutSettingsSerializer instance = NamespacedObjectRegistry.FindObject<TimeoutSettingsSerializer>(((xmlNamespace + "/") + elementName));
            if (instance == null)
            {
                instance = new TimeoutSettingsSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter writer, PollSubscription pollSubscription)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // Shared content is written first, so Timeout is always the final child.
            this.timedWriter.WriteSubscription(writer, pollSubscription);
            // Frequency is written unconditionally as Timeout.
            ValueWriter.WriteInt(writer, pollSubscription.Frequency, "Timeout", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
    #endregion

    #region StatusSubscriptionSerializer
    /// <summary>
    /// Writes a PushSubscription as the shared subscription content, followed by StatusFrequency,
    /// URL and CallerData.
    /// </summary>
    internal class StatusSubscriptionSerializer : ElementWriter<PushSubscription>
    {
        /// <summary>
        /// Same name-less StreamingSubscriptionRequest arrangement as TimeoutSettingsSerializer,
        /// resolved once in the constructor.
        /// </summary>
        private StreamingSubscriptionRequest timedWriter;

        public StatusSubscriptionSerializer(string elementName, string xmlNamespace)
        : base(elementName, xmlNamespace)
        {
            this.timedWriter = StreamingSubscriptionRequest.GetOrCreate(null, xmlNamespace);
        }

        public static StatusSubscriptionSerializer GetOrCreate(string elementName, string xmlNamespace)
        {
            StatusSubscriptionSerializer instance = NamespacedObjectRegistry.FindObject<StatusSubscriptionSerializer>(((xmlNamespace + "/") + elementName));
            if (instance == null)
            {
                instance = new StatusSubscriptionSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter writer, PushSubscription pushSubscription)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // Shared content comes first; the three push-specific values are appended after it.
            this.timedWriter.WriteSubscription(writer, pushSubscription);
            // RetryCount is written as StatusFrequency. The two strings that follow are written in
            // the fixed order URL, then CallerData.
            ValueWriter.WriteInt(writer, pushSubscription.RetryCount, "StatusFrequency", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteString(writer, pushSubscription.CallbackToken, "URL", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteString(writer, pushSubscription.CallbackUrl, "CallerData", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
    #endregion

    #region ClientAccessTokenSerializer2
    /// <summary>
    /// Writes a TokenRequest as Id, TokenType and Scope, all unconditionally and in that order.
    /// </summary>
    internal class ClientAccessTokenSerializer2 : ElementWriter<TokenRequest>
    {
        public ClientAccessTokenSerializer2(string elementName, string xmlNamespace)
        : base(elementName, xmlNamespace)
        {
        }

        public static ClientAccessTokenSerializer2 GetOrCreate(string elementName, string xmlNamespace)
        {
            ClientAccessTokenSerializer2 instance = NamespacedObjectRegistry.FindObject<ClientAccessTokenSerializer2>(((xmlNamespace + "/") + elementName));
            if (instance == null)
            {
                instance = new ClientAccessTokenSerializer2(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        /// <summary>
        /// Value goes out as Id and TokenType as an enum. None of the three calls is guarded by a
        /// flag or a null check.
        /// </summary>
        public override void WriteXml(XmlWriter writer, TokenRequest tokenRequest)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            ValueWriter.WriteString(writer, tokenRequest.Value, "Id", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteEnum(writer, tokenRequest.TokenType, "TokenType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteString(writer, tokenRequest.Scope, "Scope", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
    #endregion

    #region ItemResponseShapeSerializer
    /// <summary>
    /// Writes BodyOptions as up to three flag-gated values and an optional AdditionalProperties
    /// list. Each path in the list is sent to a writer chosen by its exact runtime type.
    /// </summary>
    internal class ItemResponseShapeSerializer : ElementWriter<BodyOptions>
    {
        /// <summary>
        /// Each of these four fields holds the last writer fetched for one kind of property path.
        /// They are filled lazily inside the loop, only when a path of that kind appears.
        /// </summary>
        private DictionaryFieldUriSerializer dictionaryFieldUriSerializer;
        private PathWriter pathWriter;
        private ExtendedFieldUriSerializer extendedFieldUriSerializer;
        private UnindexedFieldUriSerializer unindexedFieldUriSerializer;

        public ItemResponseShapeSerializer(string elementName, string xmlNamespace)
        : base(elementName, xmlNamespace)
        {
        }

        public static ItemResponseShapeSerializer GetOrCreate(string elementName, string xmlNamespace)
        {
            ItemResponseShapeSerializer instance = NamespacedObjectRegistry.FindObject<ItemResponseShapeSerializer>(((xmlNamespace + "/") + elementName));
            if (instance == null)
            {
                instance = new ItemResponseShapeSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        /// <summary>
        /// Example: IncludeText false, Truncate true, RemoveSignature false and Items null yield a
        /// single BodyType child.
        /// </summary>
        public override void WriteXml(XmlWriter writer, BodyOptions bodyOptions)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // IncludeText gates IncludeHtml, which is written as IncludeMimeContent.
            if (bodyOptions.IncludeText)
            {
                ValueWriter.WriteBool(writer, bodyOptions.IncludeHtml, "IncludeMimeContent", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // Truncate gates BodyType, which is written as an enum.
            if (bodyOptions.Truncate)
            {
                ValueWriter.WriteEnum(writer, bodyOptions.BodyType, "BodyType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // RemoveSignature gates IncludeInline, which is written as FilterHtmlContent.
            if (bodyOptions.RemoveSignature)
            {
                ValueWriter.WriteBool(writer, bodyOptions.IncludeInline, "FilterHtmlContent", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // A null Items omits AdditionalProperties. An empty collection writes an empty wrapper
            // with the literal prefix t.
            if (bodyOptions.Items != null)
            {
                writer.WriteStartElement("t", "AdditionalProperties", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (PropertyPath path in bodyOptions.Items)
                {
                    // The four checks compare exact types as independent ifs, so at most one
                    // matches a given path. A path of any other type, including a subclass not
                    // listed, is written as nothing.
                    if (path.GetType() == typeof(DictionaryPropertyPath))
                    {
                        // Three of the path writers come from GetCached, while the plain Path
                        // writer comes from GetOrCreate. All four are requested with fixed names
                        // in the types namespace.
                        this.dictionaryFieldUriSerializer = DictionaryFieldUriSerializer.GetCached("IndexedFieldURI", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.dictionaryFieldUriSerializer.WriteXml(writer, (DictionaryPropertyPath)path);
                    }
                    if (path.GetType() == typeof(PropertyPath))
                    {
                        this.pathWriter = PathWriter.GetOrCreate("Path", "http://schemas.microsoft.com/exchange/services/2006/types");
                        // A plain PropertyPath goes through WriteElement rather than WriteXml, and
                        // needs no cast because the loop variable already has that type.
                        this.pathWriter.WriteElement(writer, path);
                    }
                    if (path.GetType() == typeof(ExtendedPropertyPath))
                    {
                        this.extendedFieldUriSerializer = ExtendedFieldUriSerializer.GetCached("ExtendedFieldURI", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.extendedFieldUriSerializer.WriteXml(writer, (ExtendedPropertyPath)path);
                    }
                    if (path.GetType() == typeof(UnindexedFieldPropertyPath))
                    {
                        this.unindexedFieldUriSerializer = UnindexedFieldUriSerializer.GetCached("FieldURI", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.unindexedFieldUriSerializer.WriteXml(writer, (UnindexedFieldPropertyPath)path);
                    }
                }
                writer.WriteEndElement();
            }
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
    #endregion

    #region MailboxInfoSerializer
    /// <summary>
    /// Writes a GroupInfo as a fixed run of string children, with GroupType as the only conditional
    /// one.
    /// </summary>
    internal class MailboxInfoSerializer : ElementWriter<GroupInfo>
    {
        public MailboxInfoSerializer(string elementName, string xmlNamespace)
        : base(elementName, xmlNamespace)
        {
        }

        public static MailboxInfoSerializer GetOrCreate(string elementName, string xmlNamespace)
        {
            MailboxInfoSerializer instance = NamespacedObjectRegistry.FindObject<MailboxInfoSerializer>(((xmlNamespace + "/") + elementName));
            if (instance == null)
            {
                instance = new MailboxInfoSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter writer, GroupInfo groupInfo)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // The order of these calls sets the child order: MailboxType, Alias, DisplayName and
            // SmtpAddress come first, then GroupType when present, then the remaining strings.
            ValueWriter.WriteString(writer, groupInfo.Id, "MailboxType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteString(writer, groupInfo.DisplayName, "Alias", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteString(writer, groupInfo.Email, "DisplayName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteString(writer, groupInfo.Alias, "SmtpAddress", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // When IsPublic is true, GroupType is written between SmtpAddress and Description;
            // when it is false, GroupType is left out.
            if (groupInfo.IsPublic)
            {
                ValueWriter.WriteEnum(writer, groupInfo.GroupType, "GroupType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // From here on, every string is written unconditionally, ending with DomainController.
            ValueWriter.WriteString(writer, groupInfo.Description, "Description", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteString(writer, groupInfo.Owner, "Photo", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteString(writer, groupInfo.Location, "SharePointUrl", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteString(writer, groupInfo.Website, "InboxUrl", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteString(writer, groupInfo.Phone, "CalendarUrl", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteString(writer, groupInfo.Language, "DomainController", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
    #endregion

    #region ExternalDirectoryObjectSerializer
    /// <summary>
    /// Writes a DirectoryLabel as ExternalDirectoryObjectId followed by LegacyDn, always both. The
    /// two address writers below reuse it without a name, so only these two children are produced.
    /// </summary>
    internal class ExternalDirectoryObjectSerializer : ElementWriter<DirectoryLabel>
    {
        public ExternalDirectoryObjectSerializer(string elementName, string xmlNamespace)
        : base(elementName, xmlNamespace)
        {
        }

        public static ExternalDirectoryObjectSerializer GetOrCreate(string elementName, string xmlNamespace)
        {
            ExternalDirectoryObjectSerializer instance = NamespacedObjectRegistry.FindObject<ExternalDirectoryObjectSerializer>(((xmlNamespace + "/") + elementName));
            if (instance == null)
            {
                instance = new ExternalDirectoryObjectSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter writer, DirectoryLabel directoryLabel)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            ValueWriter.WriteString(writer, directoryLabel.Address, "ExternalDirectoryObjectId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteString(writer, directoryLabel.Label, "LegacyDn", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
    #endregion

    #region ExternalDirectoryObjectInfoSerializer
    /// <summary>
    /// Wraps a PrimaryAddress in this writer's element and hands all of its content to a name-less
    /// ExternalDirectoryObjectSerializer.
    /// </summary>
    internal class ExternalDirectoryObjectInfoSerializer : ElementWriter<PrimaryAddress>
    {
        /// <summary>
        /// Resolved once in the constructor and shared by every write of this instance.
        /// </summary>
        private ExternalDirectoryObjectSerializer directoryObjectSerializer;

        public ExternalDirectoryObjectInfoSerializer(string elementName, string xmlNamespace)
        : base(elementName, xmlNamespace)
        {
            // With a null name the inner writer adds no element of its own, so its two children
            // sit directly inside this writer's element.
            this.directoryObjectSerializer = ExternalDirectoryObjectSerializer.GetOrCreate(null, xmlNamespace);
        }

        public static ExternalDirectoryObjectInfoSerializer GetOrCreate(string elementName, string xmlNamespace)
        {
            ExternalDirectoryObjectInfoSerializer instance = NamespacedObjectRegistry.FindObject<ExternalDirectoryObjectInfoSerializer>(((xmlNamespace + "/") + elementName));
            if (instance == null)
            {
                instance = new ExternalDirectoryObjectInfoSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter writer, PrimaryAddress primaryAddress)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // Passing a PrimaryAddress to a writer typed for DirectoryLabel compiles only because
            // PrimaryAddress can be used as a DirectoryLabel.
            this.directoryObjectSerializer.WriteXml(writer, primaryAddress);
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
    #endregion

    #region ExternalDirectoryObjectHandleSerializer
    /// <summary>
    /// Same arrangement as ExternalDirectoryObjectInfoSerializer, but for SecondaryAddress; the two
    /// classes differ only in their input type.
    /// </summary>
    internal class ExternalDirectoryObjectHandleSerializer : ElementWriter<SecondaryAddress>
    {
        private ExternalDirectoryObjectSerializer directoryObjectSerializer;

        public ExternalDirectoryObjectHandleSerializer(string elementName, string xmlNamespace)
        : base(elementName, xmlNamespace)
        {
            // The name-less inner writer is fetched once here, so it has to be resolvable when
            // this writer is first created.
            this.directoryObjectSerializer = ExternalDirectoryObjectSerializer.GetOrCreate(null, xmlNamespace);
        }

        public static ExternalDirectoryObjectHandleSerializer GetOrCreate(string elementName, string xmlNamespace)
        {
            ExternalDirectoryObjectHandleSerializer instance = NamespacedObjectRegistry.FindObject<ExternalDirectoryObjectHandleSerializer>(((xmlNamespace + "/") + elementName));
            if (instance == null)
            {
                instance = new ExternalDirectoryObjectHandleSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter writer, SecondaryAddress secondaryAddress)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // All content comes from the inner writer, so changing
            // ExternalDirectoryObjectSerializer changes both address writers at once.
            this.directoryObjectSerializer.WriteXml(writer, secondaryAddress);
            if (this.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
    #endregion
}
