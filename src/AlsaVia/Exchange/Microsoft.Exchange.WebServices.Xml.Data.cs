/*
 * Fills request, folder-option, out-of-office and free/busy objects from XML by walking one
 * XmlReader through a family of readers, each bound to one keyword. Every reader is obtained
 * through a static GetInstance, GetOrCreate or Create call. The GetInstance methods shown first
 * ask ElementObjectRegistry and build and register a new reader only when the lookup returns null.
 * Each ReadContent runs the same loop: skip to the first element, switch on LocalName, then either
 * hand a child subtree to a nested reader's CreateAndRead or parse a text value, and pass names it
 * does not know to a shared fallback reader. Fallbacks chain: AttachmentsAndConflictsReader and
 * ConflictResultsContainerReader fall back to ItemsElementReader, which falls back to
 * ResponseMessageReader2, so several readers fill one target object over the same XmlReader.
 * Nested readers live in fields that are reassigned each time a matching element appears.
 */
namespace AlsaVia.Exchange
{
    /// <summary>
    /// Reads the Items child into GroupMemberRequest.Members and forwards every other element to
    /// ResponseMessageReader2. It serves as the shared fallback step for the group-member container
    /// readers further down.
    /// </summary>
    internal class ItemsElementReader : ElementReader<GroupMemberRequest>
    {
        /// <summary>
        /// Fallback for names this class does not handle; resolved once in the constructor with a
        /// null keyword.
        /// </summary>
        private ResponseMessageReader2 responseReader;

        /// <summary>
        /// Not set by the constructor; it is assigned from ItemsReader2.GetOrCreate each time an
        /// Items element is met, so it holds the reader used last.
        /// </summary>
        private ItemsReader2 itemsReader;

        public ItemsElementReader(string xmlKeyword) : base(xmlKeyword)
        {
            // A null keyword asks the registry for the keyword-less ResponseMessageReader2, the
            // same call the other response readers in this namespace make.
            this.responseReader = ResponseMessageReader2.GetInstance(null);
        }

        /// <summary>
        /// Returns the reader registered for xmlKeyword, constructing and registering one only when
        /// FindElement returns null; the container readers below call this with null to get their
        /// fallback instance.
        /// </summary>
        public static ItemsElementReader GetInstance(string xmlKeyword)
        {
            ItemsElementReader instance = ElementObjectRegistry.FindElement<ItemsElementReader>(xmlKeyword);
            if (instance == null)
            {
                instance = new ItemsElementReader(xmlKeyword);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        /// <summary>
        /// Fills request in place from the current element and the nodes that follow it, stopping
        /// when CanReadElement returns false; nothing is returned.
        /// </summary>
        public override void ReadContent(System.Xml.XmlReader reader, GroupMemberRequest request)
        {
            // When ReadUntilElement reports success, one AdvanceReader step moves off that node
            // before the name loop starts.
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                // Element and attribute nodes both go through the name switch; text, whitespace
                // and end-tag nodes skip it and only take part in the advance step below.
                if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
                {
                    switch (reader.LocalName)
                    {
                        case "Items":
                            {
                                // Looked up again on every Items element rather than cached from
                                // an earlier call.
                                this.itemsReader = ItemsReader2.GetOrCreate("Items");
                                // ReadSubtree hands the nested reader a view limited to this Items
                                // element and its descendants; the object it builds replaces any
                                // earlier Members value.
                                request.Members = this.itemsReader.CreateAndRead(reader.ReadSubtree());
                                // Runs on the outer reader, not the subtree, and only after
                                // CreateAndRead has finished with the subtree.
                                this.SkipAttributesOfElement(reader, "Items");
                                break;
                            }
                        default:
                            {
                                // The fallback receives the same reader position and the same
                                // request object, so it can fill fields of its own on this
                                // request.
                                this.responseReader.ReadContent(reader, request);
                                break;
                            }
                    }
                }
                // Whether the loop advances depends on this reader's HasElementName, not on the
                // kind of node just handled.
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }

    /// <summary>
    /// Fills a GroupMemberAddRequest: Attachments becomes an AttachmentBase array in Additions,
    /// ConflictResults becomes Options, and every other name goes to ItemsElementReader. That
    /// reader takes a GroupMemberRequest, so this request type must be accepted where a
    /// GroupMemberRequest is expected.
    /// </summary>
    internal class AttachmentsAndConflictsReader : ElementReader<GroupMemberAddRequest>
    {
        /// <summary>
        /// Shared fallback; it handles Items itself and passes anything else on to
        /// ResponseMessageReader2.
        /// </summary>
        private ItemsElementReader itemsElementReader;

        /// <summary>
        /// Holds the ItemTypeReader resolved for the most recent ItemAttachment child.
        /// </summary>
        private ItemTypeReader itemAttachmentReader;

        /// <summary>
        /// Holds the ContactPhotoReader resolved for the most recent FileAttachment child.
        /// </summary>
        private ContactPhotoReader fileAttachmentReader;

        /// <summary>
        /// Resolved per ConflictResults element with the same keyword
        /// ConflictResultsContainerReader uses.
        /// </summary>
        private ConflictResultsReader conflictResultsReader;

        public AttachmentsAndConflictsReader(string xmlKeyword) : base(xmlKeyword)
        {
            // The null keyword fetches the general ItemsElementReader, whose own constructor in
            // turn resolves ResponseMessageReader2.
            this.itemsElementReader = ItemsElementReader.GetInstance(null);
        }

        /// <summary>
        /// Registry lookup first; a new reader is built and registered only when none is found for
        /// xmlKeyword.
        /// </summary>
        public static AttachmentsAndConflictsReader GetInstance(string xmlKeyword)
        {
            AttachmentsAndConflictsReader instance = ElementObjectRegistry.FindElement<AttachmentsAndConflictsReader>(xmlKeyword);
            if (instance == null)
            {
                instance = new AttachmentsAndConflictsReader(xmlKeyword);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        /// <summary>
        /// Same skip, switch and advance loop as ItemsElementReader, with two extra names handled
        /// before the fallback.
        /// </summary>
        public override void ReadContent(System.Xml.XmlReader reader, GroupMemberAddRequest request)
        {
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
                {
                    switch (reader.LocalName)
                    {
                        case "Attachments":
                            {
                                // The Attachments children are walked on a separate subtree reader
                                // so the walk ends at this element's end. The list starts empty,
                                // so an Attachments element with no recognised children yields a
                                // zero-length Additions array, not null.
                                System.Xml.XmlReader subtree = reader.ReadSubtree();
                                System.Collections.Generic.List<AttachmentBase> attachments = new System.Collections.Generic.List<AttachmentBase>();
                                // HasMoreContent decides when the subtree is exhausted; every pass
                                // ends with AdvanceReader on the subtree, whether or not a child
                                // was read.
                                while (this.HasMoreContent(subtree))
                                {
                                    if (reader.NodeType == System.Xml.XmlNodeType.Element)
                                    {
                                        // Child names other than ItemAttachment and FileAttachment
                                        // match no case; they are stepped over and not added.
                                        switch (subtree.LocalName)
                                        {
                                            case "ItemAttachment":
                                                {
                                                    this.itemAttachmentReader = ItemTypeReader.GetInstance("ItemAttachment");
                                                    // Each ItemAttachment gets its own nested subtree,
                                                    // and the object CreateAndRead returns is appended
                                                    // in document order.
                                                    attachments.Add(this.itemAttachmentReader.CreateAndRead(subtree.ReadSubtree()));
                                                    this.SkipAttributesOfElement(reader, "ItemAttachment");
                                                    break;
                                                }
                                            case "FileAttachment":
                                                {
                                                    this.fileAttachmentReader = ContactPhotoReader.GetInstance("FileAttachment");
                                                    // File attachments go into the same list as item
                                                    // attachments, so Additions keeps the XML's mixed
                                                    // order: two FileAttachments followed by one
                                                    // ItemAttachment give a three-entry array in that
                                                    // order.
                                                    attachments.Add(this.fileAttachmentReader.CreateAndRead(subtree.ReadSubtree()));
                                                    this.SkipAttributesOfElement(reader, "FileAttachment");
                                                    break;
                                                }
                                        }
                                    }
                                    this.AdvanceReader(subtree);
                                }
                                // Assigned once, after the subtree loop; a second Attachments
                                // element would replace this array rather than add to it.
                                request.Additions = attachments.ToArray();
                                break;
                            }
                        case "ConflictResults":
                            {
                                this.conflictResultsReader = ConflictResultsReader.GetInstance("ConflictResults");
                                // The OptionSet built by ConflictResultsReader from this subtree
                                // replaces request.Options.
                                request.Options = this.conflictResultsReader.CreateAndRead(reader.ReadSubtree());
                                this.SkipAttributesOfElement(reader, "ConflictResults");
                                break;
                            }
                        default:
                            {
                                // Unmatched names go to ItemsElementReader with this same request,
                                // so an Items element inside this response still fills Members.
                                this.itemsElementReader.ReadContent(reader, request);
                                break;
                            }
                    }
                }
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }

    /// <summary>
    /// Reads a ConflictResults element into an OptionSet. Only the Count child is recognised; every
    /// other name is passed over, because there is no fallback reader here.
    /// </summary>
    internal class ConflictResultsReader : ElementReader<OptionSet>
    {
        public ConflictResultsReader(string xmlKeyword) : base(xmlKeyword)
        {
        }

        /// <summary>
        /// Same registry-first lookup as the other readers; this class keeps no nested reader
        /// fields to set up.
        /// </summary>
        public static ConflictResultsReader GetInstance(string xmlKeyword)
        {
            ConflictResultsReader instance = ElementObjectRegistry.FindElement<ConflictResultsReader>(xmlKeyword);
            if (instance == null)
            {
                instance = new ConflictResultsReader(xmlKeyword);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        /// <summary>
        /// Writes into the supplied OptionSet, which CreateAndRead callers receive back as their
        /// result object.
        /// </summary>
        public override void ReadContent(System.Xml.XmlReader reader, OptionSet options)
        {
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                // No default case follows, so non-Count elements are only advanced past.
                if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
                {
                    switch (reader.LocalName)
                    {
                        case "Count":
                            {
                                // An empty element such as <Count/> skips the parse and leaves
                                // Flags at its previous value.
                                if (!reader.IsEmptyElement)
                                {
                                    // Read moves onto the child text node, so Value returns the
                                    // number's text rather than the element's empty value.
                                    reader.Read();
                                    string value = reader.Value;
                                    // Convert.ToInt32 parses with the current culture: "3" gives
                                    // Flags 3, non-numeric text throws FormatException, and a
                                    // value past the Int32 range throws OverflowException.
                                    options.Flags = System.Convert.ToInt32(value);
                                }
                                break;
                            }
                    }
                }
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }

    /// <summary>
    /// Same shape as AttachmentsAndConflictsReader without the Attachments branch: ConflictResults
    /// fills GroupMemberRemoveRequest.Options and every other name goes through ItemsElementReader.
    /// </summary>
    internal class ConflictResultsContainerReader : ElementReader<GroupMemberRemoveRequest>
    {
        private ItemsElementReader itemsElementReader;

        private ConflictResultsReader conflictResultsReader;

        public ConflictResultsContainerReader(string xmlKeyword) : base(xmlKeyword)
        {
            // Fetches the shared keyword-less ItemsElementReader, the same instance the add reader
            // obtains when the registry returns it.
            this.itemsElementReader = ItemsElementReader.GetInstance(null);
        }

        public static ConflictResultsContainerReader GetInstance(string xmlKeyword)
        {
            ConflictResultsContainerReader instance = ElementObjectRegistry.FindElement<ConflictResultsContainerReader>(xmlKeyword);
            if (instance == null)
            {
                instance = new ConflictResultsContainerReader(xmlKeyword);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        /// <summary>
        /// Fills the remove request in place, using the common skip, switch and advance loop.
        /// </summary>
        public override void ReadContent(System.Xml.XmlReader reader, GroupMemberRemoveRequest request)
        {
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
                {
                    switch (reader.LocalName)
                    {
                        case "ConflictResults":
                            {
                                this.conflictResultsReader = ConflictResultsReader.GetInstance("ConflictResults");
                                // The OptionSet from ConflictResultsReader replaces
                                // request.Options; a second ConflictResults element would
                                // overwrite the first.
                                request.Options = this.conflictResultsReader.CreateAndRead(reader.ReadSubtree());
                                this.SkipAttributesOfElement(reader, "ConflictResults");
                                break;
                            }
                        default:
                            {
                                // Because the remove request is passed to ItemsElementReader, an
                                // Items element here also ends up in Members.
                                this.itemsElementReader.ReadContent(reader, request);
                                break;
                            }
                    }
                }
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }

    /// <summary>
    /// Reads a response whose RootFolder element becomes BulkRequest.Options through
    /// FindFolderResultsReader; all other names go to ResponseMessageReader2.
    /// </summary>
    internal class RootFolderContainerReader : ElementReader<BulkRequest>
    {
        private ResponseMessageReader2 responseReader;

        /// <summary>
        /// Reassigned from FindFolderResultsReader.GetInstance for each RootFolder element, not set
        /// in the constructor.
        /// </summary>
        private FindFolderResultsReader rootFolderReader;

        public RootFolderContainerReader(string xmlKeyword) : base(xmlKeyword)
        {
            this.responseReader = ResponseMessageReader2.GetInstance(null);
        }

        public static RootFolderContainerReader GetInstance(string xmlKeyword)
        {
            RootFolderContainerReader instance = ElementObjectRegistry.FindElement<RootFolderContainerReader>(xmlKeyword);
            if (instance == null)
            {
                instance = new RootFolderContainerReader(xmlKeyword);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        /// <summary>
        /// Fills the BulkRequest in place; each known child is consumed as a subtree before the
        /// outer loop advances.
        /// </summary>
        public override void ReadContent(System.Xml.XmlReader reader, BulkRequest request)
        {
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
                {
                    switch (reader.LocalName)
                    {
                        case "RootFolder":
                            {
                                this.rootFolderReader = FindFolderResultsReader.GetInstance("RootFolder");
                                // The BulkOptions built from the RootFolder subtree replaces
                                // request.Options, and the loop then continues with the following
                                // nodes.
                                request.Options = this.rootFolderReader.CreateAndRead(reader.ReadSubtree());
                                this.SkipAttributesOfElement(reader, "RootFolder");
                                break;
                            }
                        default:
                            {
                                this.responseReader.ReadContent(reader, request);
                                break;
                            }
                    }
                }
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }

    /// <summary>
    /// Turns a RootFolder element into BulkOptions. A Folders list of five folder kinds becomes
    /// Targets, and five other children each set one value together with a companion flag. There is
    /// no fallback reader, so unknown names are stepped over.
    /// </summary>
    internal class FindFolderResultsReader : ElementReader<BulkOptions>
    {
        /// <summary>
        /// Each of the five reader fields holds the reader last resolved for its folder element
        /// name.
        /// </summary>
        private FolderInfoReader folderInfoReader;

        private CalendarFolderReader calendarFolderReader;

        private SharingInfoReader sharingInfoReader;

        private FolderPermissionReader folderPermissionReader;

        private SearchFolderReader searchFolderReader;

        public FindFolderResultsReader(string xmlKeyword) : base(xmlKeyword)
        {
        }

        public static FindFolderResultsReader GetInstance(string xmlKeyword)
        {
            FindFolderResultsReader instance = ElementObjectRegistry.FindElement<FindFolderResultsReader>(xmlKeyword);
            if (instance == null)
            {
                instance = new FindFolderResultsReader(xmlKeyword);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        /// <summary>
        /// Writes into the supplied BulkOptions; paging values and their flags are set only for
        /// elements that actually appear.
        /// </summary>
        public override void ReadContent(System.Xml.XmlReader reader, BulkOptions options)
        {
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
                {
                    switch (reader.LocalName)
                    {
                        case "Folders":
                            {
                                // Same subtree walk as the Attachments branch of
                                // AttachmentsAndConflictsReader: children are read in order into
                                // one FolderPermissionBase list.
                                System.Xml.XmlReader subtree = reader.ReadSubtree();
                                System.Collections.Generic.List<FolderPermissionBase> folders = new System.Collections.Generic.List<FolderPermissionBase>();
                                while (this.HasMoreContent(subtree))
                                {
                                    if (reader.NodeType == System.Xml.XmlNodeType.Element)
                                    {
                                        // TasksFolder, CalendarFolder, ContactsFolder, Folder and
                                        // SearchFolder each map to their own reader; any other
                                        // child name is skipped.
                                        switch (subtree.LocalName)
                                        {
                                            case "TasksFolder":
                                                {
                                                    this.folderInfoReader = FolderInfoReader.GetOrCreate("TasksFolder");
                                                    folders.Add(this.folderInfoReader.CreateAndRead(subtree.ReadSubtree()));
                                                    this.SkipAttributesOfElement(reader, "TasksFolder");
                                                    break;
                                                }
                                            case "CalendarFolder":
                                                {
                                                    this.calendarFolderReader = CalendarFolderReader.GetOrCreate("CalendarFolder");
                                                    folders.Add(this.calendarFolderReader.CreateAndRead(subtree.ReadSubtree()));
                                                    this.SkipAttributesOfElement(reader, "CalendarFolder");
                                                    break;
                                                }
                                            case "ContactsFolder":
                                                {
                                                    this.sharingInfoReader = SharingInfoReader.GetOrCreate("ContactsFolder");
                                                    folders.Add(this.sharingInfoReader.CreateAndRead(subtree.ReadSubtree()));
                                                    this.SkipAttributesOfElement(reader, "ContactsFolder");
                                                    break;
                                                }
                                            case "Folder":
                                                {
                                                    this.folderPermissionReader = FolderPermissionReader.GetOrCreate("Folder");
                                                    folders.Add(this.folderPermissionReader.CreateAndRead(subtree.ReadSubtree()));
                                                    this.SkipAttributesOfElement(reader, "Folder");
                                                    break;
                                                }
                                            case "SearchFolder":
                                                {
                                                    this.searchFolderReader = SearchFolderReader.GetOrCreate("SearchFolder");
                                                    folders.Add(this.searchFolderReader.CreateAndRead(subtree.ReadSubtree()));
                                                    this.SkipAttributesOfElement(reader, "SearchFolder");
                                                    break;
                                                }
                                        }
                                    }
                                    this.AdvanceReader(subtree);
                                }
                                // An empty Folders element still sets Targets, to a zero-length
                                // array.
                                options.Targets = folders.ToArray();
                                break;
                            }
                        case "IndexedPagingOffset":
                            {
                                // Each value read here is paired with a boolean set to true, so
                                // the options record which of these elements were present; an
                                // absent element leaves both its value and its flag untouched.
                                options.BatchSize = reader.ReadContentAsInt();
                                options.Continue = true;
                                break;
                            }
                        case "NumeratorOffset":
                            {
                                // NumeratorOffset is stored in Retries with Notify as its flag,
                                // following the same value-plus-flag pattern.
                                options.Retries = reader.ReadContentAsInt();
                                options.Notify = true;
                                break;
                            }
                        case "AbsoluteDenominator":
                            {
                                // AbsoluteDenominator is stored in Timeout with Overwrite as its
                                // flag.
                                options.Timeout = reader.ReadContentAsInt();
                                options.Overwrite = true;
                                break;
                            }
                        case "IncludesLastItemInRange":
                            {
                                // IncludesLastItemInRange is the one boolean value here;
                                // ReadContentAsBoolean accepts the XML Schema forms true, false, 1
                                // and 0.
                                options.Validate = reader.ReadContentAsBoolean();
                                options.DryRun = true;
                                break;
                            }
                        case "TotalItemsInView":
                            {
                                // TotalItemsInView is stored in Parallelism with Log as its flag.
                                options.Parallelism = reader.ReadContentAsInt();
                                options.Log = true;
                                break;
                            }
                    }
                }
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }

    /// <summary>
    /// Reads a Folders list into TargetListRequest.Targets with the same five folder readers as
    /// FindFolderResultsReader. The cases are listed in a different order, which does not change
    /// the result because they match by name. Other names go to ResponseMessageReader2.
    /// </summary>
    internal class FoldersReader : ElementReader<TargetListRequest>
    {
        /// <summary>
        /// Fallback shared through the registry with the other response readers, obtained with a
        /// null keyword.
        /// </summary>
        private ResponseMessageReader2 responseReader;

        private FolderPermissionReader folderPermissionReader;

        private SearchFolderReader searchFolderReader;

        private FolderInfoReader folderInfoReader;

        private SharingInfoReader sharingInfoReader;

        private CalendarFolderReader calendarFolderReader;

        public FoldersReader(string xmlKeyword) : base(xmlKeyword)
        {
            this.responseReader = ResponseMessageReader2.GetInstance(null);
        }

        public static FoldersReader GetInstance(string xmlKeyword)
        {
            FoldersReader instance = ElementObjectRegistry.FindElement<FoldersReader>(xmlKeyword);
            if (instance == null)
            {
                instance = new FoldersReader(xmlKeyword);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        /// <summary>
        /// Fills the request in place: one branch collects the folder list, and every other node
        /// goes to the fallback.
        /// </summary>
        public override void ReadContent(System.Xml.XmlReader reader, TargetListRequest request)
        {
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
                {
                    switch (reader.LocalName)
                    {
                        case "Folders":
                            {
                                // The folder children are read on a bounded subtree so the list
                                // covers exactly this Folders element.
                                System.Xml.XmlReader subtree = reader.ReadSubtree();
                                System.Collections.Generic.List<FolderPermissionBase> folders = new System.Collections.Generic.List<FolderPermissionBase>();
                                while (this.HasMoreContent(subtree))
                                {
                                    if (reader.NodeType == System.Xml.XmlNodeType.Element)
                                    {
                                        switch (subtree.LocalName)
                                        {
                                            // Each case resolves its reader by the element's own
                                            // name and appends the object CreateAndRead returns.
                                            case "Folder":
                                                {
                                                    this.folderPermissionReader = FolderPermissionReader.GetOrCreate("Folder");
                                                    folders.Add(this.folderPermissionReader.CreateAndRead(subtree.ReadSubtree()));
                                                    this.SkipAttributesOfElement(reader, "Folder");
                                                    break;
                                                }
                                            case "SearchFolder":
                                                {
                                                    this.searchFolderReader = SearchFolderReader.GetOrCreate("SearchFolder");
                                                    folders.Add(this.searchFolderReader.CreateAndRead(subtree.ReadSubtree()));
                                                    this.SkipAttributesOfElement(reader, "SearchFolder");
                                                    break;
                                                }
                                            case "TasksFolder":
                                                {
                                                    this.folderInfoReader = FolderInfoReader.GetOrCreate("TasksFolder");
                                                    folders.Add(this.folderInfoReader.CreateAndRead(subtree.ReadSubtree()));
                                                    this.SkipAttributesOfElement(reader, "TasksFolder");
                                                    break;
                                                }
                                            case "ContactsFolder":
                                                {
                                                    this.sharingInfoReader = SharingInfoReader.GetOrCreate("ContactsFolder");
                                                    folders.Add(this.sharingInfoReader.CreateAndRead(subtree.ReadSubtree()));
                                                    this.SkipAttributesOfElement(reader, "ContactsFolder");
                                                    break;
                                                }
                                            case "CalendarFolder":
                                                {
                                                    this.calendarFolderReader = CalendarFolderReader.GetOrCreate("CalendarFolder");
                                                    folders.Add(this.calendarFolderReader.CreateAndRead(subtree.ReadSubtree()));
                                                    this.SkipAttributesOfElement(reader, "CalendarFolder");
                                                    break;
                                                }
                                        }
                                    }
                                    this.AdvanceReader(subtree);
                                }
                                // Targets is replaced only after the whole Folders element has
                                // been read; an empty element gives a zero-length array.
                                request.Targets = folders.ToArray();
                                break;
                            }
                        default:
                            {
                                this.responseReader.ReadContent(reader, request);
                                break;
                            }
                    }
                }
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }

    /// <summary>
    /// Fills a FileUploadRequest from an ItemId child and a Data child, decoding Data's text from
    /// Base64 into Content; other names go to ResponseMessageReader2.
    /// </summary>
    internal class ItemIdAndDataReader : ElementReader<FileUploadRequest>
    {
        private ResponseMessageReader2 responseReader;

        /// <summary>
        /// Resolved per ItemId element; the same keyword is also used by ItemIdContainerReader2.
        /// </summary>
        private ItemIdReader itemIdReader;

        public ItemIdAndDataReader(string xmlKeyword) : base(xmlKeyword)
        {
            this.responseReader = ResponseMessageReader2.GetInstance(null);
        }

        public static ItemIdAndDataReader GetInstance(string xmlKeyword)
        {
            ItemIdAndDataReader instance = ElementObjectRegistry.FindElement<ItemIdAndDataReader>(xmlKeyword);
            if (instance == null)
            {
                instance = new ItemIdAndDataReader(xmlKeyword);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        /// <summary>
        /// Fills the upload request in place; ItemId, Data and fallback elements may come in any
        /// order.
        /// </summary>
        public override void ReadContent(System.Xml.XmlReader reader, FileUploadRequest request)
        {
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
                {
                    switch (reader.LocalName)
                    {
                        case "ItemId":
                            {
                                this.itemIdReader = ItemIdReader.GetInstance("ItemId");
                                // The object built from the ItemId subtree is stored as
                                // request.Owner.
                                request.Owner = this.itemIdReader.CreateAndRead(reader.ReadSubtree());
                                this.SkipAttributesOfElement(reader, "ItemId");
                                break;
                            }
                        case "Data":
                            {
                                // An empty Data element leaves Content unchanged.
                                if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    string value = reader.Value;
                                    // Base64 text such as "AQID" becomes the three bytes 1, 2 and
                                    // 3; malformed Base64 throws FormatException.
                                    request.Content = System.Convert.FromBase64String(value);
                                }
                                break;
                            }
                        default:
                            {
                                // Names other than ItemId and Data reach the shared fallback with
                                // the same request.
                                this.responseReader.ReadContent(reader, request);
                                break;
                            }
                    }
                }
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }

    /// <summary>
    /// Reads only an ItemId child, into FileRequest.File, and sends every other name to
    /// ResponseMessageReader2.
    /// </summary>
    internal class ItemIdContainerReader2 : ElementReader<FileRequest>
    {
        private ResponseMessageReader2 responseReader;

        private ItemIdReader itemIdReader;

        public ItemIdContainerReader2(string xmlKeyword) : base(xmlKeyword)
        {
            this.responseReader = ResponseMessageReader2.GetInstance(null);
        }

        public static ItemIdContainerReader2 GetInstance(string xmlKeyword)
        {
            ItemIdContainerReader2 instance = ElementObjectRegistry.FindElement<ItemIdContainerReader2>(xmlKeyword);
            if (instance == null)
            {
                instance = new ItemIdContainerReader2(xmlKeyword);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        /// <summary>
        /// Same loop as ItemIdAndDataReader without the Data branch.
        /// </summary>
        public override void ReadContent(System.Xml.XmlReader reader, FileRequest request)
        {
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
                {
                    switch (reader.LocalName)
                    {
                        case "ItemId":
                            {
                                this.itemIdReader = ItemIdReader.GetInstance("ItemId");
                                // The ItemId subtree's result replaces request.File.
                                request.File = this.itemIdReader.CreateAndRead(reader.ReadSubtree());
                                this.SkipAttributesOfElement(reader, "ItemId");
                                break;
                            }
                        default:
                            {
                                this.responseReader.ReadContent(reader, request);
                                break;
                            }
                    }
                }
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }

    /// <summary>
    /// Splits a response into three parts on an OutOfOfficeWrapper: the ResponseMessage as an
    /// object of its own, the OofSettings block, and the AllowExternalOof value. There is no
    /// fallback, so names other than these three are only stepped over.
    /// </summary>
    internal class OofSettingsResponseReader : ElementReader<OutOfOfficeWrapper>
    {
        /// <summary>
        /// Not set in the constructor; it is assigned only when a ResponseMessage element appears,
        /// and it then reads that element into a separate object instead of acting as a fallback.
        /// </summary>
        private ResponseMessageReader2 responseReader;

        private OofSettingsReader oofSettingsReader;

        /// <summary>
        /// Unlike most response readers above, this constructor resolves no reader in advance.
        /// </summary>
        public OofSettingsResponseReader(string xmlKeyword) : base(xmlKeyword)
        {
        }

        public static OofSettingsResponseReader GetInstance(string xmlKeyword)
        {
            OofSettingsResponseReader instance = ElementObjectRegistry.FindElement<OofSettingsResponseReader>(xmlKeyword);
            if (instance == null)
            {
                instance = new OofSettingsResponseReader(xmlKeyword);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        /// <summary>
        /// Fills the wrapper in place through the common loop.
        /// </summary>
        public override void ReadContent(System.Xml.XmlReader reader, OutOfOfficeWrapper wrapper)
        {
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
                {
                    switch (reader.LocalName)
                    {
                        case "ResponseMessage":
                            {
                                this.responseReader = ResponseMessageReader2.GetInstance("ResponseMessage");
                                // The ResponseMessage subtree is turned into an object and stored
                                // in wrapper.Response, so status data does not mix with the
                                // settings fields.
                                wrapper.Response = this.responseReader.CreateAndRead(reader.ReadSubtree());
                                this.SkipAttributesOfElement(reader, "ResponseMessage");
                                break;
                            }
                        case "OofSettings":
                            {
                                this.oofSettingsReader = OofSettingsReader.GetInstance("OofSettings");
                                // The settings object built by OofSettingsReader from this subtree
                                // replaces wrapper.Settings.
                                wrapper.Settings = this.oofSettingsReader.CreateAndRead(reader.ReadSubtree());
                                this.SkipAttributesOfElement(reader, "OofSettings");
                                break;
                            }
                        case "AllowExternalOof":
                            {
                                // Audience and IsEnabled are set only together, so an empty
                                // AllowExternalOof leaves both as they were.
                                if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    string value = reader.Value;
                                    // ExternalAudienceParser turns the text into the Audience
                                    // value; IsEnabled is set on the next step only after that
                                    // parse returns.
                                    wrapper.Audience = ExternalAudienceParser.ParseExternalAudience(value);
                                    wrapper.IsEnabled = true;
                                }
                                break;
                            }
                    }
                }
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }

    /// <summary>
    /// Reads an OofSettings block: OofState and ExternalAudience come from child text through their
    /// parsers, while Duration and the two reply bodies are read by nested readers from their
    /// subtrees. Unknown names are stepped over.
    /// </summary>
    internal class OofSettingsReader : ElementReader<OofConfiguration>
    {
        /// <summary>
        /// Holds the DurationReader created for the most recent Duration element.
        /// </summary>
        private DurationReader durationReader;

        /// <summary>
        /// One field serves both InternalReply and ExternalReply; it is reassigned with the
        /// matching keyword just before each use.
        /// </summary>
        private ReplyBodyReader replyBodyReader;

        public OofSettingsReader(string xmlKeyword) : base(xmlKeyword)
        {
        }

        public static OofSettingsReader GetInstance(string xmlKeyword)
        {
            OofSettingsReader instance = ElementObjectRegistry.FindElement<OofSettingsReader>(xmlKeyword);
            if (instance == null)
            {
                instance = new OofSettingsReader(xmlKeyword);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        /// <summary>
        /// Writes into the supplied OofConfiguration; each property changes only when its element
        /// appears.
        /// </summary>
        public override void ReadContent(System.Xml.XmlReader reader, OofConfiguration settings)
        {
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
                {
                    switch (reader.LocalName)
                    {
                        case "OofState":
                            {
                                // An empty OofState leaves State unchanged; otherwise the text
                                // node's value goes to OofStateParser.
                                if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    string value = reader.Value;
                                    settings.State = OofStateParser.ParseOofState(value);
                                }
                                break;
                            }
                        case "ExternalAudience":
                            {
                                if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    string value = reader.Value;
                                    // The same ExternalAudienceParser used by
                                    // OofSettingsResponseReader converts this text.
                                    settings.ExternalAudience = ExternalAudienceParser.ParseExternalAudience(value);
                                }
                                break;
                            }
                        case "Duration":
                            {
                                // Obtained through Create rather than GetInstance, once per
                                // Duration element.
                                this.durationReader = DurationReader.Create("Duration");
                                // The Duration subtree's result is stored as settings.Window.
                                settings.Window = this.durationReader.CreateAndRead(reader.ReadSubtree());
                                this.SkipAttributesOfElement(reader, "Duration");
                                break;
                            }
                        case "InternalReply":
                            {
                                this.replyBodyReader = ReplyBodyReader.Create("InternalReply");
                                // InternalMessage and ExternalMessage are filled independently; a
                                // missing reply element leaves its property untouched.
                                settings.InternalMessage = this.replyBodyReader.CreateAndRead(reader.ReadSubtree());
                                this.SkipAttributesOfElement(reader, "InternalReply");
                                break;
                            }
                        case "ExternalReply":
                            {
                                this.replyBodyReader = ReplyBodyReader.Create("ExternalReply");
                                // Built with the ExternalReply keyword; its result goes to
                                // ExternalMessage.
                                settings.ExternalMessage = this.replyBodyReader.CreateAndRead(reader.ReadSubtree());
                                this.SkipAttributesOfElement(reader, "ExternalReply");
                                break;
                            }
                    }
                }
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }

    /// <summary>
    /// Shared tail reader for the free/busy entry readers. It derives directly from
    /// XmlElementObject rather than ElementReader, and ReadCommonElement steps the reader with the
    /// same ReadUntilElement, AdvanceReader and CanReadElement loop but has no name switch.
    /// </summary>
    internal class ResponseCountsBaseReader : XmlElementObject
    {
        public ResponseCountsBaseReader(string xmlKeyword) : base(xmlKeyword)
        {
        }

        /// <summary>
        /// Registry-first lookup; the entry readers below all call it with a null keyword.
        /// </summary>
        public static ResponseCountsBaseReader GetInstance(string xmlKeyword)
        {
            ResponseCountsBaseReader instance = ElementObjectRegistry.FindElement<ResponseCountsBaseReader>(xmlKeyword);
            if (instance == null)
            {
                instance = new ResponseCountsBaseReader(xmlKeyword);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        /// <summary>
        /// Takes a FreeBusyEntry2, so TimeSlotRange, BusyEntry, FreeEntry and TentativeEntry must
        /// each be accepted where one is expected, as the calls below require.
        /// </summary>
        public void ReadCommonElement(System.Xml.XmlReader reader, FreeBusyEntry2 entry)
        {
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                // Advancing depends only on HasElementName, so this loop moves through nodes
                // without reading any values.
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }

    /// <summary>
    /// Reads four member counts into a TimeSlotRange and hands every other name to
    /// ResponseCountsBaseReader.
    /// </summary>
    internal class MemberCountsReader : ElementReader<TimeSlotRange>
    {
        /// <summary>
        /// Resolved with a null keyword and obtained through the same registry lookup as the other
        /// entry readers.
        /// </summary>
        private ResponseCountsBaseReader commonReader;

        public MemberCountsReader(string xmlKeyword) : base(xmlKeyword)
        {
            this.commonReader = ResponseCountsBaseReader.GetInstance(null);
        }

        public static MemberCountsReader GetInstance(string xmlKeyword)
        {
            MemberCountsReader instance = ElementObjectRegistry.FindElement<MemberCountsReader>(xmlKeyword);
            if (instance == null)
            {
                instance = new MemberCountsReader(xmlKeyword);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        /// <summary>
        /// Fills the range in place; each count is parsed only when its element has content.
        /// </summary>
        public override void ReadContent(System.Xml.XmlReader reader, TimeSlotRange range)
        {
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
                {
                    switch (reader.LocalName)
                    {
                        // The four counts are written to StartHour, StartMinute, EndHour and
                        // EndMinute in that order; for example,
                        // <NumberOfMembersAvailable>4</NumberOfMembersAvailable> sets StartMinute
                        // to 4.
                        case "NumberOfMembers":
                            {
                                if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    string value = reader.Value;
                                    // Convert.ToInt32 throws FormatException for non-numeric text
                                    // and OverflowException past the Int32 range, the same rules
                                    // as the other count branches.
                                    range.StartHour = System.Convert.ToInt32(value);
                                }
                                break;
                            }
                        case "NumberOfMembersAvailable":
                            {
                                if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    string value = reader.Value;
                                    range.StartMinute = System.Convert.ToInt32(value);
                                }
                                break;
                            }
                        case "NumberOfMembersWithConflict":
                            {
                                if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    string value = reader.Value;
                                    range.EndHour = System.Convert.ToInt32(value);
                                }
                                break;
                            }
                        case "NumberOfMembersWithNoData":
                            {
                                if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    string value = reader.Value;
                                    range.EndMinute = System.Convert.ToInt32(value);
                                }
                                break;
                            }
                        default:
                            {
                                // Any other name goes to the shared common reader with the whole
                                // range object.
                                this.commonReader.ReadCommonElement(reader, range);
                                break;
                            }
                    }
                }
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }

    /// <summary>
    /// Reads a BusyEntry: BusyType text becomes Status, and every other name goes to
    /// ResponseCountsBaseReader.
    /// </summary>
    internal class BusyTypeReader : ElementReader<BusyEntry>
    {
        private ResponseCountsBaseReader commonReader;

        public BusyTypeReader(string xmlKeyword) : base(xmlKeyword)
        {
            this.commonReader = ResponseCountsBaseReader.GetInstance(null);
        }

        public static BusyTypeReader GetInstance(string xmlKeyword)
        {
            BusyTypeReader instance = ElementObjectRegistry.FindElement<BusyTypeReader>(xmlKeyword);
            if (instance == null)
            {
                instance = new BusyTypeReader(xmlKeyword);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        /// <summary>
        /// Fills the entry in place with the common skip, switch and advance loop.
        /// </summary>
        public override void ReadContent(System.Xml.XmlReader reader, BusyEntry entry)
        {
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
                {
                    switch (reader.LocalName)
                    {
                        case "BusyType":
                            {
                                if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    string value = reader.Value;
                                    // LegacyFreeBusyParser converts the text into entry.Status; an
                                    // empty BusyType leaves Status unchanged.
                                    entry.Status = LegacyFreeBusyParser.ParseLegacyFreeBusy(value);
                                }
                                break;
                            }
                        default:
                            {
                                // The common reader receives the BusyEntry, which must be accepted
                                // where a FreeBusyEntry2 is expected.
                                this.commonReader.ReadCommonElement(reader, entry);
                                break;
                            }
                    }
                }
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }

    /// <summary>
    /// Reads a FreeEntry with no fields of its own: every element or attribute node is handed to
    /// ResponseCountsBaseReader.
    /// </summary>
    internal class PassThroughReader : ElementReader<FreeEntry>
    {
        private ResponseCountsBaseReader commonReader;

        public PassThroughReader(string xmlKeyword) : base(xmlKeyword)
        {
            this.commonReader = ResponseCountsBaseReader.GetInstance(null);
        }

        public static PassThroughReader GetInstance(string xmlKeyword)
        {
            PassThroughReader instance = ElementObjectRegistry.FindElement<PassThroughReader>(xmlKeyword);
            if (instance == null)
            {
                instance = new PassThroughReader(xmlKeyword);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        /// <summary>
        /// No name switch here; the loop only decides which nodes reach the common reader and when
        /// to advance.
        /// </summary>
        public override void ReadContent(System.Xml.XmlReader reader, FreeEntry entry)
        {
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
                {
                    // Both element and attribute nodes are forwarded with the whole entry.
                    this.commonReader.ReadCommonElement(reader, entry);
                }
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }

    /// <summary>
    /// Same shape as PassThroughReader, but for a TentativeEntry.
    /// </summary>
    internal class SkipElementReader2 : ElementReader<TentativeEntry>
    {
        private ResponseCountsBaseReader commonReader;

        public SkipElementReader2(string xmlKeyword) : base(xmlKeyword)
        {
            this.commonReader = ResponseCountsBaseReader.GetInstance(null);
        }

        public static SkipElementReader2 GetInstance(string xmlKeyword)
        {
            SkipElementReader2 instance = ElementObjectRegistry.FindElement<SkipElementReader2>(xmlKeyword);
            if (instance == null)
            {
                instance = new SkipElementReader2(xmlKeyword);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        /// <summary>
        /// Uses the same loop as PassThroughReader, so every element or attribute node goes to the
        /// common reader.
        /// </summary>
        public override void ReadContent(System.Xml.XmlReader reader, TentativeEntry entry)
        {
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
                {
                    // Forwards the TentativeEntry, which must be accepted where a FreeBusyEntry2
                    // is expected.
                    this.commonReader.ReadCommonElement(reader, entry);
                }
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }
}
