/*
 * Serializes the response objects of several service operations to XML through a tree of
 * ElementWriter subclasses, each writing one kind of element. A response-level writer opens its
 * element and writes the shared response content through a ResponseMessageSerializer2 it obtains
 * in its constructor. It then hands nested objects to child writers, which recurse the same way
 * down to leaf writers that emit scalar values through ValueWriter. Every writer here comes from a
 * static factory that first looks in NamespacedObjectRegistry by namespace and element name, so
 * writer instances are shared and their fields only cache references to child writers. Each
 * WriteXml wraps its output in a start and end element only when ElementName is non-null, so a
 * writer with a null name writes its content straight into the caller's open element.
 */
namespace AlsaVia.Exchange
{
    using System;
    using System.Xml;

    /// <summary>
    /// Writes one mail tip: an optional recipient mailbox, the pending-tips enum, an optional
    /// out-of-office block, and a run of scalar values, each gated by its own boolean on the
    /// MailTipDetails object. Child writers are looked up only when the member they write is
    /// non-null.
    /// </summary>
    internal class MailTipsSerializer : ElementWriter<MailTipDetails>
    {
        
        /// <summary>
        /// Holds the MailboxSerializer fetched for the recipient. It is reassigned on every write
        /// that has a recipient, so it is a cached reference and not configuration.
        /// </summary>
        MailboxSerializer mailboxSerializer;
        
        /// <summary>
        /// Set from OutOfOfficeSerializer.Create each time an Oof value is present, in the same way
        /// as the mailbox field.
        /// </summary>
        OutOfOfficeSerializer outOfOfficeSerializer;

        /// <summary>
        /// Constructing directly gives a writer that is not in the registry. Code that wants the
        /// shared instance for a name and namespace pair goes through Create.
        /// </summary>
        public MailTipsSerializer(string elementName, string xmlNamespace) :
                base(elementName, xmlNamespace)
        {
        }

        /// <summary>
        /// Returns the registry's writer for this namespace and element name, and builds and
        /// registers one only when the lookup finds nothing. When the lookup does find a writer, it
        /// is returned as is and no new one is constructed.
        /// </summary>
        public static MailTipsSerializer Create(string elementName, string xmlNamespace)
        {
            // The key is the namespace, a slash, then the element name, so Create("OutOfOffice",
            // ns) looks up ns + "/OutOfOffice". A null element name concatenates as an empty
            // string, which leaves the namespace followed by a trailing slash.
            MailTipsSerializer instance = NamespacedObjectRegistry.FindObject<MailTipsSerializer>((xmlNamespace + ("/" + elementName)));
            if ((instance == null))
            {
                instance = new MailTipsSerializer(elementName, xmlNamespace);
                // Hands the new writer to the registry so that later FindObject calls can return
                // it instead of building another.
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        /// <summary>
        /// Writes the members in a fixed order. mailTip must not be null, because its members are
        /// read without a check. Each optional scalar appears only when its gate flag is true. For
        /// example, a tip with HasRecipients true and IsLimited false writes TotalMemberCount from
        /// Count but writes no ExternalMemberCount.
        /// </summary>
        public override void WriteXml(XmlWriter writer, MailTipDetails mailTip)
        {
            // With a null ElementName no wrapper is opened, and the children go into whatever
            // element the caller has open. The matching check at the end keeps the start and end
            // calls balanced.
            if ((this.ElementName != null))
            {
                // The prefix is looked up from XmlNamespaceRegistry for this writer's namespace
                // instead of being written as a literal.
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // RecipientAddress is written only when Recipient is set. A null recipient leaves the
            // element out entirely.
            if ((mailTip.Recipient != null))
            {
                // The writer is fetched from the registry on each write and stored in the field
                // before use. It is requested under the name RecipientAddress, so the same
                // MailboxSerializer class writes Mailbox elsewhere under a separate registry
                // entry.
                this.mailboxSerializer = MailboxSerializer.GetOrCreate("RecipientAddress", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.mailboxSerializer.WriteXml(writer, mailTip.Recipient);
            }
            // PendingMailTips is always written from TipTypes. The cast boxes the enum value as
            // System.Enum, the form in which it is passed to ValueWriter.WriteEnum.
            ValueWriter.WriteEnum(writer, ((System.Enum)(mailTip.TipTypes)), "PendingMailTips", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if ((mailTip.Oof != null))
            {
                // OutOfOffice is nested here and written by OutOfOfficeSerializer, which in turn
                // passes the reply body and the duration to their own writers.
                this.outOfOfficeSerializer = OutOfOfficeSerializer.Create("OutOfOffice", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.outOfOfficeSerializer.WriteXml(writer, mailTip.Oof);
            }
            // MailboxFull takes the value of HasMessage, but only when IsEnabled is true. With
            // IsEnabled false the element is skipped whatever HasMessage holds.
            if (mailTip.IsEnabled)
            {
                ValueWriter.WriteBoolean(writer, mailTip.HasMessage, "MailboxFull", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // CustomMailTip is written from Text with no flag check. It sits between the gated
            // boolean above and the member counts below, and ValueWriter decides what a null Text
            // produces.
            ValueWriter.WriteString(writer, mailTip.Text, "CustomMailTip", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (mailTip.HasRecipients)
            {
                // TotalMemberCount comes from Count and is gated by HasRecipients. A Count of zero
                // is still written when the flag is set, and any Count is omitted when the flag is
                // clear.
                ValueWriter.WriteInt32(writer, mailTip.Count, "TotalMemberCount", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (mailTip.IsLimited)
            {
                // ExternalMemberCount comes from MaxRecipients and is written only under the
                // IsLimited flag.
                ValueWriter.WriteInt32(writer, mailTip.MaxRecipients, "ExternalMemberCount", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (mailTip.Truncated)
            {
                // MaxMessageSize is taken from Size and is written only when Truncated is true.
                ValueWriter.WriteInt32(writer, mailTip.Size, "MaxMessageSize", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (mailTip.IsInternal)
            {
                // DeliveryRestricted is written from the IsExternal value, gated by IsInternal.
                ValueWriter.WriteBoolean(writer, mailTip.IsExternal, "DeliveryRestricted", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (mailTip.ShowPhone)
            {
                // IsModerated is written from ShowAddress when ShowPhone is set, and
                // InvalidRecipient below is written from ShowTitle when ShowDepartment is set. In
                // each pair the gate and the value are different members.
                ValueWriter.WriteBoolean(writer, mailTip.ShowAddress, "IsModerated", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (mailTip.ShowDepartment)
            {
                ValueWriter.WriteBoolean(writer, mailTip.ShowTitle, "InvalidRecipient", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (mailTip.IsVerified)
            {
                // Scope is the last child. It is written as an integer from Priority, and only
                // when IsVerified is true.
                ValueWriter.WriteInt32(writer, mailTip.Priority, "Scope", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // Closes the wrapper opened at the top under the same condition, so ElementName must
            // stay the same between the two checks.
            if ((this.ElementName != null))
            {
                writer.WriteEndElement();
            }
        }
    }
    /// <summary>
    /// Writes an out-of-office block with up to two children, the internal reply body and the time
    /// window, each skipped when null. When both are null the result is an empty element, or no
    /// output at all when ElementName is null.
    /// </summary>
    internal class OutOfOfficeSerializer : ElementWriter<OofSettings>
    {
        
        /// <summary>
        /// Cached reference to the ReplyBody writer, refreshed from the registry on each write that
        /// has an InternalMessage.
        /// </summary>
        ReplyBodySerializer replyBodySerializer;
        
        /// <summary>
        /// Cached reference to the Duration writer, refreshed whenever a Window is present.
        /// </summary>
        DurationSerializer durationSerializer;

        public OutOfOfficeSerializer(string elementName, string xmlNamespace) :
                base(elementName, xmlNamespace)
        {
        }

        /// <summary>
        /// Shared-instance factory that uses the same namespace-slash-name lookup as the other
        /// writers in this namespace.
        /// </summary>
        public static OutOfOfficeSerializer Create(string elementName, string xmlNamespace)
        {
            OutOfOfficeSerializer instance = NamespacedObjectRegistry.FindObject<OutOfOfficeSerializer>((xmlNamespace + ("/" + elementName)));
            if ((instance == null))
            {
                instance = new OutOfOfficeSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        /// <summary>
        /// ReplyBody comes before Duration in the output because of the order of the two null
        /// checks below. oofSettings itself must not be null.
        /// </summary>
        public override void WriteXml(XmlWriter writer, OofSettings oofSettings)
        {
            if ((this.ElementName != null))
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            if ((oofSettings.InternalMessage != null))
            {
                this.replyBodySerializer = ReplyBodySerializer.Create("ReplyBody", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.replyBodySerializer.WriteXml(writer, oofSettings.InternalMessage);
            }
            if ((oofSettings.Window != null))
            {
                this.durationSerializer = DurationSerializer.Create("Duration", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.durationSerializer.WriteXml(writer, oofSettings.Window);
            }
            if ((this.ElementName != null))
            {
                writer.WriteEndElement();
            }
        }
    }
    /// <summary>
    /// Leaf writer for an OofMessage: writes two string values and uses no nested writers.
    /// </summary>
    internal class ReplyBodySerializer : ElementWriter<OofMessage>
    {

        public ReplyBodySerializer(string elementName, string xmlNamespace) :
                base(elementName, xmlNamespace)
        {
        }

        /// <summary>
        /// Returns the registered ReplyBodySerializer for the pair and builds one only when the
        /// lookup misses.
        /// </summary>
        public static ReplyBodySerializer Create(string elementName, string xmlNamespace)
        {
            ReplyBodySerializer instance = NamespacedObjectRegistry.FindObject<ReplyBodySerializer>((xmlNamespace + ("/" + elementName)));
            if ((instance == null))
            {
                instance = new ReplyBodySerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        /// <summary>
        /// The value written under lang comes from Body, and the Message value comes from Subject.
        /// lang is passed WriteOptions.NameOnly while Message gets Default2, so the two values are
        /// written with different options.
        /// </summary>
        public override void WriteXml(XmlWriter writer, OofMessage message)
        {
            if ((this.ElementName != null))
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            ValueWriter.WriteString(writer, message.Body, "lang", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            ValueWriter.WriteString(writer, message.Subject, "Message", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if ((this.ElementName != null))
            {
                writer.WriteEndElement();
            }
        }
    }
    /// <summary>
    /// Leaf writer for a TimeWindow that emits StartTime, then EndTime, as date-time values.
    /// </summary>
    internal class DurationSerializer : ElementWriter<TimeWindow>
    {

        public DurationSerializer(string elementName, string xmlNamespace) :
                base(elementName, xmlNamespace)
        {
        }

        public static DurationSerializer Create(string elementName, string xmlNamespace)
        {
            DurationSerializer instance = NamespacedObjectRegistry.FindObject<DurationSerializer>((xmlNamespace + ("/" + elementName)));
            if ((instance == null))
            {
                instance = new DurationSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        /// <summary>
        /// Both dates are written without conditions. Nothing here compares StartTime with EndTime,
        /// so a window whose end precedes its start is written as given.
        /// </summary>
        public override void WriteXml(XmlWriter writer, TimeWindow window)
        {
            if ((this.ElementName != null))
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            ValueWriter.WriteDateTime(writer, window.StartTime, "StartTime", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteDateTime(writer, window.EndTime, "EndTime", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if ((this.ElementName != null))
            {
                writer.WriteEndElement();
            }
        }
    }
    /// <summary>
    /// Writes a mail-tips response: the shared response content first, then every MailTipRequest in
    /// MailTips inside an m:ResponseMessages wrapper.
    /// </summary>
    internal class UserAvailabilityResponseSerializer : ElementWriter<MailTipsResponse>
    {
        
        /// <summary>
        /// Obtained with a null element name. It is called through WriteContent between this
        /// writer's start and end tags, so whatever it emits lands inside this element.
        /// </summary>
        ResponseMessageSerializer2 responseMessageSerializer;
        
        /// <summary>
        /// Reassigned inside the loop for every entry in MailTips.
        /// </summary>
        MailTipsInfoSerializer mailTipsInfoSerializer;

        public UserAvailabilityResponseSerializer(string elementName, string xmlNamespace) :
                base(elementName, xmlNamespace)
        {
            // Unlike the child writers, this one is fetched at construction time. It is resolved
            // once per instance and reused on every write.
            this.responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
        }

        public static UserAvailabilityResponseSerializer Create(string elementName, string xmlNamespace)
        {
            // Looks up or creates the shared writer. A newly built instance also resolves its
            // response-message writer through its constructor.
            UserAvailabilityResponseSerializer instance = NamespacedObjectRegistry.FindObject<UserAvailabilityResponseSerializer>((xmlNamespace + ("/" + elementName)));
            if ((instance == null))
            {
                instance = new UserAvailabilityResponseSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        /// <summary>
        /// A null MailTips leaves out the ResponseMessages wrapper. An empty collection still
        /// writes an empty wrapper, because the start and end calls sit outside the loop.
        /// </summary>
        public override void WriteXml(XmlWriter writer, MailTipsResponse response)
        {
            if ((this.ElementName != null))
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // The shared response content is written first, so it comes before ResponseMessages in
            // the output.
            this.responseMessageSerializer.WriteContent(writer, response);
            if ((response.MailTips != null))
            {
                // The wrapper uses the literal prefix m instead of a registry lookup. The
                // WriteEndElement after the loop closes it.
                writer.WriteStartElement("m", "ResponseMessages", "http://schemas.microsoft.com/exchange/services/2006/messages");
                #region Foreach statement
                foreach (MailTipRequest mailTip in response.MailTips)
                {
                    // Fetched again on every iteration with the same arguments, so each entry goes
                    // through whichever writer the registry returns for that pair.
                    mailTipsInfoSerializer = MailTipsInfoSerializer.GetOrCreate("", "http://schemas.microsoft.com/exchange/services/2006/messages");
                    this.mailTipsInfoSerializer.WriteXml(writer, mailTip);
                }
                #endregion
                // Closes ResponseMessages before the outer element so that the nesting stays
                // balanced.
                writer.WriteEndElement();
            }
            if ((this.ElementName != null))
            {
                writer.WriteEndElement();
            }
        }
    }
    /// <summary>
    /// Writes a password-expiration response: the shared response content followed by a single
    /// PasswordExpirationDate value.
    /// </summary>
    internal class PasswordExpirationResponseSerializer : ElementWriter<TimeStampResponse>
    {
        
        ResponseMessageSerializer2 responseMessageSerializer;

        public PasswordExpirationResponseSerializer(string elementName, string xmlNamespace) :
                base(elementName, xmlNamespace)
        {
            // Resolved once per instance, with a null element name, so that its output goes inside
            // this writer's element.
            this.responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
        }

        /// <summary>
        /// Registry-backed factory. A second request for the same namespace and name is answered by
        /// the lookup instead of by construction.
        /// </summary>
        public static PasswordExpirationResponseSerializer Create(string elementName, string xmlNamespace)
        {
            PasswordExpirationResponseSerializer instance = NamespacedObjectRegistry.FindObject<PasswordExpirationResponseSerializer>((xmlNamespace + ("/" + elementName)));
            if ((instance == null))
            {
                instance = new PasswordExpirationResponseSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        /// <summary>
        /// Writes the shared content first, then PasswordExpirationDate from Timestamp. The date
        /// has no null or flag check and is written on every call.
        /// </summary>
        public override void WriteXml(XmlWriter writer, TimeStampResponse response)
        {
            if ((this.ElementName != null))
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            this.responseMessageSerializer.WriteContent(writer, response);
            ValueWriter.WriteDateTime(writer, response.Timestamp, "PasswordExpirationDate", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            if ((this.ElementName != null))
            {
                writer.WriteEndElement();
            }
        }
    }
    /// <summary>
    /// Writes a name-resolution response whose payload is a CalendarQuery. When Query is non-null,
    /// the query is passed to ResolutionSetSerializer as a ResolutionSet element.
    /// </summary>
    internal class ResolveNamesResponseSerializer : ElementWriter<CalendarQueryRequest>
    {
        
        ResponseMessageSerializer2 responseMessageSerializer;
        
        /// <summary>
        /// Cached reference to the ResolutionSet writer, refreshed whenever Query is present.
        /// </summary>
        ResolutionSetSerializer resolutionSetSerializer;

        public ResolveNamesResponseSerializer(string elementName, string xmlNamespace) :
                base(elementName, xmlNamespace)
        {
            this.responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
        }

        /// <summary>
        /// Returns the shared writer for this namespace and element name, building it on the first
        /// request.
        /// </summary>
        public static ResolveNamesResponseSerializer Create(string elementName, string xmlNamespace)
        {
            ResolveNamesResponseSerializer instance = NamespacedObjectRegistry.FindObject<ResolveNamesResponseSerializer>((xmlNamespace + ("/" + elementName)));
            if ((instance == null))
            {
                instance = new ResolveNamesResponseSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        /// <summary>
        /// Writes the shared content, then the optional ResolutionSet. A null Query produces only
        /// the shared content.
        /// </summary>
        public override void WriteXml(XmlWriter writer, CalendarQueryRequest response)
        {
            if ((this.ElementName != null))
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            this.responseMessageSerializer.WriteContent(writer, response);
            if ((response.Query != null))
            {
                this.resolutionSetSerializer = ResolutionSetSerializer.Create("ResolutionSet", "http://schemas.microsoft.com/exchange/services/2006/messages");
                this.resolutionSetSerializer.WriteXml(writer, response.Query);
            }
            if ((this.ElementName != null))
            {
                writer.WriteEndElement();
            }
        }
    }
    /// <summary>
    /// Writes a ResolutionSet: up to five paging values, each gated by its own boolean on the
    /// CalendarQuery. These are followed by one Resolution element for each slot whose runtime type
    /// is exactly CalendarSlot.
    /// </summary>
    internal class ResolutionSetSerializer : ElementWriter<CalendarQuery>
    {
        
        ResolutionSerializer resolutionSerializer;

        public ResolutionSetSerializer(string elementName, string xmlNamespace) :
                base(elementName, xmlNamespace)
        {
        }

        /// <summary>
        /// Shared-instance lookup keyed by namespace, slash and element name, as in the other
        /// writers.
        /// </summary>
        public static ResolutionSetSerializer Create(string elementName, string xmlNamespace)
        {
            ResolutionSetSerializer instance = NamespacedObjectRegistry.FindObject<ResolutionSetSerializer>((xmlNamespace + ("/" + elementName)));
            if ((instance == null))
            {
                instance = new ResolutionSetSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        /// <summary>
        /// The paging values here are passed WriteOptions.NameOnly, while most element values
        /// elsewhere in these writers use Default2.
        /// </summary>
        public override void WriteXml(XmlWriter writer, CalendarQuery query)
        {
            if ((this.ElementName != null))
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // Each check ties a gate flag to a separate value. IncludeWeekends gates StartHour
            // under IndexedPagingOffset, AllDay gates EndHour, Tentative gates Interval, Recurring
            // gates the Private boolean, and Cancelled gates Duration. A query with only AllDay
            // set writes just NumeratorOffset.
            if (query.IncludeWeekends)
            {
                ValueWriter.WriteInt32(writer, query.StartHour, "IndexedPagingOffset", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            }
            if (query.AllDay)
            {
                ValueWriter.WriteInt32(writer, query.EndHour, "NumeratorOffset", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            }
            if (query.Tentative)
            {
                ValueWriter.WriteInt32(writer, query.Interval, "AbsoluteDenominator", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            }
            if (query.Recurring)
            {
                ValueWriter.WriteBoolean(writer, query.Private, "IncludesLastItemInRange", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            }
            if (query.Cancelled)
            {
                ValueWriter.WriteInt32(writer, query.Duration, "TotalItemsInView", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            }
            // A null Slots skips the loop. No wrapper element surrounds the Resolution entries, so
            // they sit directly inside ResolutionSet after the paging values.
            if ((query.Slots != null))
            {
                #region Foreach statement
                foreach (CalendarSlot slot in query.Slots)
                {
                    // Because this is an exact-type comparison, a slot whose runtime type derives
                    // from CalendarSlot is not written. A null slot would throw on GetType.
                    if ((slot.GetType() == typeof(CalendarSlot)))
                    {
                        resolutionSerializer = ResolutionSerializer.Create("Resolution", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.resolutionSerializer.WriteXml(writer, slot);
                    }
                }
                #endregion
            }
            if ((this.ElementName != null))
            {
                writer.WriteEndElement();
            }
        }
    }
    /// <summary>
    /// Writes one Resolution element: an optional Mailbox from Attendee, then an optional Contact
    /// from Availability.
    /// </summary>
    internal class ResolutionSerializer : ElementWriter<CalendarSlot>
    {
        
        MailboxSerializer mailboxSerializer;
        
        ContactWriter contactWriter;

        public ResolutionSerializer(string elementName, string xmlNamespace) :
                base(elementName, xmlNamespace)
        {
        }

        /// <summary>
        /// Returns the registered ResolutionSerializer, creating one when the lookup misses.
        /// </summary>
        public static ResolutionSerializer Create(string elementName, string xmlNamespace)
        {
            ResolutionSerializer instance = NamespacedObjectRegistry.FindObject<ResolutionSerializer>((xmlNamespace + ("/" + elementName)));
            if ((instance == null))
            {
                instance = new ResolutionSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter writer, CalendarSlot slot)
        {
            if ((this.ElementName != null))
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // This mailbox is requested under the name Mailbox, which gives it a registry entry
            // separate from the RecipientAddress entry used for mail tips.
            if ((slot.Attendee != null))
            {
                this.mailboxSerializer = MailboxSerializer.GetOrCreate("Mailbox", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.mailboxSerializer.WriteXml(writer, slot.Attendee);
            }
            if ((slot.Availability != null))
            {
                this.contactWriter = ContactWriter.GetOrCreate("Contact", "http://schemas.microsoft.com/exchange/services/2006/types");
                // The contact is written through WriteContents rather than WriteXml, using a
                // ContactWriter fetched under the name Contact.
                this.contactWriter.WriteContents(writer, slot.Availability);
            }
            if ((this.ElementName != null))
            {
                writer.WriteEndElement();
            }
        }
    }
    /// <summary>
    /// Writes a delegate-token response: the shared content, then a Token element through
    /// ClientAccessTokenSerializer when Token is non-null.
    /// </summary>
    internal class GetDelegateTokenResponseSerializer : ElementWriter<OAuthRequest>
    {
        
        ResponseMessageSerializer2 responseMessageSerializer;
        
        ClientAccessTokenSerializer clientAccessTokenSerializer;

        public GetDelegateTokenResponseSerializer(string elementName, string xmlNamespace) :
                base(elementName, xmlNamespace)
        {
            // Resolved once with a null element name, so the shared response content is written
            // inline within this element.
            this.responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
        }

        /// <summary>
        /// Finds or creates the shared writer for this namespace and element name.
        /// </summary>
        public static GetDelegateTokenResponseSerializer Create(string elementName, string xmlNamespace)
        {
            GetDelegateTokenResponseSerializer instance = NamespacedObjectRegistry.FindObject<GetDelegateTokenResponseSerializer>((xmlNamespace + ("/" + elementName)));
            if ((instance == null))
            {
                instance = new GetDelegateTokenResponseSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter writer, OAuthRequest response)
        {
            if ((this.ElementName != null))
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            this.responseMessageSerializer.WriteContent(writer, response);
            if ((response.Token != null))
            {
                // Token is placed in the messages namespace, while the child values written by
                // ClientAccessTokenSerializer use the types namespace.
                this.clientAccessTokenSerializer = ClientAccessTokenSerializer.Create("Token", "http://schemas.microsoft.com/exchange/services/2006/messages");
                this.clientAccessTokenSerializer.WriteXml(writer, response.Token);
            }
            if ((this.ElementName != null))
            {
                writer.WriteEndElement();
            }
        }
    }
    /// <summary>
    /// Leaf writer for an AccessToken: four values in a fixed order, all written without
    /// conditions.
    /// </summary>
    internal class ClientAccessTokenSerializer : ElementWriter<AccessToken>
    {

        public ClientAccessTokenSerializer(string elementName, string xmlNamespace) :
                base(elementName, xmlNamespace)
        {
        }

        /// <summary>
        /// Registry-backed factory following the same find, create and register sequence as the
        /// others.
        /// </summary>
        public static ClientAccessTokenSerializer Create(string elementName, string xmlNamespace)
        {
            ClientAccessTokenSerializer instance = NamespacedObjectRegistry.FindObject<ClientAccessTokenSerializer>((xmlNamespace + ("/" + elementName)));
            if ((instance == null))
            {
                instance = new ClientAccessTokenSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        /// <summary>
        /// The output order is Id from Value, TokenType from the enum, TokenValue from Scope, then
        /// TTL from Audience. Each member maps to the name passed beside it, not to a member with a
        /// similar name.
        /// </summary>
        public override void WriteXml(XmlWriter writer, AccessToken token)
        {
            if ((this.ElementName != null))
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            ValueWriter.WriteString(writer, token.Value, "Id", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteEnum(writer, ((System.Enum)(token.TokenType)), "TokenType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteString(writer, token.Scope, "TokenValue", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteString(writer, token.Audience, "TTL", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if ((this.ElementName != null))
            {
                writer.WriteEndElement();
            }
        }
    }
    /// <summary>
    /// Writes a search response: the shared content, an optional RootFolder built from Paging, and
    /// an optional HighlightTerms list built from Aliases.
    /// </summary>
    internal class SearchResultsResponseSerializer : ElementWriter<GroupQueryRequest>
    {
        
        ResponseMessageSerializer2 responseMessageSerializer;
        
        ConversationViewSerializer conversationViewSerializer;
        
        /// <summary>
        /// Cached reference to the Term writer, reassigned for every alias in the loop.
        /// </summary>
        HighlightTermSerializer highlightTermSerializer;

        public SearchResultsResponseSerializer(string elementName, string xmlNamespace) :
                base(elementName, xmlNamespace)
        {
            // Fetched at construction with a null element name and reused for every response this
            // instance writes.
            this.responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
        }

        public static SearchResultsResponseSerializer Create(string elementName, string xmlNamespace)
        {
            SearchResultsResponseSerializer instance = NamespacedObjectRegistry.FindObject<SearchResultsResponseSerializer>((xmlNamespace + ("/" + elementName)));
            if ((instance == null))
            {
                instance = new SearchResultsResponseSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter writer, GroupQueryRequest response)
        {
            if ((this.ElementName != null))
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // The shared content comes before RootFolder, which comes before HighlightTerms.
            // Changing the order of these calls changes the element order in the output.
            this.responseMessageSerializer.WriteContent(writer, response);
            if ((response.Paging != null))
            {
                this.conversationViewSerializer = ConversationViewSerializer.Create("RootFolder", "http://schemas.microsoft.com/exchange/services/2006/messages");
                this.conversationViewSerializer.WriteXml(writer, response.Paging);
            }
            if ((response.Aliases != null))
            {
                // HighlightTerms is written with the literal m prefix in the messages namespace,
                // whereas each Term inside it is written in the types namespace.
                writer.WriteStartElement("m", "HighlightTerms", "http://schemas.microsoft.com/exchange/services/2006/messages");
                #region Foreach statement
                // Each NameEntry2 becomes one Term element. There is no type filter here, so every
                // entry, derived types included, goes through HighlightTermSerializer.
                foreach (NameEntry2 term in response.Aliases)
                {
                    highlightTermSerializer = HighlightTermSerializer.Create("Term", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.highlightTermSerializer.WriteXml(writer, term);
                }
                #endregion
                writer.WriteEndElement();
            }
            if ((this.ElementName != null))
            {
                writer.WriteEndElement();
            }
        }
    }
    /// <summary>
    /// Writes the paging view: five flag-gated paging values, then either a Groups child or an
    /// Items child, chosen by the exact runtime type of Cursor.
    /// </summary>
    internal class ConversationViewSerializer : ElementWriter<PagingOptions>
    {
        
        ConversationGroupsSerializer conversationGroupsSerializer;
        
        ConversationItemsSerializer conversationItemsSerializer;

        public ConversationViewSerializer(string elementName, string xmlNamespace) :
                base(elementName, xmlNamespace)
        {
        }

        /// <summary>
        /// Returns the shared ConversationViewSerializer for the pair, constructing and registering
        /// it on a miss.
        /// </summary>
        public static ConversationViewSerializer Create(string elementName, string xmlNamespace)
        {
            ConversationViewSerializer instance = NamespacedObjectRegistry.FindObject<ConversationViewSerializer>((xmlNamespace + ("/" + elementName)));
            if ((instance == null))
            {
                instance = new ConversationViewSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter writer, PagingOptions paging)
        {
            if ((this.ElementName != null))
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // Uses the same gate-and-value pairing as the resolution set. HasMore gates PageIndex,
            // Sorted gates PageSize, Filtered gates TotalCount, Expanded gates Grouped, and
            // Reverse gates Depth. For example, HasMore true with PageIndex 3 writes
            // IndexedPagingOffset 3, while HasMore false drops it even when PageIndex is nonzero.
            if (paging.HasMore)
            {
                ValueWriter.WriteInt32(writer, paging.PageIndex, "IndexedPagingOffset", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            }
            if (paging.Sorted)
            {
                ValueWriter.WriteInt32(writer, paging.PageSize, "NumeratorOffset", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            }
            if (paging.Filtered)
            {
                ValueWriter.WriteInt32(writer, paging.TotalCount, "AbsoluteDenominator", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            }
            if (paging.Expanded)
            {
                ValueWriter.WriteBoolean(writer, paging.Grouped, "IncludesLastItemInRange", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            }
            if (paging.Reverse)
            {
                ValueWriter.WriteInt32(writer, paging.Depth, "TotalItemsInView", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            }
            // Cursor is held as a wider type and dispatched on. Exactly ResultGroups writes
            // Groups, exactly MemberList writes Items, and any other type, including a subclass of
            // either, writes nothing.
            if ((paging.Cursor != null))
            {
                if ((paging.Cursor.GetType() == typeof(ResultGroups)))
                {
                    conversationGroupsSerializer = ConversationGroupsSerializer.Create("Groups", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.conversationGroupsSerializer.WriteXml(writer, ((ResultGroups)(paging.Cursor)));
                }
                if ((paging.Cursor.GetType() == typeof(MemberList)))
                {
                    conversationItemsSerializer = ConversationItemsSerializer.Create("Items", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.conversationItemsSerializer.WriteXml(writer, ((MemberList)(paging.Cursor)));
                }
            }
            if ((this.ElementName != null))
            {
                writer.WriteEndElement();
            }
        }
    }
    /// <summary>
    /// Writes Groups: one GroupedItems element for each entry whose runtime type is exactly
    /// ResultGroup.
    /// </summary>
    internal class ConversationGroupsSerializer : ElementWriter<ResultGroups>
    {
        
        ConversationGroupSerializer conversationGroupSerializer;

        public ConversationGroupsSerializer(string elementName, string xmlNamespace) :
                base(elementName, xmlNamespace)
        {
        }

        /// <summary>
        /// Looks up the shared writer by namespace and element name and creates it on first use.
        /// </summary>
        public static ConversationGroupsSerializer Create(string elementName, string xmlNamespace)
        {
            ConversationGroupsSerializer instance = NamespacedObjectRegistry.FindObject<ConversationGroupsSerializer>((xmlNamespace + ("/" + elementName)));
            if ((instance == null))
            {
                instance = new ConversationGroupsSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter writer, ResultGroups groups)
        {
            if ((this.ElementName != null))
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            if ((groups.Groups != null))
            {
                #region Foreach statement
                foreach (ResultGroup group in groups.Groups)
                {
                    // This comparison skips entries of a derived type. A null entry would throw on
                    // GetType.
                    if ((group.GetType() == typeof(ResultGroup)))
                    {
                        conversationGroupSerializer = ConversationGroupSerializer.Create("GroupedItems", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.conversationGroupSerializer.WriteXml(writer, group);
                    }
                }
                #endregion
            }
            if ((this.ElementName != null))
            {
                writer.WriteEndElement();
            }
        }
    }
    /// <summary>
    /// Writes one GroupedItems element: the GroupIndex string from GroupName, then the group's
    /// Items through the same ConversationItemsSerializer that writes an ungrouped cursor.
    /// </summary>
    internal class ConversationGroupSerializer : ElementWriter<ResultGroup>
    {
        
        ConversationItemsSerializer conversationItemsSerializer;

        public ConversationGroupSerializer(string elementName, string xmlNamespace) :
                base(elementName, xmlNamespace)
        {
        }

        /// <summary>
        /// Returns the registered writer and constructs a new one only when none is found.
        /// </summary>
        public static ConversationGroupSerializer Create(string elementName, string xmlNamespace)
        {
            ConversationGroupSerializer instance = NamespacedObjectRegistry.FindObject<ConversationGroupSerializer>((xmlNamespace + ("/" + elementName)));
            if ((instance == null))
            {
                instance = new ConversationGroupSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter writer, ResultGroup group)
        {
            if ((this.ElementName != null))
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // GroupIndex is always written, and before Items, so it appears even for a group whose
            // Members is null.
            ValueWriter.WriteString(writer, group.GroupName, "GroupIndex", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if ((group.Members != null))
            {
                this.conversationItemsSerializer = ConversationItemsSerializer.Create("Items", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.conversationItemsSerializer.WriteXml(writer, group.Members);
            }
            if ((this.ElementName != null))
            {
                writer.WriteEndElement();
            }
        }
    }
    /// <summary>
    /// Writes an Items element by dispatching each entry in Entries, on its exact runtime type, to
    /// one of eleven item writers, each under its own element name.
    /// </summary>
    internal class ConversationItemsSerializer : ElementWriter<MemberList>
    {
        
        /// <summary>
        /// Each of these fields caches the writer most recently fetched for one item type. They are
        /// reassigned inside the loop before use, so a value left from an earlier entry is never
        /// read.
        /// </summary>
        MessageWriter messageWriter;
        
        DistributionListWriter distributionListWriter;
        
        CalendarItemWriter3 calendarItemWriter3;
        
        CalendarItemWriter2 calendarItemWriter2;
        
        CalendarItemWriter calendarItemWriter;
        
        CalendarEventWriter calendarEventWriter;
        
        MessageItemWriter messageItemWriter;
        
        TaskItemWriter taskItemWriter;
        
        ContactWriter contactWriter;
        
        ItemWriter itemWriter;
        
        CalendarProposalWriter calendarProposalWriter;

        public ConversationItemsSerializer(string elementName, string xmlNamespace) :
                base(elementName, xmlNamespace)
        {
        }

        /// <summary>
        /// Shared-instance factory. Both ConversationViewSerializer and ConversationGroupSerializer
        /// request it under the name Items.
        /// </summary>
        public static ConversationItemsSerializer Create(string elementName, string xmlNamespace)
        {
            ConversationItemsSerializer instance = NamespacedObjectRegistry.FindObject<ConversationItemsSerializer>((xmlNamespace + ("/" + elementName)));
            if ((instance == null))
            {
                instance = new ConversationItemsSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        /// <summary>
        /// Entries that match none of the listed types produce no output. The checks are separate
        /// if statements, but each tests equality with one concrete type, so at most one branch can
        /// match a given entry.
        /// </summary>
        public override void WriteXml(XmlWriter writer, MemberList items)
        {
            if ((this.ElementName != null))
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            if ((items.Entries != null))
            {
                #region Foreach statement
                foreach (ItemBase item in items.Entries)
                {
                    // A CalendarItemBase is written as Message through WriteXml. The element name
                    // comes from the factory argument, not from the item's type.
                    if ((item.GetType() == typeof(CalendarItemBase)))
                    {
                        messageWriter = MessageWriter.Create("Message", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.messageWriter.WriteXml(writer, ((CalendarItemBase)(item)));
                    }
                    if ((item.GetType() == typeof(ContactRecord)))
                    {
                        distributionListWriter = DistributionListWriter.GetOrCreate("DistributionList", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.distributionListWriter.WriteXml(writer, ((ContactRecord)(item)));
                    }
                    if ((item.GetType() == typeof(CalendarEventRecord)))
                    {
                        calendarItemWriter3 = CalendarItemWriter3.Create("MeetingRequest", "http://schemas.microsoft.com/exchange/services/2006/types");
                        // This branch and several below call WriteContent or WriteContents instead
                        // of WriteXml. The method used differs by writer class and has to match
                        // what that class provides.
                        this.calendarItemWriter3.WriteContent(writer, ((CalendarEventRecord)(item)));
                    }
                    if ((item.GetType() == typeof(ContactGroupItem)))
                    {
                        calendarItemWriter2 = CalendarItemWriter2.GetOrCreate("MeetingMessage", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.calendarItemWriter2.WriteContents(writer, ((ContactGroupItem)(item)));
                    }
                    if ((item.GetType() == typeof(CalendarItem2)))
                    {
                        calendarItemWriter = CalendarItemWriter.Create("CalendarItem", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.calendarItemWriter.WriteXml(writer, ((CalendarItem2)(item)));
                    }
                    if ((item.GetType() == typeof(DeferredItemState)))
                    {
                        calendarEventWriter = CalendarEventWriter.GetOrCreate("MeetingCancellation", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.calendarEventWriter.WriteContents(writer, ((DeferredItemState)(item)));
                    }
                    if ((item.GetType() == typeof(BinaryAttachmentRecord)))
                    {
                        messageItemWriter = MessageItemWriter.Create("PostItem", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.messageItemWriter.WriteContent(writer, ((BinaryAttachmentRecord)(item)));
                    }
                    if ((item.GetType() == typeof(TaskRecord)))
                    {
                        taskItemWriter = TaskItemWriter.Create("Task", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.taskItemWriter.WriteContent(writer, ((TaskRecord)(item)));
                    }
                    if ((item.GetType() == typeof(ContactItem2)))
                    {
                        contactWriter = ContactWriter.GetOrCreate("Contact", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.contactWriter.WriteContents(writer, ((ContactItem2)(item)));
                    }
                    // Only an entry whose runtime type is exactly ItemBase reaches the generic
                    // Item writer. Subclasses not listed in these branches do not fall back to it.
                    if ((item.GetType() == typeof(ItemBase)))
                    {
                        itemWriter = ItemWriter.Create("Item", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.itemWriter.WriteXml(writer, item);
                    }
                    if ((item.GetType() == typeof(ExpiringDeferredItemState)))
                    {
                        calendarProposalWriter = CalendarProposalWriter.GetOrCreate("MeetingResponse", "http://schemas.microsoft.com/exchange/services/2006/types");
                        // The last branch passes an ExpiringDeferredItemState to the
                        // MeetingResponse writer through WriteContents. Even if it matches, no
                        // other branch can, because every check compares exact types.
                        this.calendarProposalWriter.WriteContents(writer, ((ExpiringDeferredItemState)(item)));
                    }
                }
                #endregion
            }
            if ((this.ElementName != null))
            {
                writer.WriteEndElement();
            }
        }
    }
    /// <summary>
    /// Leaf writer for a NameEntry2: Scope from Alias, then Value from Target, both written without
    /// conditions.
    /// </summary>
    internal class HighlightTermSerializer : ElementWriter<NameEntry2>
    {

        public HighlightTermSerializer(string elementName, string xmlNamespace) :
                base(elementName, xmlNamespace)
        {
        }

        /// <summary>
        /// Returns the shared HighlightTermSerializer for the pair. Because the search response
        /// calls this once per alias, after the first call the lookup serves it.
        /// </summary>
        public static HighlightTermSerializer Create(string elementName, string xmlNamespace)
        {
            HighlightTermSerializer instance = NamespacedObjectRegistry.FindObject<HighlightTermSerializer>((xmlNamespace + ("/" + elementName)));
            if ((instance == null))
            {
                instance = new HighlightTermSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter writer, NameEntry2 term)
        {
            if ((this.ElementName != null))
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            ValueWriter.WriteString(writer, term.Alias, "Scope", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteString(writer, term.Target, "Value", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if ((this.ElementName != null))
            {
                writer.WriteEndElement();
            }
        }
    }
    /// <summary>
    /// Writes a groups response: the shared content, an optional m:Groups list of Group elements,
    /// and a trailing PhotoUrl string.
    /// </summary>
    internal class GroupsResponseSerializer : ElementWriter<FederatedGroupsResponse>
    {
        
        ResponseMessageSerializer2 responseMessageSerializer;
        
        DirectoryGroupWriter directoryGroupWriter;

        public GroupsResponseSerializer(string elementName, string xmlNamespace) :
                base(elementName, xmlNamespace)
        {
            // Resolved once at construction with a null element name, so the shared content goes
            // inside this element and no wrapper of its own is written.
            this.responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
        }

        public static GroupsResponseSerializer Create(string elementName, string xmlNamespace)
        {
            GroupsResponseSerializer instance = NamespacedObjectRegistry.FindObject<GroupsResponseSerializer>((xmlNamespace + ("/" + elementName)));
            if ((instance == null))
            {
                instance = new GroupsResponseSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter writer, FederatedGroupsResponse response)
        {
            if ((this.ElementName != null))
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            this.responseMessageSerializer.WriteContent(writer, response);
            // A null Groups leaves out the wrapper. An empty collection still produces an empty
            // Groups element, because the start and end calls are outside the loop.
            if ((response.Groups != null))
            {
                writer.WriteStartElement("m", "Groups", "http://schemas.microsoft.com/exchange/services/2006/messages");
                #region Foreach statement
                // Every FederatedGroup goes through DirectoryGroupWriter with no type filter, and
                // the writer is fetched again for each entry.
                foreach (FederatedGroup group in response.Groups)
                {
                    directoryGroupWriter = DirectoryGroupWriter.GetOrCreate("Group", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.directoryGroupWriter.WriteXml(writer, group);
                }
                #endregion
                writer.WriteEndElement();
            }
            // PhotoUrl is written from Domain after the Groups list on every call, whether or not
            // Groups is null.
            ValueWriter.WriteString(writer, response.Domain, "PhotoUrl", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            if ((this.ElementName != null))
            {
                writer.WriteEndElement();
            }
        }
    }
}
