/*
 * Turns incoming XML request elements into request objects, with one reader class per request
 * type, each derived from ElementReader<T> and overriding ReadContent. Each reader is obtained
 * through its static Create, which returns the instance ElementObjectRegistry holds for an element
 * name or builds and registers a new one. ReadContent walks the nodes at the current level.
 * Element and attribute nodes are dispatched by local name: a known name is read into the request
 * as a parsed scalar, through a child reader given a ReadSubtree view, or as an array collected
 * from a container's children, and every other name goes to a common reader. Child readers are
 * fetched from their own caches by element name when needed and kept in fields. The move and copy
 * readers have no switch of their own and pass each node to the move/copy reader.
 */
namespace AlsaVia.Exchange
{
    /// <summary>
    /// Fills a CreateItemRequest from XML. The saved-item folder and the items list each go through
    /// a child reader, the two text elements go through static parsers, and any other element goes
    /// to the common reader.
    /// </summary>
    internal class CreateItemRequestReader2 : ElementReader<CreateItemRequest>
    {
        #region Class Constructors

        /// <summary>
        /// The element name goes to the base class. The common reader is fetched here once and
        /// reused for every element this instance does not handle itself.
        /// </summary>
        public CreateItemRequestReader2(string responseName)
            : base(responseName)
        {
            // A null name is passed, so every reader in this document that calls
            // ReaderBase.GetOrCreate(null) asks for the same entry rather than one keyed to its
            // own element.
            this.commonReader = ReaderBase.GetOrCreate(null);
        }

        /// <summary>
        /// Returns the reader registered for elementName, or creates and registers one on the first
        /// request. Going through here rather than the constructor is what lets a later lookup by
        /// the same name find an existing instance.
        /// </summary>
        public static CreateItemRequestReader2 Create(string elementName)
        {
            CreateItemRequestReader2 instance = ElementObjectRegistry.FindElement<CreateItemRequestReader2>(elementName);
            // Only a miss builds a new reader. A hit returns the existing instance together with
            // whatever child-reader fields it last set.
            if (instance == null)
            {
                instance = new CreateItemRequestReader2(elementName);
                // Registering straight after construction is what allows a later FindElement with
                // the same name to return this instance instead of constructing another.
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        /// <summary>
        /// Reads the nodes under the current position into request and mutates it in place; nothing
        /// is returned. A property whose element is absent keeps the value request already had.
        /// </summary>
        public override void ReadContent(System.Xml.XmlReader reader, CreateItemRequest request)
        {
            // When ReadUntilElement reports true, one extra AdvanceReader call is made before the
            // first node is examined. When it reports false, the loop starts on the reader's
            // current node.
            if (ReadUntilElement(reader))
            {
                AdvanceReader(reader);
            }
            // In this do-while the current node is always examined once, even if CanReadElement
            // would already be false. The loop ends when CanReadElement returns false after the
            // advance step at the bottom.
            do
            {
                // Only element and attribute nodes are dispatched. Text, whitespace, comments and
                // end tags fall through to the advance step untouched.
                if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
                {
                    // Matching uses LocalName only, so a namespace prefix on the element does not
                    // change which case runs.
                    switch (reader.LocalName)
                    {
                        // For a SavedItemFolderId element, the folder target reader consumes the
                        // whole element and its result becomes request.SavedItemFolder. If the
                        // element appears twice, the second result replaces the first.
                        case "SavedItemFolderId":
                            folderTargetReader = FolderTargetReader.GetCached("SavedItemFolderId");
                            // ReadSubtree gives the child reader a view bounded to this element.
                            // Under XmlReader rules the outer reader should not be moved while
                            // that view is in use, and once the view is closed the outer reader
                            // sits on this element's end tag.
                            request.SavedItemFolder = folderTargetReader.CreateAndRead(reader.ReadSubtree());
                            // This call gets the same literal as the case label, so keep the two
                            // in step if an element name changes.
                            SkipAttributesOfElement(reader, "SavedItemFolderId");
                            break;

                        case "Items":
                            // The items reader is looked up by name every time an Items element is
                            // met and then kept in the field. The field's earlier value is never
                            // read before this assignment.
                            itemsReader = ItemsReader.GetOrCreate("Items");
                            // The child reader's result replaces request.Items wholesale, so a
                            // second Items element discards the first one's content.
                            request.Items = itemsReader.CreateAndRead(reader.ReadSubtree());
                            SkipAttributesOfElement(reader, "Items");
                            break;

                        case "MessageDisposition":
                            // The element's text is read as a string and mapped by
                            // MessageDispositionTypeParser. How an unrecognised value is treated
                            // is left to that parser.
                            string disposition = reader.ReadContentAsString();
                            request.MessageDisposition = MessageDispositionTypeParser.Parse(disposition);
                            // Reading MessageDisposition also sets SuppressReadReceipts to true.
                            // Nothing else in this reader sets it, so a request without that
                            // element keeps its prior SuppressReadReceipts value.
                            request.SuppressReadReceipts = true;
                            break;

                        case "SendMeetingInvitations":
                            string invitations = reader.ReadContentAsString();
                            // The SendMeetingInvitations text is mapped by
                            // CalendarItemCreateOrDeleteOperationTypeParser into
                            // request.SendInvitations.
                            request.SendInvitations = CalendarItemCreateOrDeleteOperationTypeParser.Parse(invitations);
                            // ShowDialog is set to true only when SendMeetingInvitations is
                            // present. Otherwise the property is left unchanged.
                            request.ShowDialog = true;
                            break;

                        default:
                            // Any name without its own case goes to the common reader, which
                            // receives the same XmlReader and request and decides what to accept
                            // or ignore.
                            commonReader.ReadCommonElement(reader, request);
                            break;
                    }
                }
                // The advance at the end of each pass depends on HasElementName, a base-class
                // property read without arguments. Whether the reader moves here is therefore
                // decided by base state, not by which case ran.
                if (HasElementName)
                {
                    AdvanceReader(reader);
                }
            }
            while (CanReadElement(reader));
        }

        #endregion

        #region Instance Fields

        /// <summary>
        /// Fallback reader from ReaderBase.GetOrCreate(null); it is set only in the constructor.
        /// </summary>
        private ReaderBase commonReader;

        /// <summary>
        /// Holds the FolderTargetReader last fetched for SavedItemFolderId and is reassigned each
        /// time that element is met.
        /// </summary>
        private FolderTargetReader folderTargetReader;

        /// <summary>
        /// Holds the ItemsReader last fetched for Items; it only records the most recent lookup.
        /// </summary>
        private ItemsReader itemsReader;

        #endregion
    }

    /// <summary>
    /// Fills a GetEffectiveRightsRequest. ItemShape is read by a body response shape reader, and
    /// ItemIds is gathered into an ItemIdentity array from four kinds of id element.
    /// </summary>
    internal class GetItemRequestReader : ElementReader<GetEffectiveRightsRequest>
    {
        #region Class Constructors

        /// <summary>
        /// Mirrors the other constructors: the name goes to the base class and the common reader is
        /// fetched once under a null name.
        /// </summary>
        public GetItemRequestReader(string responseName)
            : base(responseName)
        {
            this.commonReader = ReaderBase.GetOrCreate(null);
        }

        /// <summary>
        /// Uses the same find-or-register pattern as the other Create methods, with
        /// GetItemRequestReader as the registry's type argument and elementName as the key.
        /// </summary>
        public static GetItemRequestReader Create(string elementName)
        {
            GetItemRequestReader instance = ElementObjectRegistry.FindElement<GetItemRequestReader>(elementName);
            if (instance == null)
            {
                instance = new GetItemRequestReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        /// <summary>
        /// Fills request in place. The ItemIds case is the only one that builds a collection; the
        /// other cases assign a single value.
        /// </summary>
        public override void ReadContent(System.Xml.XmlReader reader, GetEffectiveRightsRequest request)
        {
            // The same pre-loop step as every ReadContent here: advance once more only if
            // ReadUntilElement returns true.
            if (ReadUntilElement(reader))
            {
                AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
                {
                    switch (reader.LocalName)
                    {
                        case "ItemShape":
                            bodyResponseShapeReader = BodyResponseShapeReader.GetCachedBodyResponseShapeReader("ItemShape");
                            // The shape reader's result is stored in request.ParentFolder, and a
                            // repeated ItemShape element overwrites it.
                            request.ParentFolder = bodyResponseShapeReader.CreateAndRead(reader.ReadSubtree());
                            SkipAttributesOfElement(reader, "ItemShape");
                            break;

                        // ItemIds is a container. Its children are collected into a fresh list, so
                        // the resulting array replaces, rather than extends, any ItemIds the
                        // request already held.
                        case "ItemIds":
                            {
                                // The container is walked through this subtree view with
                                // HasMoreContent and AdvanceReader. Each recognised child then
                                // gets its own nested ReadSubtree for its id reader.
                                System.Xml.XmlReader subtree = reader.ReadSubtree();
                                // The list starts empty, so an ItemIds element with no recognised
                                // children yields an empty array, never null.
                                System.Collections.Generic.List<ItemIdentity> list = new System.Collections.Generic.List<ItemIdentity>();
                                while (HasMoreContent(subtree))
                                {
                                    if (reader.NodeType == System.Xml.XmlNodeType.Element)
                                    {
                                        // Four child names are recognised. Any other child adds
                                        // nothing and is only stepped over by the AdvanceReader
                                        // call below.
                                        switch (subtree.LocalName)
                                        {
                                            case "OccurrenceItemId":
                                                recurringMasterItemIdReader = RecurringMasterItemIdReader.GetInstance("OccurrenceItemId");
                                                // Each result is cast to ItemIdentity before it is
                                                // added; a non-null result of an unrelated type
                                                // would throw InvalidCastException here. For ItemId,
                                                // OccurrenceItemId, ItemId the list ends with three
                                                // entries in that document order.
                                                list.Add((ItemIdentity)recurringMasterItemIdReader.CreateAndRead(subtree.ReadSubtree()));
                                                SkipAttributesOfElement(reader, "OccurrenceItemId");
                                                break;

                                            case "RecurringMasterItemId":
                                                occurrenceItemIdReader = OccurrenceItemIdReader.GetInstance("RecurringMasterItemId");
                                                list.Add((ItemIdentity)occurrenceItemIdReader.CreateAndRead(subtree.ReadSubtree()));
                                                SkipAttributesOfElement(reader, "RecurringMasterItemId");
                                                break;

                                            case "RecurringMasterItemIdRanges":
                                                itemRangesReader = ItemRangesReader.GetInstance("RecurringMasterItemIdRanges");
                                                list.Add((ItemIdentity)itemRangesReader.CreateAndRead(subtree.ReadSubtree()));
                                                SkipAttributesOfElement(reader, "RecurringMasterItemIdRanges");
                                                break;

                                            case "ItemId":
                                                itemIdReader = ItemIdReader.GetInstance("ItemId");
                                                list.Add((ItemIdentity)itemIdReader.CreateAndRead(subtree.ReadSubtree()));
                                                SkipAttributesOfElement(reader, "ItemId");
                                                break;
                                        }
                                    }
                                    // This runs on every pass whether or not a case matched, which
                                    // is what moves the walk past unrecognised children and end
                                    // tags.
                                    AdvanceReader(subtree);
                                }
                                // List.ToArray copies the entries into a new array, which is then
                                // assigned to request.ItemIds.
                                request.ItemIds = list.ToArray();
                                break;
                            }

                        default:
                            // Any top-level name other than ItemShape and ItemIds goes to the
                            // shared common reader.
                            commonReader.ReadCommonElement(reader, request);
                            break;
                    }
                }
                // Same conditional advance on the outer reader as in the other ReadContent
                // methods.
                if (HasElementName)
                {
                    AdvanceReader(reader);
                }
            }
            while (CanReadElement(reader));
        }

        #endregion

        #region Instance Fields

        /// <summary>
        /// Fallback reader fetched once in the constructor.
        /// </summary>
        private ReaderBase commonReader;

        /// <summary>
        /// The reader last fetched for ItemShape; it is reassigned on every occurrence.
        /// </summary>
        private BodyResponseShapeReader bodyResponseShapeReader;

        /// <summary>
        /// Filled in the OccurrenceItemId case.
        /// </summary>
        private RecurringMasterItemIdReader recurringMasterItemIdReader;

        /// <summary>
        /// Filled in the RecurringMasterItemId case.
        /// </summary>
        private OccurrenceItemIdReader occurrenceItemIdReader;

        /// <summary>
        /// Filled in the RecurringMasterItemIdRanges case.
        /// </summary>
        private ItemRangesReader itemRangesReader;

        /// <summary>
        /// Filled in the ItemId case.
        /// </summary>
        private ItemIdReader itemIdReader;

        #endregion
    }

    /// <summary>
    /// Fills a CreateFolderPathRequest. ParentFolderId is read into ParentFolder by a folder target
    /// reader, and RelativeFolderPath becomes an ordered FolderPermissionBase array built from five
    /// folder element kinds.
    /// </summary>
    internal class FolderPathRequestReader : ElementReader<CreateFolderPathRequest>
    {
        #region Class Constructors

        /// <summary>
        /// Stores the element name in the base and fetches the common fallback reader once.
        /// </summary>
        public FolderPathRequestReader(string responseName)
            : base(responseName)
        {
            this.commonReader = ReaderBase.GetOrCreate(null);
        }

        /// <summary>
        /// Find-or-register keyed by elementName, as in the sibling readers.
        /// </summary>
        public static FolderPathRequestReader Create(string elementName)
        {
            FolderPathRequestReader instance = ElementObjectRegistry.FindElement<FolderPathRequestReader>(elementName);
            if (instance == null)
            {
                instance = new FolderPathRequestReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        /// <summary>
        /// Writes at most two properties of its own, ParentFolder and FolderPath. Everything else
        /// is delegated to the common reader.
        /// </summary>
        public override void ReadContent(System.Xml.XmlReader reader, CreateFolderPathRequest request)
        {
            if (ReadUntilElement(reader))
            {
                AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
                {
                    switch (reader.LocalName)
                    {
                        case "ParentFolderId":
                            // Uses the same FolderTargetReader cache as SavedItemFolderId and
                            // ToFolderId, looked up here under the ParentFolderId name.
                            folderTargetReader = FolderTargetReader.GetCached("ParentFolderId");
                            request.ParentFolder = folderTargetReader.CreateAndRead(reader.ReadSubtree());
                            SkipAttributesOfElement(reader, "ParentFolderId");
                            break;

                        // The order of child folders is kept: for Folder, CalendarFolder, Folder
                        // the array holds three entries in that order, the second coming from the
                        // calendar reader.
                        case "RelativeFolderPath":
                            {
                                System.Xml.XmlReader subtree = reader.ReadSubtree();
                                // The list starts empty for each RelativeFolderPath, so an empty
                                // container gives an empty array and a repeated container replaces
                                // the earlier one.
                                System.Collections.Generic.List<FolderPermissionBase> list = new System.Collections.Generic.List<FolderPermissionBase>();
                                while (HasMoreContent(subtree))
                                {
                                    if (reader.NodeType == System.Xml.XmlNodeType.Element)
                                    {
                                        // Five names map to five different readers whose results
                                        // all go through the FolderPermissionBase cast. An
                                        // unlisted folder element is passed over and leaves no
                                        // entry.
                                        switch (subtree.LocalName)
                                        {
                                            case "CalendarFolder":
                                                calendarFolderReader = CalendarFolderReader.GetOrCreate("CalendarFolder");
                                                list.Add((FolderPermissionBase)calendarFolderReader.CreateAndRead(subtree.ReadSubtree()));
                                                SkipAttributesOfElement(reader, "CalendarFolder");
                                                break;

                                            case "Folder":
                                                folderPermissionReader = FolderPermissionReader.GetOrCreate("Folder");
                                                list.Add((FolderPermissionBase)folderPermissionReader.CreateAndRead(subtree.ReadSubtree()));
                                                SkipAttributesOfElement(reader, "Folder");
                                                break;

                                            case "TasksFolder":
                                                folderInfoReader = FolderInfoReader.GetOrCreate("TasksFolder");
                                                list.Add((FolderPermissionBase)folderInfoReader.CreateAndRead(subtree.ReadSubtree()));
                                                SkipAttributesOfElement(reader, "TasksFolder");
                                                break;

                                            case "ContactsFolder":
                                                sharingInfoReader = SharingInfoReader.GetOrCreate("ContactsFolder");
                                                list.Add((FolderPermissionBase)sharingInfoReader.CreateAndRead(subtree.ReadSubtree()));
                                                SkipAttributesOfElement(reader, "ContactsFolder");
                                                break;

                                            case "SearchFolder":
                                                searchFolderReader = SearchFolderReader.GetOrCreate("SearchFolder");
                                                list.Add((FolderPermissionBase)searchFolderReader.CreateAndRead(subtree.ReadSubtree()));
                                                SkipAttributesOfElement(reader, "SearchFolder");
                                                break;
                                        }
                                    }
                                    // This advances the subtree view every pass, so the walk ends
                                    // when HasMoreContent reports the view is exhausted.
                                    AdvanceReader(subtree);
                                }
                                // Assigns the finished array to request.FolderPath.
                                request.FolderPath = list.ToArray();
                                break;
                            }

                        default:
                            commonReader.ReadCommonElement(reader, request);
                            break;
                    }
                }
                // Outer advance, gated by HasElementName as elsewhere.
                if (HasElementName)
                {
                    AdvanceReader(reader);
                }
            }
            while (CanReadElement(reader));
        }

        #endregion

        #region Instance Fields

        /// <summary>
        /// Fallback reader from the constructor.
        /// </summary>
        private ReaderBase commonReader;

        /// <summary>
        /// Folder target reader last fetched for ParentFolderId.
        /// </summary>
        private FolderTargetReader folderTargetReader;

        /// <summary>
        /// Reader for CalendarFolder children of RelativeFolderPath.
        /// </summary>
        private CalendarFolderReader calendarFolderReader;

        /// <summary>
        /// Reader for Folder children.
        /// </summary>
        private FolderPermissionReader folderPermissionReader;

        /// <summary>
        /// Reader fetched under the TasksFolder name.
        /// </summary>
        private FolderInfoReader folderInfoReader;

        /// <summary>
        /// Reader fetched under the ContactsFolder name.
        /// </summary>
        private SharingInfoReader sharingInfoReader;

        /// <summary>
        /// Reader for SearchFolder children.
        /// </summary>
        private SearchFolderReader searchFolderReader;

        #endregion
    }

    /// <summary>
    /// Fills a GetFolderRequest with one element of its own, FolderChanges, whose FolderChange
    /// children become a FilterSpec array stored in request.FolderIds.
    /// </summary>
    internal class FolderChangesReader2 : ElementReader<GetFolderRequest>
    {
        #region Class Constructors

        /// <summary>
        /// Fetches the common fallback reader once, as the other constructors do.
        /// </summary>
        public FolderChangesReader2(string responseName)
            : base(responseName)
        {
            this.commonReader = ReaderBase.GetOrCreate(null);
        }

        /// <summary>
        /// Find-or-register keyed by elementName.
        /// </summary>
        public static FolderChangesReader2 Create(string elementName)
        {
            FolderChangesReader2 instance = ElementObjectRegistry.FindElement<FolderChangesReader2>(elementName);
            if (instance == null)
            {
                instance = new FolderChangesReader2(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        /// <summary>
        /// Same shape as the switch-based readers, but written as if/else because only one
        /// top-level name is handled.
        /// </summary>
        public override void ReadContent(System.Xml.XmlReader reader, GetFolderRequest request)
        {
            if (ReadUntilElement(reader))
            {
                AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
                {
                    string localName = reader.LocalName;
                    // The name is compared directly; every other name goes to the common reader in
                    // the else branch.
                    if (localName != null && localName == "FolderChanges")
                    {
                        System.Xml.XmlReader subtree = reader.ReadSubtree();
                        System.Collections.Generic.List<FilterSpec> list = new System.Collections.Generic.List<FilterSpec>();
                        // Only children named FolderChange contribute. Three FolderChange children
                        // and one other element give an array of three.
                        while (HasMoreContent(subtree))
                        {
                            if (reader.NodeType == System.Xml.XmlNodeType.Element)
                            {
                                string localName2 = subtree.LocalName;
                                if (localName2 != null && localName2 == "FolderChange")
                                {
                                    folderChangeReader = FolderChangeReader.GetCachedFolderChangeReader("FolderChange");
                                    // No cast is applied here, so the change reader's return type
                                    // must already convert to FilterSpec at compile time.
                                    list.Add(folderChangeReader.CreateAndRead(subtree.ReadSubtree()));
                                    SkipAttributesOfElement(reader, "FolderChange");
                                }
                            }
                            AdvanceReader(subtree);
                        }
                        // Replaces request.FolderIds with the collected array, which is empty if
                        // no FolderChange child was found.
                        request.FolderIds = list.ToArray();
                    }
                    else
                    {
                        // The fallback path for every name other than FolderChanges.
                        commonReader.ReadCommonElement(reader, request);
                    }
                }
                // Conditional outer advance, as in every ReadContent here.
                if (HasElementName)
                {
                    AdvanceReader(reader);
                }
            }
            while (CanReadElement(reader));
        }

        #endregion

        #region Instance Fields

        /// <summary>
        /// Fallback reader from the constructor.
        /// </summary>
        private ReaderBase commonReader;

        /// <summary>
        /// Change reader last fetched under the FolderChange name.
        /// </summary>
        private FolderChangeReader folderChangeReader;

        #endregion
    }

    /// <summary>
    /// Reads the parts shared by the move and copy requests into an EmptyFolderRequestBase: the
    /// ToFolderId destination and a FolderIds list whose entries are FolderId or
    /// DistinguishedFolderId elements. The move and copy readers below call its ReadContent
    /// directly.
    /// </summary>
    internal class MoveCopyFolderRequestReader : ElementReader<EmptyFolderRequestBase>
    {
        #region Class Constructors

        /// <summary>
        /// Fetches the common fallback reader once; this instance is itself fetched with a null
        /// name by the move and copy readers.
        /// </summary>
        public MoveCopyFolderRequestReader(string responseName)
            : base(responseName)
        {
            this.commonReader = ReaderBase.GetOrCreate(null);
        }

        /// <summary>
        /// Find-or-register keyed by elementName; a null elementName is what the move and copy
        /// constructors pass.
        /// </summary>
        public static MoveCopyFolderRequestReader Create(string elementName)
        {
            MoveCopyFolderRequestReader instance = ElementObjectRegistry.FindElement<MoveCopyFolderRequestReader>(elementName);
            if (instance == null)
            {
                instance = new MoveCopyFolderRequestReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        /// <summary>
        /// Besides the registry path, this is invoked by the move and copy readers, which pass
        /// their derived request types as EmptyFolderRequestBase.
        /// </summary>
        public override void ReadContent(System.Xml.XmlReader reader, EmptyFolderRequestBase request)
        {
            if (ReadUntilElement(reader))
            {
                AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
                {
                    switch (reader.LocalName)
                    {
                        case "ToFolderId":
                            folderTargetReader = FolderTargetReader.GetCached("ToFolderId");
                            // The destination folder is read into request.FolderId, and a repeated
                            // ToFolderId element overwrites it.
                            request.FolderId = folderTargetReader.CreateAndRead(reader.ReadSubtree());
                            SkipAttributesOfElement(reader, "ToFolderId");
                            break;

                        // The two id kinds may be mixed. FolderId, DistinguishedFolderId, FolderId
                        // gives three FolderIdentity entries in that order.
                        case "FolderIds":
                            {
                                System.Xml.XmlReader subtree = reader.ReadSubtree();
                                System.Collections.Generic.List<FolderIdentity> list = new System.Collections.Generic.List<FolderIdentity>();
                                while (HasMoreContent(subtree))
                                {
                                    if (reader.NodeType == System.Xml.XmlNodeType.Element)
                                    {
                                        switch (subtree.LocalName)
                                        {
                                            case "FolderId":
                                                folderIdParser = FolderIdParser.GetOrCreate("FolderId");
                                                // Each parser is fetched by its own element name,
                                                // and its result is cast to FolderIdentity before it
                                                // is added.
                                                list.Add((FolderIdentity)folderIdParser.CreateAndRead(subtree.ReadSubtree()));
                                                SkipAttributesOfElement(reader, "FolderId");
                                                break;

                                            case "DistinguishedFolderId":
                                                distinguishedFolderIdParser = DistinguishedFolderIdParser.GetOrCreate("DistinguishedFolderId");
                                                list.Add((FolderIdentity)distinguishedFolderIdParser.CreateAndRead(subtree.ReadSubtree()));
                                                SkipAttributesOfElement(reader, "DistinguishedFolderId");
                                                break;
                                        }
                                    }
                                    AdvanceReader(subtree);
                                }
                                // The collected ids go to request.Items and replace any earlier
                                // array.
                                request.Items = list.ToArray();
                                break;
                            }

                        default:
                            // Names other than ToFolderId and FolderIds fall back to the common
                            // reader.
                            commonReader.ReadCommonElement(reader, request);
                            break;
                    }
                }
                // Conditional outer advance.
                if (HasElementName)
                {
                    AdvanceReader(reader);
                }
            }
            while (CanReadElement(reader));
        }

        #endregion

        #region Instance Fields

        /// <summary>
        /// Fallback reader from the constructor.
        /// </summary>
        private ReaderBase commonReader;

        /// <summary>
        /// Folder target reader last fetched for ToFolderId.
        /// </summary>
        private FolderTargetReader folderTargetReader;

        /// <summary>
        /// Parser for FolderId children of FolderIds.
        /// </summary>
        private FolderIdParser folderIdParser;

        /// <summary>
        /// Parser for DistinguishedFolderId children.
        /// </summary>
        private DistinguishedFolderIdParser distinguishedFolderIdParser;

        #endregion
    }

    /// <summary>
    /// Reads an EmptyFolderRequest by passing every element and attribute node to a
    /// MoveCopyFolderRequestReader. The names it understands are therefore those of that reader,
    /// including its common-reader fallback.
    /// </summary>
    internal class MoveFolderRequestReader : ElementReader<EmptyFolderRequest>
    {
        #region Class Constructors

        public MoveFolderRequestReader(string responseName)
            : base(responseName)
        {
            // Fetched with a null name through MoveCopyFolderRequestReader.Create, so the move and
            // copy readers look up the same registry entry and can share one instance.
            this.moveCopyReader = MoveCopyFolderRequestReader.Create(null);
        }

        /// <summary>
        /// Find-or-register keyed by elementName.
        /// </summary>
        public static MoveFolderRequestReader Create(string elementName)
        {
            MoveFolderRequestReader instance = ElementObjectRegistry.FindElement<MoveFolderRequestReader>(elementName);
            if (instance == null)
            {
                instance = new MoveFolderRequestReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        /// <summary>
        /// Has no element names of its own; all interpretation happens in the delegated reader.
        /// </summary>
        public override void ReadContent(System.Xml.XmlReader reader, EmptyFolderRequest request)
        {
            if (ReadUntilElement(reader))
            {
                AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
                {
                    // The nested ReadContent runs its own ReadUntilElement check and do-while loop
                    // on the same reader, so it can move across several siblings before returning.
                    // The outer loop then applies its own HasElementName and CanReadElement
                    // checks.
                    moveCopyReader.ReadContent(reader, request);
                }
                // This advance runs after the nested reader has returned, on whatever node it left
                // the reader on.
                if (HasElementName)
                {
                    AdvanceReader(reader);
                }
            }
            while (CanReadElement(reader));
        }

        #endregion

        #region Instance Fields

        /// <summary>
        /// The shared move/copy reader, set once in the constructor.
        /// </summary>
        private MoveCopyFolderRequestReader moveCopyReader;

        #endregion
    }

    /// <summary>
    /// Does the same delegation as the move reader, for EmptyFolderAsyncRequest; the two classes
    /// differ only in the request type they accept.
    /// </summary>
    internal class CopyFolderRequestReader : ElementReader<EmptyFolderAsyncRequest>
    {
        #region Class Constructors

        public CopyFolderRequestReader(string responseName)
            : base(responseName)
        {
            // Gets the same null-named move/copy reader as MoveFolderRequestReader.
            this.moveCopyReader = MoveCopyFolderRequestReader.Create(null);
        }

        /// <summary>
        /// Find-or-register keyed by elementName.
        /// </summary>
        public static CopyFolderRequestReader Create(string elementName)
        {
            CopyFolderRequestReader instance = ElementObjectRegistry.FindElement<CopyFolderRequestReader>(elementName);
            if (instance == null)
            {
                instance = new CopyFolderRequestReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        /// <summary>
        /// The request must be an EmptyFolderAsyncRequest here, and it is passed on as the base
        /// type the move/copy reader expects.
        /// </summary>
        public override void ReadContent(System.Xml.XmlReader reader, EmptyFolderAsyncRequest request)
        {
            if (ReadUntilElement(reader))
            {
                AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
                {
                    // Every element or attribute node is handed to the move/copy reader, which
                    // walks onward from there.
                    moveCopyReader.ReadContent(reader, request);
                }
                if (HasElementName)
                {
                    AdvanceReader(reader);
                }
            }
            while (CanReadElement(reader));
        }

        #endregion

        #region Instance Fields

        /// <summary>
        /// The shared move/copy reader, set once in the constructor.
        /// </summary>
        private MoveCopyFolderRequestReader moveCopyReader;

        #endregion
    }

    /// <summary>
    /// Fills a DeleteFolderRequest: the FolderIds list goes into Folders, the DeleteType text into
    /// DisposalType, and DeleteSubFolders as a boolean into RecursiveDelete.
    /// </summary>
    internal class DeleteFolderRequestReader : ElementReader<DeleteFolderRequest>
    {
        #region Class Constructors

        /// <summary>
        /// Fetches the common fallback reader once.
        /// </summary>
        public DeleteFolderRequestReader(string responseName)
            : base(responseName)
        {
            this.commonReader = ReaderBase.GetOrCreate(null);
        }

        /// <summary>
        /// Find-or-register keyed by elementName.
        /// </summary>
        public static DeleteFolderRequestReader Create(string elementName)
        {
            DeleteFolderRequestReader instance = ElementObjectRegistry.FindElement<DeleteFolderRequestReader>(elementName);
            if (instance == null)
            {
                instance = new DeleteFolderRequestReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        /// <summary>
        /// Handles three names of its own. Only the FolderIds case builds an array; the other two
        /// read the element's text directly.
        /// </summary>
        public override void ReadContent(System.Xml.XmlReader reader, DeleteFolderRequest request)
        {
            if (ReadUntilElement(reader))
            {
                AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
                {
                    switch (reader.LocalName)
                    {
                        // Collects FolderId and DistinguishedFolderId children in document order;
                        // an empty container yields an empty array.
                        case "FolderIds":
                            {
                                System.Xml.XmlReader subtree = reader.ReadSubtree();
                                System.Collections.Generic.List<FolderIdentity> list = new System.Collections.Generic.List<FolderIdentity>();
                                while (HasMoreContent(subtree))
                                {
                                    if (reader.NodeType == System.Xml.XmlNodeType.Element)
                                    {
                                        switch (subtree.LocalName)
                                        {
                                            case "FolderId":
                                                folderIdParser = FolderIdParser.GetOrCreate("FolderId");
                                                list.Add((FolderIdentity)folderIdParser.CreateAndRead(subtree.ReadSubtree()));
                                                SkipAttributesOfElement(reader, "FolderId");
                                                break;

                                            case "DistinguishedFolderId":
                                                distinguishedFolderIdParser = DistinguishedFolderIdParser.GetOrCreate("DistinguishedFolderId");
                                                list.Add((FolderIdentity)distinguishedFolderIdParser.CreateAndRead(subtree.ReadSubtree()));
                                                SkipAttributesOfElement(reader, "DistinguishedFolderId");
                                                break;
                                        }
                                    }
                                    AdvanceReader(subtree);
                                }
                                // Replaces request.Folders with the collected ids.
                                request.Folders = list.ToArray();
                                break;
                            }

                        case "DeleteType":
                            // The DeleteType text goes through
                            // DisposalTypeParser.ParseDisposalType, which decides how an unknown
                            // value is treated.
                            string deleteType = reader.ReadContentAsString();
                            request.DisposalType = DisposalTypeParser.ParseDisposalType(deleteType);
                            break;

                        case "DeleteSubFolders":
                            // XmlReader's boolean read accepts the XML Schema forms true, false, 1
                            // and 0; other text makes the read fail with an exception.
                            request.RecursiveDelete = reader.ReadContentAsBoolean();
                            break;

                        default:
                            // Any other name goes to the common reader.
                            commonReader.ReadCommonElement(reader, request);
                            break;
                    }
                }
                // Conditional outer advance.
                if (HasElementName)
                {
                    AdvanceReader(reader);
                }
            }
            while (CanReadElement(reader));
        }

        #endregion

        #region Instance Fields

        /// <summary>
        /// Fallback reader from the constructor.
        /// </summary>
        private ReaderBase commonReader;

        /// <summary>
        /// Parser for FolderId children.
        /// </summary>
        private FolderIdParser folderIdParser;

        /// <summary>
        /// Parser for DistinguishedFolderId children.
        /// </summary>
        private DistinguishedFolderIdParser distinguishedFolderIdParser;

        #endregion
    }

    /// <summary>
    /// Fills a DeleteFolderPathRequest with a FolderIds list and a DeleteType. It handles the same
    /// elements as the delete-folder reader except DeleteSubFolders, which here goes to the common
    /// reader.
    /// </summary>
    internal class EmptyFolderRequestReader : ElementReader<DeleteFolderPathRequest>
    {
        #region Class Constructors

        /// <summary>
        /// Fetches the common fallback reader once.
        /// </summary>
        public EmptyFolderRequestReader(string responseName)
            : base(responseName)
        {
            this.commonReader = ReaderBase.GetOrCreate(null);
        }

        /// <summary>
        /// Find-or-register keyed by elementName.
        /// </summary>
        public static EmptyFolderRequestReader Create(string elementName)
        {
            EmptyFolderRequestReader instance = ElementObjectRegistry.FindElement<EmptyFolderRequestReader>(elementName);
            if (instance == null)
            {
                instance = new EmptyFolderRequestReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        /// <summary>
        /// Reads into request in place, with the same pre-loop step and advance rules as the other
        /// readers.
        /// </summary>
        public override void ReadContent(System.Xml.XmlReader reader, DeleteFolderPathRequest request)
        {
            if (ReadUntilElement(reader))
            {
                AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
                {
                    switch (reader.LocalName)
                    {
                        case "FolderIds":
                            {
                                System.Xml.XmlReader subtree = reader.ReadSubtree();
                                System.Collections.Generic.List<FolderIdentity> list = new System.Collections.Generic.List<FolderIdentity>();
                                while (HasMoreContent(subtree))
                                {
                                    if (reader.NodeType == System.Xml.XmlNodeType.Element)
                                    {
                                        // The cases are listed with DistinguishedFolderId first,
                                        // but since each child is matched by name, the order of
                                        // the case labels has no effect on the array.
                                        switch (subtree.LocalName)
                                        {
                                            case "DistinguishedFolderId":
                                                distinguishedFolderIdParser = DistinguishedFolderIdParser.GetOrCreate("DistinguishedFolderId");
                                                list.Add((FolderIdentity)distinguishedFolderIdParser.CreateAndRead(subtree.ReadSubtree()));
                                                SkipAttributesOfElement(reader, "DistinguishedFolderId");
                                                break;

                                            case "FolderId":
                                                folderIdParser = FolderIdParser.GetOrCreate("FolderId");
                                                list.Add((FolderIdentity)folderIdParser.CreateAndRead(subtree.ReadSubtree()));
                                                SkipAttributesOfElement(reader, "FolderId");
                                                break;
                                        }
                                    }
                                    AdvanceReader(subtree);
                                }
                                // Stores the collected ids in request.Folders, replacing any
                                // earlier array.
                                request.Folders = list.ToArray();
                                break;
                            }

                        case "DeleteType":
                            // The DeleteType text is mapped by the same DisposalTypeParser used in
                            // the delete-folder reader.
                            string deleteType = reader.ReadContentAsString();
                            request.DisposalType = DisposalTypeParser.ParseDisposalType(deleteType);
                            break;

                        default:
                            // Names without a case, DeleteSubFolders among them, go to the common
                            // reader.
                            commonReader.ReadCommonElement(reader, request);
                            break;
                    }
                }
                // Conditional outer advance.
                if (HasElementName)
                {
                    AdvanceReader(reader);
                }
            }
            while (CanReadElement(reader));
        }

        #endregion

        #region Instance Fields

        /// <summary>
        /// Fallback reader from the constructor.
        /// </summary>
        private ReaderBase commonReader;

        /// <summary>
        /// Parser for DistinguishedFolderId children.
        /// </summary>
        private DistinguishedFolderIdParser distinguishedFolderIdParser;

        /// <summary>
        /// Parser for FolderId children.
        /// </summary>
        private FolderIdParser folderIdParser;

        #endregion
    }

    /// <summary>
    /// Fills a FindFolderRequest from a shape element, one of two paging view elements, an optional
    /// Restriction, a ParentFolderIds list and a Traversal value. Each is stored in the request
    /// property its case assigns.
    /// </summary>
    internal class FindFolderRequestReader : ElementReader<FindFolderRequest>
    {
        #region Class Constructors

        /// <summary>
        /// Fetches the common fallback reader once.
        /// </summary>
        public FindFolderRequestReader(string responseName)
            : base(responseName)
        {
            this.commonReader = ReaderBase.GetOrCreate(null);
        }

        /// <summary>
        /// Find-or-register keyed by elementName.
        /// </summary>
        public static FindFolderRequestReader Create(string elementName)
        {
            FindFolderRequestReader instance = ElementObjectRegistry.FindElement<FindFolderRequestReader>(elementName);
            if (instance == null)
            {
                instance = new FindFolderRequestReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        /// <summary>
        /// This reader has the most cases of its own in this document; everything else goes to the
        /// common reader.
        /// </summary>
        public override void ReadContent(System.Xml.XmlReader reader, FindFolderRequest request)
        {
            if (ReadUntilElement(reader))
            {
                AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
                {
                    switch (reader.LocalName)
                    {
                        case "FolderShape":
                            shapeReader = ShapeReader.GetOrCreate("FolderShape");
                            // The FolderShape reader's result is stored in request.Paging.
                            request.Paging = shapeReader.CreateAndRead(reader.ReadSubtree());
                            SkipAttributesOfElement(reader, "FolderShape");
                            break;

                        case "FractionalPageFolderView":
                            fractionReader = FractionReader.GetOrCreate("FractionalPageFolderView");
                            // FractionalPageFolderView and IndexedPageFolderView both write
                            // request.ParentFolder, so if both appear, the one later in the
                            // document wins.
                            request.ParentFolder = fractionReader.CreateAndRead(reader.ReadSubtree());
                            SkipAttributesOfElement(reader, "FractionalPageFolderView");
                            break;

                        case "IndexedPageFolderView":
                            offsetReader = OffsetReader.GetOrCreate("IndexedPageFolderView");
                            // The offset reader's result must convert to the same property type as
                            // the fraction reader's, because both are assigned to ParentFolder.
                            request.ParentFolder = offsetReader.CreateAndRead(reader.ReadSubtree());
                            SkipAttributesOfElement(reader, "IndexedPageFolderView");
                            break;

                        case "Restriction":
                            restrictionReader = RestrictionReader.GetOrCreate("Restriction");
                            // The Restriction reader's result is stored in request.StartFolder.
                            request.StartFolder = restrictionReader.CreateAndRead(reader.ReadSubtree());
                            SkipAttributesOfElement(reader, "Restriction");
                            break;

                        // Collects FolderId and DistinguishedFolderId children in order; for two
                        // FolderId children the array has two entries.
                        case "ParentFolderIds":
                            {
                                System.Xml.XmlReader subtree = reader.ReadSubtree();
                                System.Collections.Generic.List<FolderIdentity> list = new System.Collections.Generic.List<FolderIdentity>();
                                while (HasMoreContent(subtree))
                                {
                                    if (reader.NodeType == System.Xml.XmlNodeType.Element)
                                    {
                                        switch (subtree.LocalName)
                                        {
                                            case "FolderId":
                                                folderIdParser = FolderIdParser.GetOrCreate("FolderId");
                                                list.Add((FolderIdentity)folderIdParser.CreateAndRead(subtree.ReadSubtree()));
                                                SkipAttributesOfElement(reader, "FolderId");
                                                break;

                                            case "DistinguishedFolderId":
                                                distinguishedFolderIdParser = DistinguishedFolderIdParser.GetOrCreate("DistinguishedFolderId");
                                                list.Add((FolderIdentity)distinguishedFolderIdParser.CreateAndRead(subtree.ReadSubtree()));
                                                SkipAttributesOfElement(reader, "DistinguishedFolderId");
                                                break;
                                        }
                                    }
                                    AdvanceReader(subtree);
                                }
                                // The collected ids are stored in request.FolderShape.
                                request.FolderShape = list.ToArray();
                                break;
                            }

                        case "Traversal":
                            string traversal = reader.ReadContentAsString();
                            // The Traversal text is mapped by FolderQueryTraversalTypeParser;
                            // unknown values are left to that parser.
                            request.Traversal = FolderQueryTraversalTypeParser.Parse(traversal);
                            break;

                        default:
                            // Names without a case go to the common reader.
                            commonReader.ReadCommonElement(reader, request);
                            break;
                    }
                }
                // Conditional outer advance.
                if (HasElementName)
                {
                    AdvanceReader(reader);
                }
            }
            while (CanReadElement(reader));
        }

        #endregion

        #region Instance Fields

        /// <summary>
        /// Fallback reader from the constructor.
        /// </summary>
        private ReaderBase commonReader;

        /// <summary>
        /// Reader last fetched for FolderShape.
        /// </summary>
        private ShapeReader shapeReader;

        /// <summary>
        /// Reader for FractionalPageFolderView.
        /// </summary>
        private FractionReader fractionReader;

        /// <summary>
        /// Reader for IndexedPageFolderView.
        /// </summary>
        private OffsetReader offsetReader;

        /// <summary>
        /// Reader for Restriction.
        /// </summary>
        private RestrictionReader restrictionReader;

        /// <summary>
        /// Parser for FolderId children of ParentFolderIds.
        /// </summary>
        private FolderIdParser folderIdParser;

        /// <summary>
        /// Parser for DistinguishedFolderId children of ParentFolderIds.
        /// </summary>
        private DistinguishedFolderIdParser distinguishedFolderIdParser;

        #endregion
    }

    /// <summary>
    /// Fills a MarkAsReadRequest: ParentFolderId goes into FolderId, and the Folders list, built
    /// from five folder element kinds, goes into ItemIds.
    /// </summary>
    internal class CreateFolderRequestReader : ElementReader<MarkAsReadRequest>
    {
        #region Class Constructors

        /// <summary>
        /// Fetches the common fallback reader once.
        /// </summary>
        public CreateFolderRequestReader(string responseName)
            : base(responseName)
        {
            this.commonReader = ReaderBase.GetOrCreate(null);
        }

        /// <summary>
        /// Find-or-register keyed by elementName.
        /// </summary>
        public static CreateFolderRequestReader Create(string elementName)
        {
            CreateFolderRequestReader instance = ElementObjectRegistry.FindElement<CreateFolderRequestReader>(elementName);
            if (instance == null)
            {
                instance = new CreateFolderRequestReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        /// <summary>
        /// Reads two names of its own and delegates the rest.
        /// </summary>
        public override void ReadContent(System.Xml.XmlReader reader, MarkAsReadRequest request)
        {
            if (ReadUntilElement(reader))
            {
                AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
                {
                    switch (reader.LocalName)
                    {
                        case "ParentFolderId":
                            folderTargetReader = FolderTargetReader.GetCached("ParentFolderId");
                            // The folder target reader's result is stored in request.FolderId, and
                            // a repeated ParentFolderId overwrites it.
                            request.FolderId = folderTargetReader.CreateAndRead(reader.ReadSubtree());
                            SkipAttributesOfElement(reader, "ParentFolderId");
                            break;

                        // Folder children are kept in document order with the FolderPermissionBase
                        // cast; for ContactsFolder then Folder the array starts with the contacts
                        // reader's result.
                        case "Folders":
                            {
                                System.Xml.XmlReader subtree = reader.ReadSubtree();
                                System.Collections.Generic.List<FolderPermissionBase> list = new System.Collections.Generic.List<FolderPermissionBase>();
                                while (HasMoreContent(subtree))
                                {
                                    if (reader.NodeType == System.Xml.XmlNodeType.Element)
                                    {
                                        // These are the same five names the relative path reader
                                        // recognises, listed in a different order; the order of
                                        // the case labels does not affect the result.
                                        switch (subtree.LocalName)
                                        {
                                            case "Folder":
                                                folderPermissionReader = FolderPermissionReader.GetOrCreate("Folder");
                                                list.Add((FolderPermissionBase)folderPermissionReader.CreateAndRead(subtree.ReadSubtree()));
                                                SkipAttributesOfElement(reader, "Folder");
                                                break;

                                            case "ContactsFolder":
                                                sharingInfoReader = SharingInfoReader.GetOrCreate("ContactsFolder");
                                                list.Add((FolderPermissionBase)sharingInfoReader.CreateAndRead(subtree.ReadSubtree()));
                                                SkipAttributesOfElement(reader, "ContactsFolder");
                                                break;

                                            case "CalendarFolder":
                                                calendarFolderReader = CalendarFolderReader.GetOrCreate("CalendarFolder");
                                                list.Add((FolderPermissionBase)calendarFolderReader.CreateAndRead(subtree.ReadSubtree()));
                                                SkipAttributesOfElement(reader, "CalendarFolder");
                                                break;

                                            case "SearchFolder":
                                                searchFolderReader = SearchFolderReader.GetOrCreate("SearchFolder");
                                                list.Add((FolderPermissionBase)searchFolderReader.CreateAndRead(subtree.ReadSubtree()));
                                                SkipAttributesOfElement(reader, "SearchFolder");
                                                break;

                                            case "TasksFolder":
                                                folderInfoReader = FolderInfoReader.GetOrCreate("TasksFolder");
                                                list.Add((FolderPermissionBase)folderInfoReader.CreateAndRead(subtree.ReadSubtree()));
                                                SkipAttributesOfElement(reader, "TasksFolder");
                                                break;
                                        }
                                    }
                                    // This advances the subtree view every pass, including over
                                    // unrecognised children.
                                    AdvanceReader(subtree);
                                }
                                // The collected folders are stored in request.ItemIds.
                                request.ItemIds = list.ToArray();
                                break;
                            }

                        default:
                            // Names without a case go to the common reader.
                            commonReader.ReadCommonElement(reader, request);
                            break;
                    }
                }
                // Conditional outer advance.
                if (HasElementName)
                {
                    AdvanceReader(reader);
                }
            }
            while (CanReadElement(reader));
        }

        #endregion

        #region Instance Fields

        /// <summary>
        /// Fallback reader from the constructor.
        /// </summary>
        private ReaderBase commonReader;

        /// <summary>
        /// Folder target reader last fetched for ParentFolderId.
        /// </summary>
        private FolderTargetReader folderTargetReader;

        /// <summary>
        /// Reader for Folder children.
        /// </summary>
        private FolderPermissionReader folderPermissionReader;

        /// <summary>
        /// Reader fetched under the ContactsFolder name.
        /// </summary>
        private SharingInfoReader sharingInfoReader;

        /// <summary>
        /// Reader for CalendarFolder children.
        /// </summary>
        private CalendarFolderReader calendarFolderReader;

        /// <summary>
        /// Reader for SearchFolder children.
        /// </summary>
        private SearchFolderReader searchFolderReader;

        /// <summary>
        /// Reader fetched under the TasksFolder name.
        /// </summary>
        private FolderInfoReader folderInfoReader;

        #endregion
    }

    /// <summary>
    /// Fills a GetUnreadCountRequest with one element of its own, ItemIds, whose ItemId children
    /// are read into an EmailAddress array stored in request.Folders.
    /// </summary>
    internal class DeleteItemRequestReader2 : ElementReader<GetUnreadCountRequest>
    {
        #region Class Constructors

        /// <summary>
        /// Fetches the common fallback reader once.
        /// </summary>
        public DeleteItemRequestReader2(string responseName)
            : base(responseName)
        {
            this.commonReader = ReaderBase.GetOrCreate(null);
        }

        /// <summary>
        /// Find-or-register keyed by elementName.
        /// </summary>
        public static DeleteItemRequestReader2 Create(string elementName)
        {
            DeleteItemRequestReader2 instance = ElementObjectRegistry.FindElement<DeleteItemRequestReader2>(elementName);
            if (instance == null)
            {
                instance = new DeleteItemRequestReader2(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        /// <summary>
        /// Follows the same if/else form as the folder-changes reader, because only one top-level
        /// name is handled.
        /// </summary>
        public override void ReadContent(System.Xml.XmlReader reader, GetUnreadCountRequest request)
        {
            if (ReadUntilElement(reader))
            {
                AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
                {
                    string localName = reader.LocalName;
                    // Only ItemIds is handled here; every other name goes to the common reader in
                    // the else branch.
                    if (localName != null && localName == "ItemIds")
                    {
                        System.Xml.XmlReader subtree = reader.ReadSubtree();
                        System.Collections.Generic.List<EmailAddress> list = new System.Collections.Generic.List<EmailAddress>();
                        while (HasMoreContent(subtree))
                        {
                            if (reader.NodeType == System.Xml.XmlNodeType.Element)
                            {
                                string localName2 = subtree.LocalName;
                                if (localName2 != null && localName2 == "ItemId")
                                {
                                    itemIdReader = ItemIdReader.GetInstance("ItemId");
                                    // The ItemId reader's result is added without a cast, so its
                                    // return type must already convert to EmailAddress at compile
                                    // time.
                                    list.Add(itemIdReader.CreateAndRead(subtree.ReadSubtree()));
                                    SkipAttributesOfElement(reader, "ItemId");
                                }
                            }
                            AdvanceReader(subtree);
                        }
                        // An ItemIds element with no ItemId children yields an empty array; a
                        // repeated ItemIds replaces the earlier array.
                        request.Folders = list.ToArray();
                    }
                    else
                    {
                        commonReader.ReadCommonElement(reader, request);
                    }
                }
                // Conditional outer advance.
                if (HasElementName)
                {
                    AdvanceReader(reader);
                }
            }
            while (CanReadElement(reader));
        }

        #endregion

        #region Instance Fields

        /// <summary>
        /// Fallback reader from the constructor.
        /// </summary>
        private ReaderBase commonReader;

        /// <summary>
        /// Reader last fetched under the ItemId name.
        /// </summary>
        private ItemIdReader itemIdReader;

        #endregion
    }
}
