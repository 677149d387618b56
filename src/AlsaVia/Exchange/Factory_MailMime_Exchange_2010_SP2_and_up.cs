/*
 * Turns Exchange web-service response, state, extension, sync and preview objects into XML through
 * a family of small writer classes, each bound to one element name and namespace. A writer is
 * obtained through a static GetOrCreate that looks it up in NamespacedObjectRegistry and registers
 * a new one only on a miss, so later requests for the same namespace and name get the registered
 * instance. Each WriteXml opens its own element when it has a name, hands the content to nested
 * writers or ValueWriter helpers, then closes the element. Nested writers fetched with a null name
 * therefore merge their output into the parent's element. The response writers all delegate to a
 * ResponseSetSerializer, while the other writers emit fixed child elements in a set order.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    /// Writes a ResponseKindXXXIII by wrapping the shared response-set content in this writer's
    /// element. The nineteen ResponseKind writers that follow have the same shape and differ only
    /// in the type they accept.
    /// </summary>
    internal class ExchangeEntityWriter : ElementWriter<ResponseKindXXXIII>
    {
        /// <summary>
        /// Produces all of this writer's content. It is set once in the constructor and reused for
        /// every response this shared instance writes.
        /// </summary>
        private ResponseSetSerializer responseSetSerializer;

        /// <summary>
        /// The inner serializer is fetched with a null element name, so it adds no wrapper of its
        /// own. Its output lands directly inside the element opened here.
        /// </summary>
        public ExchangeEntityWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.responseSetSerializer = ResponseSetSerializer.GetOrCreate(null, xmlNamespace);
        }

        /// <summary>
        /// Instances are cached under the key "namespace/elementName", so every caller asking for
        /// the same pair shares one writer. With a null element name the key is "namespace/",
        /// because string concatenation treats null as empty.
        /// </summary>
        public static ExchangeEntityWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            // RegisterObject receives only the instance, not the key string built here, so reuse
            // depends on the registry storing the new writer where this same lookup will find it
            // next time.
            ExchangeEntityWriter instance = NamespacedObjectRegistry.FindObject<ExchangeEntityWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new ExchangeEntityWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        /// <summary>
        /// When ElementName is null, no element is opened or closed. The content is then written
        /// into whatever element the caller has open, and the two null checks must stay paired or
        /// the end tags will not balance.
        /// </summary>
        public override void WriteXml(XmlWriter xmlWriter, ResponseKindXXXIII response)
        {
            // This check and the one after the content must both test ElementName, which is fixed
            // at construction, so a start tag is written exactly when an end tag will be.
            if (this.ElementName != null)
            {
                // The prefix is resolved from the namespace rather than passed in, so callers
                // choose only the element name and namespace.
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // If this call throws, the exception leaves WriteXml before the closing
            // WriteEndElement, so the start tag written above stays open in the XmlWriter.
            this.responseSetSerializer.WriteXml(xmlWriter, response);
            if (this.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// Uses the same wrapper-plus-shared-content shape as ExchangeEntityWriter, for
    /// ResponseKindXXXIV, so what it writes differs only in the element name and namespace it was
    /// registered with.
    /// </summary>
    internal class FolderWriter : ElementWriter<ResponseKindXXXIV>
    {
        private ResponseSetSerializer responseSetSerializer;

        /// <summary>
        /// The inner serializer gets this writer's namespace but a null name, so it never opens a
        /// second element around the content.
        /// </summary>
        public FolderWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.responseSetSerializer = ResponseSetSerializer.GetOrCreate(null, xmlNamespace);
        }

        public static FolderWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            // Example: GetOrCreate("Folder", ns) looks up ns + "/Folder"; a miss builds and
            // registers a writer, and the next call with the same pair returns that one.
            FolderWriter instance = NamespacedObjectRegistry.FindObject<FolderWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new FolderWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter xmlWriter, ResponseKindXXXIV response)
        {
            if (this.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // The content goes inside the Folder-level element opened above, or straight into the
            // caller's open element when ElementName is null.
            this.responseSetSerializer.WriteXml(xmlWriter, response);
            if (this.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// Writes a ResponseKindXXXV as the shared response-set content, optionally wrapped in this
    /// writer's own element.
    /// </summary>
    internal class ContactWriter2 : ElementWriter<ResponseKindXXXV>
    {
        private ResponseSetSerializer responseSetSerializer;

        public ContactWriter2(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.responseSetSerializer = ResponseSetSerializer.GetOrCreate(null, xmlNamespace);
        }

        /// <summary>
        /// Each registered name gets its own instance, so asking for two different element names in
        /// one namespace yields two writers sharing one inner serializer lookup pattern.
        /// </summary>
        public static ContactWriter2 GetOrCreate(string elementName, string xmlNamespace)
        {
            ContactWriter2 instance = NamespacedObjectRegistry.FindObject<ContactWriter2>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new ContactWriter2(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter xmlWriter, ResponseKindXXXV response)
        {
            if (this.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // All content comes from the shared serializer; this class adds nothing but the
            // optional wrapper element.
            this.responseSetSerializer.WriteXml(xmlWriter, response);
            if (this.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// Writes a ResponseKindXXXVI by wrapping the shared response-set content, with the same
    /// null-name behaviour as the writers above.
    /// </summary>
    internal class CalendarWriter : ElementWriter<ResponseKindXXXVI>
    {
        private ResponseSetSerializer responseSetSerializer;

        public CalendarWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.responseSetSerializer = ResponseSetSerializer.GetOrCreate(null, xmlNamespace);
        }

        public static CalendarWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            // A null element name gives the key ns + "/", which is also the key under which a
            // nameless writer of this type is looked up.
            CalendarWriter instance = NamespacedObjectRegistry.FindObject<CalendarWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new CalendarWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter xmlWriter, ResponseKindXXXVI response)
        {
            if (this.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // The response is passed unchanged; the compiler accepts it because the inner
            // serializer's WriteXml takes a type that ResponseKindXXXVI converts to.
            this.responseSetSerializer.WriteXml(xmlWriter, response);
            if (this.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// Writes the shared response-set content, then the Members list, then the Owners list, in that
    /// order.
    /// </summary>
    internal class GroupMembersWriter : ElementWriter<ComparedFieldsResponse>
    {
        /// <summary>
        /// Writes the shared response-set part that comes before the Members and Owners lists.
        /// </summary>
        private ResponseSetSerializer responseSetSerializer;

        /// <summary>
        /// Left null by the constructor and assigned only inside the loops of WriteXml, so it stays
        /// null until a list with at least one entry has been written.
        /// </summary>
        private ExternalDirectoryIdSerializer identitySerializer;

        public GroupMembersWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            // Unlike responseSetSerializer, the identity serializer is not fetched here, because
            // its element name and namespace are fixed in WriteXml.
            this.responseSetSerializer = ResponseSetSerializer.GetOrCreate(null, xmlNamespace);
        }

        public static GroupMembersWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            // The key follows the same namespace + "/" + elementName pattern as every other
            // GetOrCreate in this file.
            GroupMembersWriter instance = NamespacedObjectRegistry.FindObject<GroupMembersWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new GroupMembersWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        /// <summary>
        /// A null Fields or ExtraFields list omits its container element entirely. An empty list
        /// still writes an empty Members or Owners element.
        /// </summary>
        public override void WriteXml(XmlWriter xmlWriter, ComparedFieldsResponse response)
        {
            if (this.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // The shared content must come first so that Members and Owners appear after it as
            // later children of the same element.
            this.responseSetSerializer.WriteXml(xmlWriter, response);
            // Example: two Fields entries and a null ExtraFields give the response-set content, an
            // m:Members element with two IdentityDetails children, and no Owners element.
            if (response.Fields != null)
            {
                // The "m" prefix is fixed for the messages namespace here, rather than looked up
                // through XmlNamespaceRegistry as the outer element is.
                xmlWriter.WriteStartElement("m", "Members", "http://schemas.microsoft.com/exchange/services/2006/messages");
                // Entries are written in the order the Fields collection enumerates them, one
                // IdentityDetails element each.
                foreach (FieldName member in response.Fields)
                {
                    // The registry returns the same cached IdentityDetails writer on every pass,
                    // so fetching it inside the loop yields one instance per namespace and name.
                    // Members and owners are both written as IdentityDetails elements.
                    this.identitySerializer = ExternalDirectoryIdSerializer.GetOrCreate("IdentityDetails", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.identitySerializer.WriteXml(xmlWriter, member);
                }
                // Closes Members before Owners is opened, so the two lists are siblings rather
                // than nested.
                xmlWriter.WriteEndElement();
            }
            if (response.ExtraFields != null)
            {
                // Owners come from ExtraFields and always follow Members when both are present.
                xmlWriter.WriteStartElement("m", "Owners", "http://schemas.microsoft.com/exchange/services/2006/messages");
                // Owners are written in the collection's enumeration order, with the same cached
                // IdentityDetails writer used for Members.
                foreach (FieldName owner in response.ExtraFields)
                {
                    this.identitySerializer = ExternalDirectoryIdSerializer.GetOrCreate("IdentityDetails", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.identitySerializer.WriteXml(xmlWriter, owner);
                }
                xmlWriter.WriteEndElement();
            }
            if (this.ElementName != null)
            {
                // Closes the outer element last, after both lists, matching the start tag opened
                // only when ElementName is set.
                xmlWriter.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// Writes a ResponseKindXXXVII as the shared response-set content inside the optional wrapper
    /// element.
    /// </summary>
    internal class TaskWriter : ElementWriter<ResponseKindXXXVII>
    {
        private ResponseSetSerializer responseSetSerializer;

        public TaskWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.responseSetSerializer = ResponseSetSerializer.GetOrCreate(null, xmlNamespace);
        }

        public static TaskWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            // As elsewhere, a miss both creates and registers the writer, so only the first
            // request for a given pair constructs one.
            TaskWriter instance = NamespacedObjectRegistry.FindObject<TaskWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new TaskWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter xmlWriter, ResponseKindXXXVII response)
        {
            if (this.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // With a null ElementName the content is written straight into whatever element the
            // caller currently has open.
            this.responseSetSerializer.WriteXml(xmlWriter, response);
            if (this.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// Writes a ResponseKindXXXVIII in the same wrapper-plus-shared-content form.
    /// </summary>
    internal class NoteWriter : ElementWriter<ResponseKindXXXVIII>
    {
        private ResponseSetSerializer responseSetSerializer;

        public NoteWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.responseSetSerializer = ResponseSetSerializer.GetOrCreate(null, xmlNamespace);
        }

        public static NoteWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            // Example: GetOrCreate(null, ns) looks up ns + "/" and returns a writer that emits the
            // content without a wrapper.
            NoteWriter instance = NamespacedObjectRegistry.FindObject<NoteWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new NoteWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter xmlWriter, ResponseKindXXXVIII response)
        {
            if (this.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // The wrapper, when present, contains only what the shared serializer writes here.
            this.responseSetSerializer.WriteXml(xmlWriter, response);
            if (this.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// Writes a ResponseKindXXXIX as the shared response-set content, optionally wrapped.
    /// </summary>
    internal class MessageWriter2 : ElementWriter<ResponseKindXXXIX>
    {
        private ResponseSetSerializer responseSetSerializer;

        public MessageWriter2(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.responseSetSerializer = ResponseSetSerializer.GetOrCreate(null, xmlNamespace);
        }

        public static MessageWriter2 GetOrCreate(string elementName, string xmlNamespace)
        {
            // Lookups are typed by MessageWriter2, and the string key combines namespace and name
            // as in every other writer here.
            MessageWriter2 instance = NamespacedObjectRegistry.FindObject<MessageWriter2>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new MessageWriter2(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter xmlWriter, ResponseKindXXXIX response)
        {
            if (this.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // The start and end tags around this call both depend on the same ElementName, so they
            // cannot get out of step.
            this.responseSetSerializer.WriteXml(xmlWriter, response);
            if (this.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// Writes a ResponseKindXL by wrapping the shared response-set content in this writer's
    /// element, or writing it bare with a null name.
    /// </summary>
    internal class AttachmentWriter : ElementWriter<ResponseKindXL>
    {
        private ResponseSetSerializer responseSetSerializer;

        public AttachmentWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.responseSetSerializer = ResponseSetSerializer.GetOrCreate(null, xmlNamespace);
        }

        public static AttachmentWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            // The same registry serves every writer type in this file, and each type looks itself
            // up with the same key format.
            AttachmentWriter instance = NamespacedObjectRegistry.FindObject<AttachmentWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new AttachmentWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter xmlWriter, ResponseKindXL response)
        {
            if (this.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // No attachment-specific fields are written; everything inside comes from the shared
            // serializer.
            this.responseSetSerializer.WriteXml(xmlWriter, response);
            if (this.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// Writes a ResponseKindXLI as the shared response-set content, with the optional wrapper.
    /// </summary>
    internal class RecurrenceWriter3 : ElementWriter<ResponseKindXLI>
    {
        private ResponseSetSerializer responseSetSerializer;

        public RecurrenceWriter3(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.responseSetSerializer = ResponseSetSerializer.GetOrCreate(null, xmlNamespace);
        }

        public static RecurrenceWriter3 GetOrCreate(string elementName, string xmlNamespace)
        {
            // Example: a namespace ns and name "Recurrence" give the key ns + "/Recurrence".
            RecurrenceWriter3 instance = NamespacedObjectRegistry.FindObject<RecurrenceWriter3>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new RecurrenceWriter3(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter xmlWriter, ResponseKindXLI response)
        {
            if (this.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // The response goes to the inner serializer unchanged, so any difference from other
            // response kinds must come from that serializer.
            this.responseSetSerializer.WriteXml(xmlWriter, response);
            if (this.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// Writes a ResponseKindXLII as the shared response-set content inside the optional wrapper.
    /// </summary>
    internal class ItemWriter3 : ElementWriter<ResponseKindXLII>
    {
        private ResponseSetSerializer responseSetSerializer;

        public ItemWriter3(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.responseSetSerializer = ResponseSetSerializer.GetOrCreate(null, xmlNamespace);
        }

        public static ItemWriter3 GetOrCreate(string elementName, string xmlNamespace)
        {
            // A registered writer is returned even though its inner serializer was captured at its
            // own construction.
            ItemWriter3 instance = NamespacedObjectRegistry.FindObject<ItemWriter3>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new ItemWriter3(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter xmlWriter, ResponseKindXLII response)
        {
            if (this.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // Content is written between the optional start and end tags, with nothing added by
            // this class.
            this.responseSetSerializer.WriteXml(xmlWriter, response);
            if (this.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// Writes a ResponseKindXLIII as the shared response-set content, optionally wrapped.
    /// </summary>
    internal class ReminderWriter2 : ElementWriter<ResponseKindXLIII>
    {
        private ResponseSetSerializer responseSetSerializer;

        public ReminderWriter2(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.responseSetSerializer = ResponseSetSerializer.GetOrCreate(null, xmlNamespace);
        }

        public static ReminderWriter2 GetOrCreate(string elementName, string xmlNamespace)
        {
            // Only a miss constructs a new writer; a hit returns the registered one without
            // touching its fields.
            ReminderWriter2 instance = NamespacedObjectRegistry.FindObject<ReminderWriter2>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new ReminderWriter2(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter xmlWriter, ResponseKindXLIII response)
        {
            if (this.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // The shared serializer writes every child; a null ElementName places them in the
            // caller's element.
            this.responseSetSerializer.WriteXml(xmlWriter, response);
            if (this.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// Writes a ResponseKindXLIV as the shared response-set content inside the optional wrapper.
    /// </summary>
    internal class RuleWriter2 : ElementWriter<ResponseKindXLIV>
    {
        private ResponseSetSerializer responseSetSerializer;

        public RuleWriter2(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.responseSetSerializer = ResponseSetSerializer.GetOrCreate(null, xmlNamespace);
        }

        public static RuleWriter2 GetOrCreate(string elementName, string xmlNamespace)
        {
            // The lookup key is built on every call, including the null-name case where it ends in
            // "/".
            RuleWriter2 instance = NamespacedObjectRegistry.FindObject<RuleWriter2>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new RuleWriter2(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter xmlWriter, ResponseKindXLIV response)
        {
            if (this.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // This writer adds only the wrapper; the rule-specific output, if any, comes from the
            // shared serializer.
            this.responseSetSerializer.WriteXml(xmlWriter, response);
            if (this.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// Writes a ResponseKindXLV as the shared response-set content, with or without a wrapper
    /// element.
    /// </summary>
    internal class SearchWriter : ElementWriter<ResponseKindXLV>
    {
        private ResponseSetSerializer responseSetSerializer;

        public SearchWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.responseSetSerializer = ResponseSetSerializer.GetOrCreate(null, xmlNamespace);
        }

        public static SearchWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            // Two requests with the same namespace and name return one writer, so it carries no
            // per-call state.
            SearchWriter instance = NamespacedObjectRegistry.FindObject<SearchWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new SearchWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter xmlWriter, ResponseKindXLV response)
        {
            if (this.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // The response is written between the optional tags with no extra fields from this
            // class.
            this.responseSetSerializer.WriteXml(xmlWriter, response);
            if (this.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// Writes a ResponseKindXLVI as the shared response-set content, optionally wrapped in this
    /// writer's element.
    /// </summary>
    internal class MailboxWriter : ElementWriter<ResponseKindXLVI>
    {
        private ResponseSetSerializer responseSetSerializer;

        public MailboxWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.responseSetSerializer = ResponseSetSerializer.GetOrCreate(null, xmlNamespace);
        }

        public static MailboxWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            // Example: GetOrCreate("Mailbox", ns) twice returns the instance registered by the
            // first call.
            MailboxWriter instance = NamespacedObjectRegistry.FindObject<MailboxWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new MailboxWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter xmlWriter, ResponseKindXLVI response)
        {
            if (this.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // All children come from the shared serializer, placed inside the wrapper when one was
            // opened.
            this.responseSetSerializer.WriteXml(xmlWriter, response);
            if (this.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// Writes a ResponseKindXLVII as the shared response-set content inside the optional wrapper.
    /// </summary>
    internal class DelegateWriter : ElementWriter<ResponseKindXLVII>
    {
        private ResponseSetSerializer responseSetSerializer;

        public DelegateWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.responseSetSerializer = ResponseSetSerializer.GetOrCreate(null, xmlNamespace);
        }

        public static DelegateWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            // Construction happens only on a miss, and the new writer is registered before it is
            // returned.
            DelegateWriter instance = NamespacedObjectRegistry.FindObject<DelegateWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new DelegateWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter xmlWriter, ResponseKindXLVII response)
        {
            if (this.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // No delegate-specific fields are added here; the shared serializer supplies all
            // content.
            this.responseSetSerializer.WriteXml(xmlWriter, response);
            if (this.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// Writes a ResponseKindXLVIII as the shared response-set content, optionally wrapped.
    /// </summary>
    internal class PermissionWriter2 : ElementWriter<ResponseKindXLVIII>
    {
        private ResponseSetSerializer responseSetSerializer;

        public PermissionWriter2(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.responseSetSerializer = ResponseSetSerializer.GetOrCreate(null, xmlNamespace);
        }

        public static PermissionWriter2 GetOrCreate(string elementName, string xmlNamespace)
        {
            // The key format matches the other writers, so the namespace and name pair alone
            // decides reuse for this type.
            PermissionWriter2 instance = NamespacedObjectRegistry.FindObject<PermissionWriter2>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new PermissionWriter2(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter xmlWriter, ResponseKindXLVIII response)
        {
            if (this.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // The content lands inside this writer's element when ElementName is set, otherwise in
            // the caller's open element.
            this.responseSetSerializer.WriteXml(xmlWriter, response);
            if (this.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// Writes a ResponseKindXLIX as the shared response-set content inside the optional wrapper.
    /// </summary>
    internal class SubscriptionWriter : ElementWriter<ResponseKindXLIX>
    {
        private ResponseSetSerializer responseSetSerializer;

        public SubscriptionWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.responseSetSerializer = ResponseSetSerializer.GetOrCreate(null, xmlNamespace);
        }

        public static SubscriptionWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            // A null element name yields the ns + "/" key and a writer that writes the content
            // unwrapped.
            SubscriptionWriter instance = NamespacedObjectRegistry.FindObject<SubscriptionWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new SubscriptionWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter xmlWriter, ResponseKindXLIX response)
        {
            if (this.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // Everything between the tags comes from the shared serializer; this class contributes
            // only the element.
            this.responseSetSerializer.WriteXml(xmlWriter, response);
            if (this.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// Writes a ResponseKindL as the shared response-set content, with the same optional wrapper as
    /// its siblings.
    /// </summary>
    internal class ConversationWriter3 : ElementWriter<ResponseKindL>
    {
        private ResponseSetSerializer responseSetSerializer;

        public ConversationWriter3(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.responseSetSerializer = ResponseSetSerializer.GetOrCreate(null, xmlNamespace);
        }

        public static ConversationWriter3 GetOrCreate(string elementName, string xmlNamespace)
        {
            // Looked up and registered exactly like the other writers, so repeated requests share
            // one instance.
            ConversationWriter3 instance = NamespacedObjectRegistry.FindObject<ConversationWriter3>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new ConversationWriter3(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter xmlWriter, ResponseKindL response)
        {
            if (this.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // The response is written unchanged by the shared serializer between the optional
            // start and end tags.
            this.responseSetSerializer.WriteXml(xmlWriter, response);
            if (this.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// Writes only the element itself, with no content. With a null element name it writes nothing
    /// at all. The state writers below call it with a null name, so it contributes no output to
    /// them.
    /// </summary>
    internal class EmptyStateWriter : ElementWriter<ActionBase>
    {
        /// <summary>
        /// Holds no nested writers, since it never writes any content between its tags.
        /// </summary>
        public EmptyStateWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
        }

        /// <summary>
        /// The state writers request this with a null name, which gives the key namespace + "/" and
        /// a writer that writes nothing.
        /// </summary>
        public static EmptyStateWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            EmptyStateWriter instance = NamespacedObjectRegistry.FindObject<EmptyStateWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new EmptyStateWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        /// <summary>
        /// With a non-null name this produces an empty element whose name and namespace come from
        /// registration; nothing is read from the action.
        /// </summary>
        public override void WriteXml(XmlWriter xmlWriter, ActionBase action)
        {
            if (this.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            if (this.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// Writes a location-based state: Name goes out as OrganizerLocation, then Value as
    /// AttendeeLocation.
    /// </summary>
    internal class LocationStateWriter : ElementWriter<NamedAction>
    {
        /// <summary>
        /// Fetched with a null name, so its call in WriteXml writes no tags and the location values
        /// follow the wrapper directly.
        /// </summary>
        private EmptyStateWriter baseStateWriter;

        public LocationStateWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            // The base writer is requested under this writer's namespace, which gives it the key
            // namespace + "/".
            this.baseStateWriter = EmptyStateWriter.GetOrCreate(null, xmlNamespace);
        }

        public static LocationStateWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            LocationStateWriter instance = NamespacedObjectRegistry.FindObject<LocationStateWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new LocationStateWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter xmlWriter, NamedAction action)
        {
            if (this.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // The base writer was created with a null element name, so this call adds nothing to
            // the output.
            this.baseStateWriter.WriteXml(xmlWriter, action);
            // OrganizerLocation is written before AttendeeLocation; what ValueWriter does with a
            // null Name is decided inside WriteNullableString.
            ValueWriter.WriteNullableString(xmlWriter, action.Name, "OrganizerLocation", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // Value is written under the AttendeeLocation name, so the two properties map to the
            // two elements in this order.
            ValueWriter.WriteNullableString(xmlWriter, action.Value, "AttendeeLocation", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (this.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// Writes a delete-from-folder state. Apart from the optional wrapper element, it has no
    /// content of its own.
    /// </summary>
    internal class DeleteFromFolderStateWriter : ElementWriter<EmptyAction>
    {
        /// <summary>
        /// A nameless EmptyStateWriter, so calling it adds nothing inside this writer's element.
        /// </summary>
        private EmptyStateWriter baseStateWriter;

        public DeleteFromFolderStateWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            // The same registry key ends up used by every state writer in one namespace, so they
            // share one nameless base writer.
            this.baseStateWriter = EmptyStateWriter.GetOrCreate(null, xmlNamespace);
        }

        public static DeleteFromFolderStateWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            DeleteFromFolderStateWriter instance = NamespacedObjectRegistry.FindObject<DeleteFromFolderStateWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new DeleteFromFolderStateWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter xmlWriter, EmptyAction action)
        {
            if (this.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // With the base writer nameless, the result is either an empty wrapper element or no
            // output at all when ElementName is null.
            this.baseStateWriter.WriteXml(xmlWriter, action);
            if (this.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// Writes a deleted-occurrence state: OccurrenceDate always, then IsOccurrencePresent only for
    /// recurring actions.
    /// </summary>
    internal class DeletedOccurrenceStateWriter : ElementWriter<TimedAction>
    {
        /// <summary>
        /// Fetched with a null name, so it contributes nothing before OccurrenceDate.
        /// </summary>
        private EmptyStateWriter baseStateWriter;

        public DeletedOccurrenceStateWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.baseStateWriter = EmptyStateWriter.GetOrCreate(null, xmlNamespace);
        }

        public static DeletedOccurrenceStateWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            DeletedOccurrenceStateWriter instance = NamespacedObjectRegistry.FindObject<DeletedOccurrenceStateWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new DeletedOccurrenceStateWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter xmlWriter, TimedAction action)
        {
            if (this.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            this.baseStateWriter.WriteXml(xmlWriter, action);
            // OccurrenceDate comes from Timestamp and is written for every action, before the
            // optional IsOccurrencePresent.
            ValueWriter.WriteDateTime(xmlWriter, action.Timestamp, "OccurrenceDate", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // IsOccurrencePresent is emitted only when IsRecurring is true, and its value comes
            // from IsScheduled.
            if (action.IsRecurring)
            {
                // Example: IsRecurring true and IsScheduled false write OccurrenceDate followed by
                // IsOccurrencePresent false; IsRecurring false writes OccurrenceDate alone.
                ValueWriter.WriteBoolean(xmlWriter, action.IsScheduled, "IsOccurrencePresent", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (this.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// Picks the state-definition element from the runtime type of container.Action.
    /// </summary>
    internal class StateDefinitionWriter : ElementWriter<ActionContainer>
    {
        /// <summary>
        /// Assigned only when an EmptyAction is written, so it stays null until then.
        /// </summary>
        private DeleteFromFolderStateWriter deleteFromFolderWriter;

        /// <summary>
        /// Assigned only when a TimedAction is written.
        /// </summary>
        private DeletedOccurrenceStateWriter deletedOccurrenceWriter;

        /// <summary>
        /// Assigned only when a NamedAction is written.
        /// </summary>
        private LocationStateWriter locationWriter;

        /// <summary>
        /// No nested writers are fetched here, because which one is needed depends on each
        /// container's action.
        /// </summary>
        public StateDefinitionWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
        }

        public static StateDefinitionWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            StateDefinitionWriter instance = NamespacedObjectRegistry.FindObject<StateDefinitionWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new StateDefinitionWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        /// <summary>
        /// A null Action leaves the wrapper element empty.
        /// </summary>
        public override void WriteXml(XmlWriter xmlWriter, ActionContainer container)
        {
            if (this.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // A null container itself is not checked, so reading Action on it throws before any
            // content is written.
            if (container.Action != null)
            {
                // The comparison is on exact types, not inheritance. A subclass of any of these
                // three types matches no branch and writes nothing, and at most one branch can
                // match.
                if (container.Action.GetType() == typeof(EmptyAction))
                {
                    // These nested elements always use the types namespace, whatever namespace
                    // this writer was registered under.
                    this.deleteFromFolderWriter = DeleteFromFolderStateWriter.GetOrCreate("DeleteFromFolderStateDefinition", "http://schemas.microsoft.com/exchange/services/2006/types");
                    // The cast cannot fail because the exact-type test above has just matched
                    // EmptyAction.
                    this.deleteFromFolderWriter.WriteXml(xmlWriter, (EmptyAction)container.Action);
                }
                // Example: an Action whose runtime type is TimedAction skips the first branch and
                // writes a DeletedOccurrenceStateDefinition element here.
                if (container.Action.GetType() == typeof(TimedAction))
                {
                    this.deletedOccurrenceWriter = DeletedOccurrenceStateWriter.GetOrCreate("DeletedOccurrenceStateDefinition", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.deletedOccurrenceWriter.WriteXml(xmlWriter, (TimedAction)container.Action);
                }
                // A NamedAction is written as LocationBasedStateDefinition carrying its Name and
                // Value as the two location elements.
                if (container.Action.GetType() == typeof(NamedAction))
                {
                    this.locationWriter = LocationStateWriter.GetOrCreate("LocationBasedStateDefinition", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.locationWriter.WriteXml(xmlWriter, (NamedAction)container.Action);
                }
            }
            // Closes the wrapper whether one, or no, state definition was written inside it.
            if (this.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// Writes ActionId and ExtensionId, then the nested ClientExtension only when Extension is not
    /// null.
    /// </summary>
    internal class ClientExtensionActionWriter : ElementWriter<ClientExtensionAction>
    {
        /// <summary>
        /// Assigned only when an action has a non-null Extension, so it stays null until then.
        /// </summary>
        private ClientExtensionWriter clientExtensionWriter;

        public ClientExtensionActionWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
        }

        public static ClientExtensionActionWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            ClientExtensionActionWriter instance = NamespacedObjectRegistry.FindObject<ClientExtensionActionWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new ClientExtensionActionWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        /// <summary>
        /// ActionId and ExtensionId are always written, in that order, before the optional
        /// ClientExtension.
        /// </summary>
        public override void WriteXml(XmlWriter xmlWriter, ClientExtensionAction action)
        {
            if (this.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // ActionId and ExtensionId are written with WriteOptions.NameOnly, while most other
            // values in this file use Default2.
            ValueWriter.WriteEnum(xmlWriter, action.ActionId, "ActionId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            // ExtensionId is filled from Payload, and the value is handed to WriteNullableString,
            // which decides how null is written.
            ValueWriter.WriteNullableString(xmlWriter, action.Payload, "ExtensionId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            // A null Extension writes ActionId and ExtensionId only, with no ClientExtension
            // element.
            if (action.Extension != null)
            {
                // Here the writer is fetched through ClientExtensionWriter.GetCached rather than a
                // GetOrCreate method.
                this.clientExtensionWriter = ClientExtensionWriter.GetCached("ClientExtension", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.clientExtensionWriter.WriteXml(xmlWriter, action.Extension);
            }
            if (this.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// Writes a user's extension settings in this order: UserId, an optional EnabledOnly,
    /// UserEnabledExtensions, then UserDisabledExtensions.
    /// </summary>
    internal class ExtensionUserWriter : ElementWriter<PermissionSet2>
    {
        /// <summary>
        /// Holds no nested writers; every value goes through ValueWriter or direct XmlWriter calls.
        /// </summary>
        public ExtensionUserWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
        }

        public static ExtensionUserWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            ExtensionUserWriter instance = NamespacedObjectRegistry.FindObject<ExtensionUserWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new ExtensionUserWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter xmlWriter, PermissionSet2 permissions)
        {
            if (this.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // UserId is filled from Scope and is always the first child.
            ValueWriter.WriteNullableString(xmlWriter, permissions.Scope, "UserId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            // EnabledOnly appears only when IsDefault is true, and its value comes from
            // IsInherited.
            if (permissions.IsDefault)
            {
                // Example: IsDefault true and IsInherited false write EnabledOnly false; IsDefault
                // false writes no EnabledOnly.
                ValueWriter.WriteBoolean(xmlWriter, permissions.IsInherited, "EnabledOnly", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            }
            // A null Allowed or Denied list omits its container element. An empty list writes an
            // empty container.
            if (permissions.Allowed != null)
            {
                // The t prefix is fixed here for the types namespace instead of coming from
                // XmlNamespaceRegistry.
                xmlWriter.WriteStartElement("t", "UserEnabledExtensions", "http://schemas.microsoft.com/exchange/services/2006/types");
                // Example: an Allowed list holding two strings gives UserEnabledExtensions with
                // two String children, in list order.
                foreach (string text in permissions.Allowed)
                {
                    // Each extension string is written as its own String child element, in list
                    // order.
                    ValueWriter.WriteNullableString(xmlWriter, text, "String", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
                }
                xmlWriter.WriteEndElement();
            }
            if (permissions.Denied != null)
            {
                // Written after UserEnabledExtensions when both lists are non-null, with the same
                // per-string String children.
                xmlWriter.WriteStartElement("t", "UserDisabledExtensions", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (string text2 in permissions.Denied)
                {
                    ValueWriter.WriteNullableString(xmlWriter, text2, "String", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
                }
                xmlWriter.WriteEndElement();
            }
            if (this.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// Writes conversation sync state: an optional ConversationId followed by SyncState.
    /// </summary>
    internal class ConversationSyncWriter : ElementWriter<RawContent>
    {
        /// <summary>
        /// Assigned only when Owner is not null, so it stays null until a content with an owner has
        /// been written.
        /// </summary>
        private ItemIdWriter itemIdWriter;

        public ConversationSyncWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
        }

        public static ConversationSyncWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            ConversationSyncWriter instance = NamespacedObjectRegistry.FindObject<ConversationSyncWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new ConversationSyncWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter xmlWriter, RawContent content)
        {
            if (this.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // ConversationId is written only when Owner is not null. SyncState is written in
            // either case, so it always comes last.
            if (content.Owner != null)
            {
                // The ConversationId element name and types namespace are fixed, regardless of
                // this writer's own namespace.
                this.itemIdWriter = ItemIdWriter.GetOrCreate("ConversationId", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.itemIdWriter.WriteXml(xmlWriter, content.Owner);
            }
            // The Content bytes go to ValueWriter.WriteBytes under SyncState, which decides how
            // they are encoded and how null is handled.
            ValueWriter.WriteBytes(xmlWriter, content.Content, "SyncState", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (this.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// Writes an item preview shape: BaseShape first, then the AdditionalProperties container when
    /// Fields is not null.
    /// </summary>
    internal class ItemPreviewWriter : ElementWriter<PreviewShape>
    {
        /// <summary>
        /// Assigned inside the Fields loop, so it stays null until a shape with at least one field
        /// has been written.
        /// </summary>
        private ExtendedFieldUriSerializer extendedFieldUriSerializer;

        public ItemPreviewWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
        }

        public static ItemPreviewWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            ItemPreviewWriter instance = NamespacedObjectRegistry.FindObject<ItemPreviewWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new ItemPreviewWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        public override void WriteXml(XmlWriter xmlWriter, PreviewShape shape)
        {
            if (this.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // BaseShape is always written and always precedes AdditionalProperties.
            ValueWriter.WriteEnum(xmlWriter, shape.BaseShape, "BaseShape", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // A null Fields list omits AdditionalProperties. An empty list writes an empty
            // AdditionalProperties element.
            if (shape.Fields != null)
            {
                xmlWriter.WriteStartElement("t", "AdditionalProperties", "http://schemas.microsoft.com/exchange/services/2006/types");
                // Example: a Fields list with three paths gives AdditionalProperties with three
                // ExtendedFieldURI children, in list order.
                foreach (ExtendedPropertyPath path in shape.Fields)
                {
                    // Each path is written as an ExtendedFieldURI element in the types namespace.
                    this.extendedFieldUriSerializer = ExtendedFieldUriSerializer.GetCached("ExtendedFieldURI", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.extendedFieldUriSerializer.WriteXml(xmlWriter, path);
                }
                // Closes AdditionalProperties before the optional outer element is closed.
                xmlWriter.WriteEndElement();
            }
            if (this.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
