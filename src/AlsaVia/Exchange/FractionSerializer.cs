/*
 * Turns range, shape and request objects into XML through an XmlWriter, using one ElementWriter
 * subclass per object type. Each class is reached through its static Create, which looks in
 * NamespacedObjectRegistry for an instance keyed by namespace and element name and registers a new
 * one on a miss, so callers with the same pair share one object and its fields. WriteXml opens the
 * element named at construction, or none when that name is null, and then writes the children in a
 * fixed order. The two range serializers first delegate to a PagedViewElement and each request
 * serializer to an ExchangeElement2, each built with a null name so its content lands inside the
 * same element. Optional children are skipped on null references or cleared flags, and nested
 * child writers are fetched through their own GetOrCreate or GetCached only when a value is
 * present.
 */
using System;
using System.IO;
using System.Xml;

namespace AlsaVia.Exchange
{
#pragma warning disable 1591 // disable the missing xml comments warning

    #region OffsetRange
    
    /// <summary>Serializer of class OffsetRange.</summary>
    internal class FractionSerializer : ElementWriter<OffsetRange>
    {
        /// <summary>
        /// Fetched once per instance in the constructor, with the same namespace this serializer
        /// was built with, and then reused by every later WriteXml call on the instance.
        /// </summary>
        private PagedViewElement commonWriter;

        /// <summary>
        /// The element name and namespace go to ElementWriter, which exposes them as ElementName
        /// and XmlNamespace; WriteXml reads both on every call, and a null name switches it to
        /// inline output.
        /// </summary>
        public FractionSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            // The null name is what lets WriteXml call this writer between its own start and end
            // tags without a second, nested element appearing.
            this.commonWriter = PagedViewElement.GetOrCreate(null, xmlNamespace);
        }

        /// <summary>
        /// The constructor is public and neither consults nor updates the registry, so an instance
        /// built directly is not the one later Create calls return.
        /// </summary>
        public static FractionSerializer Create(string elementName, string xmlNamespace)
        {
            // The cache key is the namespace, a slash, then the element name. For example, "ns"
            // and "Fraction" give "ns/Fraction". A later call with the same pair returns the
            // instance registered here rather than a new one.
            FractionSerializer result = NamespacedObjectRegistry.FindObject<FractionSerializer>(xmlNamespace + "/" + elementName);
            // On a miss the new instance is registered before it is returned, so the next Create
            // with the same pair finds it. A null element name still yields a key, because
            // concatenating null gives an empty string: "ns" and null give "ns/".
            if (result == null) {
                result = new FractionSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(result);
            }
            return result;
        }

        /// <summary>
        /// For Start 3 and Count 8 with a name set, the output is the start tag, the common
        /// writer's content, Numerator 3, Denominator 8, then the end tag. Numerator and
        /// Denominator always go to the fixed types namespace, not to XmlNamespace.
        /// </summary>
        public override void WriteXml(XmlWriter xmlWriter, OffsetRange objectToBeWritten)
        {
            // A null element name writes no wrapping element. The fields then go straight into
            // whatever element the caller has open, so this writer can be reused as inline
            // content.
            if (this.ElementName != null)
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);

            // The common writer was created with a null element name, so it adds its content into
            // this element. It runs before Numerator and Denominator, and moving it would change
            // the child order.
            this.commonWriter.WriteXml(xmlWriter, objectToBeWritten);

            // Start is written as Numerator and Count as Denominator. Both are always written,
            // including when they are zero.
            ValueWriter.WriteInt32(xmlWriter, objectToBeWritten.Start, "Numerator", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            ValueWriter.WriteInt32(xmlWriter, objectToBeWritten.Count, "Denominator", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);

            // This must stay paired with the start-element check above. Otherwise an end tag would
            // close the caller's element when there is no wrapper.
            if (this.ElementName != null)
                xmlWriter.WriteEndElement();
        }

    }

    #endregion

    #region IndexRange
    
    /// <summary>Serializer of class IndexRange.</summary>
    internal class OffsetBasePointSerializer : ElementWriter<IndexRange>
    {
        /// <summary>
        /// Plays the same role as the common writer in FractionSerializer: built once in the
        /// constructor with a null name and this instance's namespace, then reused for each
        /// IndexRange written.
        /// </summary>
        private PagedViewElement commonWriter;

        /// <summary>
        /// No other state is set up here; the two child values are written straight from the
        /// IndexRange in WriteXml.
        /// </summary>
        public OffsetBasePointSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            // The null name again makes the common content land inside this serializer's element
            // rather than in a nested one.
            this.commonWriter = PagedViewElement.GetOrCreate(null, xmlNamespace);
        }

        /// <summary>
        /// The key string carries no class name, so different serializer classes created with the
        /// same namespace and element name compute identical keys; FindObject is called with this
        /// class as its type argument.
        /// </summary>
        public static OffsetBasePointSerializer Create(string elementName, string xmlNamespace)
        {
            OffsetBasePointSerializer result = NamespacedObjectRegistry.FindObject<OffsetBasePointSerializer>(xmlNamespace + "/" + elementName);
            if (result == null) {
                result = new OffsetBasePointSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(result);
            }
            return result;
        }

        /// <summary>
        /// With Index 20 the output is the optional start tag, the common content, an Offset
        /// element holding 20, BasePoint as WriteEnum renders it, then the optional end tag. Index
        /// is emitted under the name Offset, and both children use the fixed types namespace.
        /// </summary>
        public override void WriteXml(XmlWriter xmlWriter, IndexRange objectToBeWritten)
        {
            if (this.ElementName != null)
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);

            // The shared common content comes first, followed by Offset and BasePoint in that
            // order.
            this.commonWriter.WriteXml(xmlWriter, objectToBeWritten);

            // Index is written on every call, zero included; neither this value nor BasePoint has
            // a presence check.
            ValueWriter.WriteInt32(xmlWriter, objectToBeWritten.Index, "Offset", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            ValueWriter.WriteEnum(xmlWriter, objectToBeWritten.BasePoint, "BasePoint", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);

            // Tests the same ElementName as the opening check, and nothing in between changes it,
            // so a start tag written above is always matched here.
            if (this.ElementName != null)
                xmlWriter.WriteEndElement();
        }

    }

    #endregion

    #region CreateActionRequest
    
    /// <summary>Serializer of class CreateActionRequest.</summary>
    internal class CreateItemSerializer : ElementWriter<CreateActionRequest>
    {
        /// <summary>
        /// Both fields start null and are set the first time a Message or an Owner is present.
        /// Because Create shares one instance per key, each field holds whatever writer the last
        /// call fetched; each is read only right after being set, inside the same branch.
        /// </summary>
        private ItemIdentitySerializer parentFolderIdWriter = null;
        private ItemIdWriter itemIdWriter = null;

        /// <summary>
        /// Unlike the range serializers, this one has no common writer, so all of its output comes
        /// from WriteXml itself.
        /// </summary>
        public CreateItemSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) { }

        /// <summary>
        /// Only a registry miss builds a new CreateItemSerializer; a hit returns the shared
        /// instance along with its cached child writer fields.
        /// </summary>
        public static CreateItemSerializer Create(string elementName, string xmlNamespace)
        {
            CreateItemSerializer result = NamespacedObjectRegistry.FindObject<CreateItemSerializer>(xmlNamespace + "/" + elementName);
            if (result == null) {
                result = new CreateItemSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(result);
            }
            return result;
        }

        /// <summary>
        /// The child elements are written in a fixed order: CreateAction, the optional
        /// IsAssociated, the optional ParentFolderId, the optional ItemId, then Data. Reordering
        /// them changes the document the service receives.
        /// </summary>
        public override void WriteXml(XmlWriter xmlWriter, CreateActionRequest objectToBeWritten)
        {
            // The start tag is written only when an element name was given; the matching check at
            // the end of the method closes it.
            if (this.ElementName != null)
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);

            // CreateAction is the first child and is written for every request, whatever the other
            // fields hold.
            ValueWriter.WriteEnum(xmlWriter, objectToBeWritten.ActionType, "CreateAction", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);

            // IsAssociated is written only when IsSilent is set. Otherwise the element is left out
            // entirely, even if IsSaved is true.
            if (objectToBeWritten.IsSilent)
                ValueWriter.WriteBoolean(xmlWriter, objectToBeWritten.IsSaved, "IsAssociated", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);

            // A null Message omits ParentFolderId entirely. The child writer is fetched only when
            // there is something to write.
            if (objectToBeWritten.Message != null) {
                // GetOrCreate runs on each write that has a Message. The ParentFolderId name and
                // the types namespace are fixed here and do not follow this serializer's
                // XmlNamespace.
                this.parentFolderIdWriter = ItemIdentitySerializer.GetOrCreate("ParentFolderId", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.parentFolderIdWriter.WriteXml(xmlWriter, objectToBeWritten.Message);
            }

            // A null Owner omits the ItemId element.
            if (objectToBeWritten.Owner != null) {
                // The ItemIdWriter is looked up only when Owner is set, under the fixed name
                // ItemId, the same lazy fetch as for ParentFolderId.
                this.itemIdWriter = ItemIdWriter.GetOrCreate("ItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.itemIdWriter.WriteXml(xmlWriter, objectToBeWritten.Owner);
            }

            // Data is last and is written even when every optional child was skipped. It uses
            // WriteOptions.Default2 while the children above use NameOnly. For IsSilent false, a
            // null Message and a set Owner, the children come out as CreateAction, ItemId, then
            // Data.
            ValueWriter.WriteBase64Binary(xmlWriter, objectToBeWritten.Content, "Data", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            // Closes the element opened at the top; the optional children above never leave an
            // element open, so the nesting stays balanced.
            if (this.ElementName != null)
                xmlWriter.WriteEndElement();
        }

    }

    #endregion

    #region ShapeBundle
    
    /// <summary>Serializer of class ShapeBundle.</summary>
    internal class ItemShapeSerializer : ElementWriter<ShapeBundle>
    {
        /// <summary>
        /// Four child writers, one per path type. Each starts null and is filled the first time a
        /// path of its exact type is met; later matches overwrite it with whatever GetCached or
        /// GetOrCreate returns.
        /// </summary>
        private DictionaryFieldUriSerializer indexedFieldUriWriter = null;
        private PathWriter pathWriter = null;
        private ExtendedFieldUriSerializer extendedFieldUriWriter = null;
        private UnindexedFieldUriSerializer fieldUriWriter = null;

        /// <summary>
        /// No child writer is fetched here; every one of them is looked up inside the loop when a
        /// matching path appears.
        /// </summary>
        public ItemShapeSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) { }

        /// <summary>
        /// A registry hit returns the shared instance, including whichever child writers earlier
        /// calls left in its fields.
        /// </summary>
        public static ItemShapeSerializer Create(string elementName, string xmlNamespace)
        {
            ItemShapeSerializer result = NamespacedObjectRegistry.FindObject<ItemShapeSerializer>(xmlNamespace + "/" + elementName);
            if (result == null) {
                result = new ItemShapeSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(result);
            }
            return result;
        }

        /// <summary>
        /// The output is BaseShape, then an optional AdditionalProperties list holding one field
        /// reference per path.
        /// </summary>
        public override void WriteXml(XmlWriter xmlWriter, ShapeBundle objectToBeWritten)
        {
            // The start tag is written only when ElementName is set, using the prefix
            // XmlNamespaceRegistry gives for this instance's namespace.
            if (this.ElementName != null)
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);

            // BaseShape is written first and unconditionally, so a bundle with no extra properties
            // still carries its base shape.
            ValueWriter.WriteEnum(xmlWriter, objectToBeWritten.ShapeName, "BaseShape", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

            // A null Items list leaves out AdditionalProperties. An empty, non-null list still
            // writes an empty AdditionalProperties element.
            if (objectToBeWritten.Items != null) {
                // The AdditionalProperties wrapper is written with the fixed t prefix and the
                // types namespace, unlike the outer element, whose prefix comes from
                // XmlNamespaceRegistry.
                xmlWriter.WriteStartElement("t", "AdditionalProperties", "http://schemas.microsoft.com/exchange/services/2006/types");
                // Each path's exact runtime type is compared, not assignability. A subclass of any
                // of the four listed types matches no branch and is skipped silently. A plain
                // PropertyPath is written only by the Path branch.
                foreach (PropertyPath child in objectToBeWritten.Items) {
                    // These are separate ifs, but an exact runtime type can equal only one of the
                    // four types, so at most one branch runs per entry. Entries must not be null,
                    // because GetType on a null entry throws a NullReferenceException.
                    if (child.GetType() == typeof(DictionaryPropertyPath)) {
                        // IndexedFieldURI is fetched with GetCached rather than GetOrCreate, under
                        // a fixed name and namespace. For Items holding a DictionaryPropertyPath
                        // and then an UnindexedFieldPropertyPath, the output is an IndexedFieldURI
                        // followed by a FieldURI, in list order.
                        this.indexedFieldUriWriter = DictionaryFieldUriSerializer.GetCached("IndexedFieldURI", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.indexedFieldUriWriter.WriteXml(xmlWriter, (DictionaryPropertyPath) child);
                    }
                    // Only a plain PropertyPath reaches PathWriter, and it is passed without a
                    // cast because child already has that static type.
                    if (child.GetType() == typeof(PropertyPath)) {
                        // Fetched under the name Path in the types namespace; the call after it is
                        // WriteElement, whereas the other three branches call WriteXml.
                        this.pathWriter = PathWriter.GetOrCreate("Path", "http://schemas.microsoft.com/exchange/services/2006/types");
                        // WriteContent is used here, so no wrapping element is written by this
                        // call.
                        this.pathWriter.WriteElement(xmlWriter, child);
                    }
                    // An exact ExtendedPropertyPath goes to ExtendedFieldURI and is cast so the
                    // typed writer receives it.
                    if (child.GetType() == typeof(ExtendedPropertyPath)) {
                        this.extendedFieldUriWriter = ExtendedFieldUriSerializer.GetCached("ExtendedFieldURI", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.extendedFieldUriWriter.WriteXml(xmlWriter, (ExtendedPropertyPath) child);
                    }
                    // UnindexedFieldPropertyPath maps to FieldURI. Within AdditionalProperties the
                    // children follow the order of Items, not the order of these branches.
                    if (child.GetType() == typeof(UnindexedFieldPropertyPath)) {
                        this.fieldUriWriter = UnindexedFieldUriSerializer.GetCached("FieldURI", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.fieldUriWriter.WriteXml(xmlWriter, (UnindexedFieldPropertyPath) child);
                    }
                }
                // This closes AdditionalProperties. It must run before the outer end element so
                // the nesting stays balanced.
                xmlWriter.WriteEndElement();
            }

            // Runs after AdditionalProperties has been closed, so the outer end tag, when there is
            // one, is the last thing written.
            if (this.ElementName != null)
                xmlWriter.WriteEndElement();
        }

    }

    #endregion

    #region SimpleOperation
    
    /// <summary>Serializer of class SimpleOperation.</summary>
    internal class TimeoutRequestSerializer : ElementWriter<SimpleOperation>
    {
        /// <summary>
        /// Each request serializer below holds a base request writer created with a null element
        /// name. It writes the shared request fields into the current element before the request's
        /// own fields.
        /// </summary>
        private ExchangeElement2 baseRequestWriter;

        /// <summary>
        /// The base request writer is fetched once here with a null name and this instance's
        /// namespace, and every write this instance makes shares it.
        /// </summary>
        public TimeoutRequestSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.baseRequestWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
        }

        /// <summary>
        /// Create is the shared entry point; on a registry hit the constructor is skipped and the
        /// existing base request writer is reused.
        /// </summary>
        public static TimeoutRequestSerializer Create(string elementName, string xmlNamespace)
        {
            TimeoutRequestSerializer result = NamespacedObjectRegistry.FindObject<TimeoutRequestSerializer>(xmlNamespace + "/" + elementName);
            if (result == null) {
                result = new TimeoutRequestSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(result);
            }
            return result;
        }

        /// <summary>
        /// With a name set, the output is the start tag, the shared request fields, a Timeout
        /// element built from Value, then the end tag. Timeout goes to the messages namespace
        /// whatever XmlNamespace this instance holds.
        /// </summary>
        public override void WriteXml(XmlWriter xmlWriter, SimpleOperation objectToBeWritten)
        {
            if (this.ElementName != null)
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);

            // The shared request fields must come before Timeout so they precede it in the output.
            this.baseRequestWriter.WriteElement(xmlWriter, objectToBeWritten);

            // Value is passed straight to WriteString with no null check here, so what a null
            // Value produces is up to ValueWriter.
            ValueWriter.WriteString(xmlWriter, objectToBeWritten.Value, "Timeout", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);

            // Pairs with the opening check; with a null name, neither tag is written and the
            // content joins the caller's element.
            if (this.ElementName != null)
                xmlWriter.WriteEndElement();
        }

    }

    #endregion

    #region ContainerOperation
    
    /// <summary>Serializer of class ContainerOperation.</summary>
    internal class GlobalObjectIdSerializer : ElementWriter<ContainerOperation>
    {
        /// <summary>
        /// Built in the constructor; the state definition writer below instead starts null and is
        /// fetched on demand.
        /// </summary>
        private ExchangeElement2 baseRequestWriter;
        /// <summary>
        /// Set only when a Container is present. Otherwise it keeps whatever an earlier call on
        /// this shared instance stored, and it is not read.
        /// </summary>
        private StateDefinitionWriter stateDefinitionWriter = null;

        public GlobalObjectIdSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.baseRequestWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
        }

        /// <summary>
        /// Key is namespace, slash, element name; a miss constructs the serializer, which also
        /// fetches its base request writer, and registers it.
        /// </summary>
        public static GlobalObjectIdSerializer Create(string elementName, string xmlNamespace)
        {
            GlobalObjectIdSerializer result = NamespacedObjectRegistry.FindObject<GlobalObjectIdSerializer>(xmlNamespace + "/" + elementName);
            if (result == null) {
                result = new GlobalObjectIdSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(result);
            }
            return result;
        }

        /// <summary>
        /// The children are the shared request fields, GlobalObjectId, then an optional
        /// StateDefinition. With Name set and Container null, only the first two appear.
        /// </summary>
        public override void WriteXml(XmlWriter xmlWriter, ContainerOperation objectToBeWritten)
        {
            if (this.ElementName != null)
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);

            // Runs first so the shared fields come before GlobalObjectId in the output.
            this.baseRequestWriter.WriteElement(xmlWriter, objectToBeWritten);

            // Written from Name on every call, before the Container check, so a missing Container
            // never removes it.
            ValueWriter.WriteString(xmlWriter, objectToBeWritten.Name, "GlobalObjectId", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);

            // A null Container omits StateDefinition. GlobalObjectId is written before it
            // regardless.
            if (objectToBeWritten.Container != null) {
                // Fixed name StateDefinition in the messages namespace, looked up with GetOrCreate
                // on each write that has a Container.
                this.stateDefinitionWriter = StateDefinitionWriter.GetOrCreate("StateDefinition", "http://schemas.microsoft.com/exchange/services/2006/messages");
                this.stateDefinitionWriter.WriteXml(xmlWriter, objectToBeWritten.Container);
            }

            // Closes the wrapper only when one was opened above; both checks read the same
            // ElementName.
            if (this.ElementName != null)
                xmlWriter.WriteEndElement();
        }

    }

    #endregion

    #region EmptyOperation
    
    /// <summary>Serializer of class EmptyOperation.</summary>
    internal class EmptyItemSerializer : ElementWriter<EmptyOperation>
    {
        /// <summary>
        /// Only the shared request fields are written, so the element carries nothing of its own.
        /// </summary>
        private ExchangeElement2 baseRequestWriter;

        /// <summary>
        /// The base request writer is the only collaborator this class has, so construction is all
        /// the setup it needs.
        /// </summary>
        public EmptyItemSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.baseRequestWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
        }

        /// <summary>
        /// A registry hit returns the existing serializer; only a miss calls the constructor and
        /// registers the new instance.
        /// </summary>
        public static EmptyItemSerializer Create(string elementName, string xmlNamespace)
        {
            EmptyItemSerializer result = NamespacedObjectRegistry.FindObject<EmptyItemSerializer>(xmlNamespace + "/" + elementName);
            if (result == null) {
                result = new EmptyItemSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(result);
            }
            return result;
        }

        /// <summary>
        /// With a name set, the output is the start tag, the shared request fields and the end tag.
        /// With a null name, it adds the shared fields to the caller's open element and nothing
        /// else.
        /// </summary>
        public override void WriteXml(XmlWriter xmlWriter, EmptyOperation objectToBeWritten)
        {
            if (this.ElementName != null)
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);

            // This single call is the element's whole content; nothing of the EmptyOperation
            // besides what the base writer reads is emitted.
            this.baseRequestWriter.WriteElement(xmlWriter, objectToBeWritten);

            if (this.ElementName != null)
                xmlWriter.WriteEndElement();
        }

    }

    #endregion

    #region ReferenceOperation
    
    /// <summary>Serializer of class ReferenceOperation.</summary>
    internal class UmMailboxPinSerializer : ElementWriter<ReferenceOperation>
    {
        /// <summary>
        /// Fetched once at construction with a null name, so the shared request fields are written
        /// inline at the start of this element.
        /// </summary>
        private ExchangeElement2 baseRequestWriter;
        /// <summary>
        /// Starts null and is filled on the first write whose Reference is set; writes without a
        /// Reference leave it as it was.
        /// </summary>
        private PinInfoWriter pinInfoWriter = null;

        public UmMailboxPinSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.baseRequestWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
        }

        /// <summary>
        /// Same registry lookup as the other serializers; the returned instance may already hold a
        /// pinInfoWriter from an earlier call.
        /// </summary>
        public static UmMailboxPinSerializer Create(string elementName, string xmlNamespace)
        {
            UmMailboxPinSerializer result = NamespacedObjectRegistry.FindObject<UmMailboxPinSerializer>(xmlNamespace + "/" + elementName);
            if (result == null) {
                result = new UmMailboxPinSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(result);
            }
            return result;
        }

        /// <summary>
        /// With a null Reference, the children are the shared request fields then
        /// UserUMMailboxPolicyGuid. With Reference set, PinInfo sits between those two.
        /// </summary>
        public override void WriteXml(XmlWriter xmlWriter, ReferenceOperation objectToBeWritten)
        {
            if (this.ElementName != null)
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);

            this.baseRequestWriter.WriteElement(xmlWriter, objectToBeWritten);

            // A null Reference omits PinInfo. UserUMMailboxPolicyGuid is still written after it.
            if (objectToBeWritten.Reference != null) {
                // Fetched by GetOrCreate under the fixed name PinInfo in the messages namespace,
                // then given the Reference to write.
                this.pinInfoWriter = PinInfoWriter.GetOrCreate("PinInfo", "http://schemas.microsoft.com/exchange/services/2006/messages");
                this.pinInfoWriter.WriteXml(xmlWriter, objectToBeWritten.Reference);
            }

            // Key is written on every call, after PinInfo, whether or not PinInfo was present.
            ValueWriter.WriteString(xmlWriter, objectToBeWritten.Key, "UserUMMailboxPolicyGuid", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);

            if (this.ElementName != null)
                xmlWriter.WriteEndElement();
        }

    }

    #endregion

    #region ReferenceLookup
    
    /// <summary>Serializer of class ReferenceLookup.</summary>
    internal class UmMailboxPolicySerializer : ElementWriter<ReferenceLookup>
    {
        /// <summary>
        /// Built with a null name in the constructor, so its content goes inside this serializer's
        /// element rather than a nested one.
        /// </summary>
        private ExchangeElement2 baseRequestWriter;
        /// <summary>
        /// Filled lazily, the first time a ReferenceLookup with a non-null Reference is written.
        /// </summary>
        private PinInfoWriter pinInfoWriter = null;

        public UmMailboxPolicySerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.baseRequestWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
        }

        /// <summary>
        /// Registry key is namespace, slash, element name; this class and the PIN serializer keep
        /// separate registry entries only when their pairs differ.
        /// </summary>
        public static UmMailboxPolicySerializer Create(string elementName, string xmlNamespace)
        {
            UmMailboxPolicySerializer result = NamespacedObjectRegistry.FindObject<UmMailboxPolicySerializer>(xmlNamespace + "/" + elementName);
            if (result == null) {
                result = new UmMailboxPolicySerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(result);
            }
            return result;
        }

        /// <summary>
        /// Takes a ReferenceLookup instead of a ReferenceOperation, but reads the same two members,
        /// Reference and Key, in the same order.
        /// </summary>
        public override void WriteXml(XmlWriter xmlWriter, ReferenceLookup objectToBeWritten)
        {
            if (this.ElementName != null)
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);

            this.baseRequestWriter.WriteElement(xmlWriter, objectToBeWritten);

            // This has the same layout as the PIN request serializer: an optional PinInfo, then
            // the policy GUID string.
            if (objectToBeWritten.Reference != null) {
                // This instance keeps its own pinInfoWriter field and fetches it the same way as
                // the PIN serializer does.
                this.pinInfoWriter = PinInfoWriter.GetOrCreate("PinInfo", "http://schemas.microsoft.com/exchange/services/2006/messages");
                this.pinInfoWriter.WriteXml(xmlWriter, objectToBeWritten.Reference);
            }

            // Written unconditionally, as the last child.
            ValueWriter.WriteString(xmlWriter, objectToBeWritten.Key, "UserUMMailboxPolicyGuid", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);

            if (this.ElementName != null)
                xmlWriter.WriteEndElement();
        }

    }

    #endregion

    #region FlagOperation
    
    /// <summary>Serializer of class FlagOperation.</summary>
    internal class KeepPropertiesSerializer : ElementWriter<FlagOperation>
    {
        /// <summary>
        /// The only collaborator; it is created in the constructor and reused on every write.
        /// </summary>
        private ExchangeElement2 baseRequestWriter;

        public KeepPropertiesSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.baseRequestWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
        }

        /// <summary>
        /// On a miss a new instance is constructed, which also fetches the base request writer, and
        /// then registered under the key.
        /// </summary>
        public static KeepPropertiesSerializer Create(string elementName, string xmlNamespace)
        {
            KeepPropertiesSerializer result = NamespacedObjectRegistry.FindObject<KeepPropertiesSerializer>(xmlNamespace + "/" + elementName);
            if (result == null) {
                result = new KeepPropertiesSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(result);
            }
            return result;
        }

        /// <summary>
        /// The output is the shared request fields followed by one KeepProperties boolean taken
        /// from Enabled; nothing here is optional.
        /// </summary>
        public override void WriteXml(XmlWriter xmlWriter, FlagOperation objectToBeWritten)
        {
            if (this.ElementName != null)
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);

            // Must run before KeepProperties so the shared fields come first in the element.
            this.baseRequestWriter.WriteElement(xmlWriter, objectToBeWritten);

            // KeepProperties is always written, including when it is false.
            ValueWriter.WriteBoolean(xmlWriter, objectToBeWritten.Enabled, "KeepProperties", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);

            if (this.ElementName != null)
                xmlWriter.WriteEndElement();
        }

    }

    #endregion

    #region NoOpOperation
    
    /// <summary>Serializer of class NoOpOperation.</summary>
    internal class EmptyRequestSerializer : ElementWriter<NoOpOperation>
    {
        /// <summary>
        /// Only the shared request fields are written.
        /// </summary>
        private ExchangeElement2 baseRequestWriter;

        /// <summary>
        /// Construction fetches the base request writer and nothing else.
        /// </summary>
        public EmptyRequestSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.baseRequestWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
        }

        /// <summary>
        /// Returns the registered instance for this namespace and element name, creating and
        /// registering one the first time.
        /// </summary>
        public static EmptyRequestSerializer Create(string elementName, string xmlNamespace)
        {
            EmptyRequestSerializer result = NamespacedObjectRegistry.FindObject<EmptyRequestSerializer>(xmlNamespace + "/" + elementName);
            if (result == null) {
                result = new EmptyRequestSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(result);
            }
            return result;
        }

        /// <summary>
        /// With a name, this produces the start tag, the shared fields and the end tag; with a null
        /// name, only the shared fields, added to the caller's element.
        /// </summary>
        public override void WriteXml(XmlWriter xmlWriter, NoOpOperation objectToBeWritten)
        {
            if (this.ElementName != null)
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);

            // The whole body; the NoOpOperation contributes nothing beyond what the base writer
            // reads from it.
            this.baseRequestWriter.WriteElement(xmlWriter, objectToBeWritten);

            if (this.ElementName != null)
                xmlWriter.WriteEndElement();
        }

    }

    #endregion

    #region GroupedOperation
    
    /// <summary>Serializer of class GroupedOperation.</summary>
    internal class DialPlanGatewaySerializer : ElementWriter<GroupedOperation>
    {
        /// <summary>
        /// Fetched once per instance, with a null name so the shared request fields are written
        /// inline before the three own fields.
        /// </summary>
        private ExchangeElement2 baseRequestWriter;

        public DialPlanGatewaySerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.baseRequestWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
        }

        /// <summary>
        /// Shares one instance per namespace and element name through the registry, built on the
        /// first request.
        /// </summary>
        public static DialPlanGatewaySerializer Create(string elementName, string xmlNamespace)
        {
            DialPlanGatewaySerializer result = NamespacedObjectRegistry.FindObject<DialPlanGatewaySerializer>(xmlNamespace + "/" + elementName);
            if (result == null) {
                result = new DialPlanGatewaySerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(result);
            }
            return result;
        }

        /// <summary>
        /// Name, Label and GroupBy are each written once with no presence check, so a null or
        /// default value still reaches ValueWriter.
        /// </summary>
        public override void WriteXml(XmlWriter xmlWriter, GroupedOperation objectToBeWritten)
        {
            if (this.ElementName != null)
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);

            this.baseRequestWriter.WriteElement(xmlWriter, objectToBeWritten);

            // The three fields follow the shared request content in this fixed order.
            ValueWriter.WriteString(xmlWriter, objectToBeWritten.Name, "DailPlanGuid", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            // Label is written as GatewayGuid, directly after the element built from Name.
            ValueWriter.WriteString(xmlWriter, objectToBeWritten.Label, "GatewayGuid", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            // GroupBy is an enum written through WriteEnum, last in the element.
            ValueWriter.WriteEnum(xmlWriter, objectToBeWritten.GroupBy, "GroupRecordsBy", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);

            if (this.ElementName != null)
                xmlWriter.WriteEndElement();
        }

    }

    #endregion

    #region FilteredOperation
    
    /// <summary>Serializer of class FilteredOperation.</summary>
    internal class CallDetailFilterSerializer : ElementWriter<FilteredOperation>
    {
        /// <summary>
        /// Fetched in the constructor and reused on every write; it supplies the shared request
        /// fields that come before the filter values.
        /// </summary>
        private ExchangeElement2 baseRequestWriter;

        public CallDetailFilterSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.baseRequestWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
        }

        /// <summary>
        /// Registry lookup keyed by namespace, slash, element name; a miss constructs and registers
        /// a new serializer.
        /// </summary>
        public static CallDetailFilterSerializer Create(string elementName, string xmlNamespace)
        {
            CallDetailFilterSerializer result = NamespacedObjectRegistry.FindObject<CallDetailFilterSerializer>(xmlNamespace + "/" + elementName);
            if (result == null) {
                result = new CallDetailFilterSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(result);
            }
            return result;
        }

        /// <summary>
        /// HasStart true, HasEnd false, HasLimit false and HasOffset true give the shared fields,
        /// StartDateTime, the element written from Offset, then UserLegacyExchangeDN and FilterBy.
        /// Any mix of the four flags can appear, always in this relative order.
        /// </summary>
        public override void WriteXml(XmlWriter xmlWriter, FilteredOperation objectToBeWritten)
        {
            if (this.ElementName != null)
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);

            this.baseRequestWriter.WriteElement(xmlWriter, objectToBeWritten);

            // Each optional value is written only when its Has flag is set. The flag, not the
            // value, decides whether the element is present, so a zero or default value is still
            // written when its flag is true.
            if (objectToBeWritten.HasStart)
                ValueWriter.WriteDateTime(xmlWriter, objectToBeWritten.StartDate, "StartDateTime", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);

            // HasEnd is checked separately from HasStart, so an end date can be sent without a
            // start date, or the other way round.
            if (objectToBeWritten.HasEnd)
                ValueWriter.WriteDateTime(xmlWriter, objectToBeWritten.EndDate, "EndDateTime", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);

            // HasLimit gates only the element written from Limit; it does not look at HasOffset.
            if (objectToBeWritten.HasLimit)
                ValueWriter.WriteInt32(xmlWriter, objectToBeWritten.Limit, "Offset", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);

            // HasOffset gates the element written from Offset, the last of the four optional
            // children.
            if (objectToBeWritten.HasOffset)
                ValueWriter.WriteInt32(xmlWriter, objectToBeWritten.Offset, "NumberOfRecords", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);

            // UserLegacyExchangeDN and FilterBy are written unconditionally, after the optional
            // elements.
            ValueWriter.WriteString(xmlWriter, objectToBeWritten.Query, "UserLegacyExchangeDN", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            // Filter is written through WriteEnum as the final child.
            ValueWriter.WriteEnum(xmlWriter, objectToBeWritten.Filter, "FilterBy", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);

            if (this.ElementName != null)
                xmlWriter.WriteEndElement();
        }

    }

    #endregion

    #region ItemOperation2
    
    /// <summary>Serializer of class ItemOperation2.</summary>
    internal class CdrDataSerializer : ElementWriter<ItemOperation2>
    {
        /// <summary>
        /// Supplies the shared request fields; built with a null name so they are written inside
        /// this element.
        /// </summary>
        private ExchangeElement2 baseRequestWriter;
        /// <summary>
        /// Starts null and is set on the first write with a non-null Target.
        /// </summary>
        private CallDataWriter callDataWriter = null;

        public CdrDataSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.baseRequestWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
        }

        /// <summary>
        /// Returns the shared instance for the pair; only the first call for a pair runs the
        /// constructor.
        /// </summary>
        public static CdrDataSerializer Create(string elementName, string xmlNamespace)
        {
            CdrDataSerializer result = NamespacedObjectRegistry.FindObject<CdrDataSerializer>(xmlNamespace + "/" + elementName);
            if (result == null) {
                result = new CdrDataSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(result);
            }
            return result;
        }

        /// <summary>
        /// With a name and a Target, the output is the start tag, the shared fields, CDRData, then
        /// the end tag; without a Target, the CDRData child is dropped.
        /// </summary>
        public override void WriteXml(XmlWriter xmlWriter, ItemOperation2 objectToBeWritten)
        {
            if (this.ElementName != null)
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);

            this.baseRequestWriter.WriteElement(xmlWriter, objectToBeWritten);

            // A null Target omits CDRData, which leaves only the shared request fields.
            if (objectToBeWritten.Target != null) {
                // Fixed name CDRData in the messages namespace, looked up on each write that has a
                // Target.
                this.callDataWriter = CallDataWriter.GetOrCreate("CDRData", "http://schemas.microsoft.com/exchange/services/2006/messages");
                this.callDataWriter.WriteXml(xmlWriter, objectToBeWritten.Target);
            }

            if (this.ElementName != null)
                xmlWriter.WriteEndElement();
        }

    }

    #endregion

    #region BinaryOperation
    
    /// <summary>Serializer of class BinaryOperation.</summary>
    internal class RecognitionSerializer : ElementWriter<BinaryOperation>
    {
        /// <summary>
        /// Fetched once at construction; its shared fields are written before RecognitionId and
        /// AudioData.
        /// </summary>
        private ExchangeElement2 baseRequestWriter;
        /// <summary>
        /// Filled lazily on the first write whose Source is set.
        /// </summary>
        private RecognitionIdWriter recognitionIdWriter = null;

        public RecognitionSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.baseRequestWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
        }

        /// <summary>
        /// Same registry pattern: the lookup happens first and a new instance is registered only on
        /// a miss.
        /// </summary>
        public static RecognitionSerializer Create(string elementName, string xmlNamespace)
        {
            RecognitionSerializer result = NamespacedObjectRegistry.FindObject<RecognitionSerializer>(xmlNamespace + "/" + elementName);
            if (result == null) {
                result = new RecognitionSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(result);
            }
            return result;
        }

        /// <summary>
        /// With Source set, the children are the shared fields, RecognitionId, then AudioData. With
        /// Source null, RecognitionId is dropped and AudioData follows the shared fields directly.
        /// </summary>
        public override void WriteXml(XmlWriter xmlWriter, BinaryOperation objectToBeWritten)
        {
            if (this.ElementName != null)
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);

            this.baseRequestWriter.WriteElement(xmlWriter, objectToBeWritten);

            // A null Source omits RecognitionId. AudioData is still written after it.
            if (objectToBeWritten.Source != null) {
                // Fixed name RecognitionId in the messages namespace; the writer is fetched only
                // when there is a Source to write.
                this.recognitionIdWriter = RecognitionIdWriter.GetOrCreate("RecognitionId", "http://schemas.microsoft.com/exchange/services/2006/messages");
                this.recognitionIdWriter.WriteXml(xmlWriter, objectToBeWritten.Source);
            }

            // Content is written as base64 text under AudioData.
            ValueWriter.WriteBase64Binary(xmlWriter, objectToBeWritten.Content, "AudioData", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);

            // Closes the element only if the opening check above wrote one.
            if (this.ElementName != null)
                xmlWriter.WriteEndElement();
        }

    }

    #endregion

    #region TextOperation
    
    /// <summary>Serializer of class TextOperation.</summary>
    internal class UserContextSerializer : ElementWriter<TextOperation>
    {
        /// <summary>
        /// Built with a null name, so the shared request fields appear inline before Culture.
        /// </summary>
        private ExchangeElement2 baseRequestWriter;

        public UserContextSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.baseRequestWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
        }

        /// <summary>
        /// Returns the registered serializer for the pair, constructing and registering one on the
        /// first call.
        /// </summary>
        public static UserContextSerializer Create(string elementName, string xmlNamespace)
        {
            UserContextSerializer result = NamespacedObjectRegistry.FindObject<UserContextSerializer>(xmlNamespace + "/" + elementName);
            if (result == null) {
                result = new UserContextSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(result);
            }
            return result;
        }

        /// <summary>
        /// All four strings are written on every call with no presence checks, so the element
        /// always carries Culture, TimeZone, UserObjectGuid and TenantGuid after the shared fields.
        /// </summary>
        public override void WriteXml(XmlWriter xmlWriter, TextOperation objectToBeWritten)
        {
            if (this.ElementName != null)
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);

            this.baseRequestWriter.WriteElement(xmlWriter, objectToBeWritten);

            // The four strings are written in this order after the shared request fields.
            ValueWriter.WriteString(xmlWriter, objectToBeWritten.Name, "Culture", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            // Type is written as TimeZone.
            ValueWriter.WriteString(xmlWriter, objectToBeWritten.Type, "TimeZone", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            // Value is written as UserObjectGuid.
            ValueWriter.WriteString(xmlWriter, objectToBeWritten.Value, "UserObjectGuid", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            // Format is written as TenantGuid, the last child.
            ValueWriter.WriteString(xmlWriter, objectToBeWritten.Format, "TenantGuid", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);

            if (this.ElementName != null)
                xmlWriter.WriteEndElement();
        }

    }

    #endregion

    #region PhotoOperation
    
    /// <summary>Serializer of class PhotoOperation.</summary>
    internal class EmailSizeSerializer : ElementWriter<PhotoOperation>
    {
        /// <summary>
        /// Fetched in the constructor and reused for every PhotoOperation this instance writes.
        /// </summary>
        private ExchangeElement2 baseRequestWriter;

        public EmailSizeSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.baseRequestWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
        }

        /// <summary>
        /// Registry lookup keyed by namespace, slash, element name; a hit skips construction
        /// entirely.
        /// </summary>
        public static EmailSizeSerializer Create(string elementName, string xmlNamespace)
        {
            EmailSizeSerializer result = NamespacedObjectRegistry.FindObject<EmailSizeSerializer>(xmlNamespace + "/" + elementName);
            if (result == null) {
                result = new EmailSizeSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(result);
            }
            return result;
        }

        /// <summary>
        /// The output is the shared request fields, then Email and SizeRequested, inside the
        /// optional wrapper element.
        /// </summary>
        public override void WriteXml(XmlWriter xmlWriter, PhotoOperation objectToBeWritten)
        {
            if (this.ElementName != null)
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);

            this.baseRequestWriter.WriteElement(xmlWriter, objectToBeWritten);

            // Email comes before SizeRequested, and both are always written.
            ValueWriter.WriteString(xmlWriter, objectToBeWritten.Email, "Email", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            // Size is an enum, written through WriteEnum after Email.
            ValueWriter.WriteEnum(xmlWriter, objectToBeWritten.Size, "SizeRequested", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);

            if (this.ElementName != null)
                xmlWriter.WriteEndElement();
        }

    }

    #endregion

    #region DefaultOperation
    
    /// <summary>Serializer of class DefaultOperation.</summary>
    internal class EmptyBaseSerializer : ElementWriter<DefaultOperation>
    {
        /// <summary>
        /// Only the shared request fields are written.
        /// </summary>
        private ExchangeElement2 baseRequestWriter;

        /// <summary>
        /// Construction sets up only this base writer; there is no other state.
        /// </summary>
        public EmptyBaseSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.baseRequestWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
        }

        /// <summary>
        /// Returns the shared instance for this pair, registering a new one the first time.
        /// </summary>
        public static EmptyBaseSerializer Create(string elementName, string xmlNamespace)
        {
            EmptyBaseSerializer result = NamespacedObjectRegistry.FindObject<EmptyBaseSerializer>(xmlNamespace + "/" + elementName);
            if (result == null) {
                result = new EmptyBaseSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(result);
            }
            return result;
        }

        /// <summary>
        /// With a name set, the result is the start tag, the shared fields and the end tag; with a
        /// null name, only the shared fields, written into the caller's element.
        /// </summary>
        public override void WriteXml(XmlWriter xmlWriter, DefaultOperation objectToBeWritten)
        {
            if (this.ElementName != null)
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);

            // The element's entire content comes from this call.
            this.baseRequestWriter.WriteElement(xmlWriter, objectToBeWritten);

            if (this.ElementName != null)
                xmlWriter.WriteEndElement();
        }

    }

    #endregion

    #region ToggleOperation
    
    /// <summary>Serializer of class ToggleOperation.</summary>
    internal class ImListMigrationSerializer : ElementWriter<ToggleOperation>
    {
        /// <summary>
        /// Fetched once in the constructor; its shared fields come before the migration flag.
        /// </summary>
        private ExchangeElement2 baseRequestWriter;

        public ImListMigrationSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.baseRequestWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
        }

        /// <summary>
        /// Same lookup-then-register pattern; the constructor runs only on a registry miss.
        /// </summary>
        public static ImListMigrationSerializer Create(string elementName, string xmlNamespace)
        {
            ImListMigrationSerializer result = NamespacedObjectRegistry.FindObject<ImListMigrationSerializer>(xmlNamespace + "/" + elementName);
            if (result == null) {
                result = new ImListMigrationSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(result);
            }
            return result;
        }

        /// <summary>
        /// The output is the shared request fields followed by a single ImListMigrationCompleted
        /// boolean taken from Enabled.
        /// </summary>
        public override void WriteXml(XmlWriter xmlWriter, ToggleOperation objectToBeWritten)
        {
            if (this.ElementName != null)
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);

            this.baseRequestWriter.WriteElement(xmlWriter, objectToBeWritten);

            // The flag is always written, including when it is false.
            ValueWriter.WriteBoolean(xmlWriter, objectToBeWritten.Enabled, "ImListMigrationCompleted", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);

            if (this.ElementName != null)
                xmlWriter.WriteEndElement();
        }

    }

    #endregion

    #region OwnedOperation
    
    /// <summary>Serializer of class OwnedOperation.</summary>
    internal class GroupRenameSerializer : ElementWriter<OwnedOperation>
    {
        /// <summary>
        /// Built with a null name so the shared request fields are written inline at the start of
        /// the element.
        /// </summary>
        private ExchangeElement2 baseRequestWriter;
        /// <summary>
        /// Starts null and is filled on the first write whose Owner is set; it uses the same
        /// ItemIdWriter type as the create request's ItemId, under a different name.
        /// </summary>
        private ItemIdWriter groupIdWriter = null;

        public GroupRenameSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.baseRequestWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
        }

        /// <summary>
        /// Registry lookup keyed by namespace, slash, element name; a miss builds and registers a
        /// new serializer.
        /// </summary>
        public static GroupRenameSerializer Create(string elementName, string xmlNamespace)
        {
            GroupRenameSerializer result = NamespacedObjectRegistry.FindObject<GroupRenameSerializer>(xmlNamespace + "/" + elementName);
            if (result == null) {
                result = new GroupRenameSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(result);
            }
            return result;
        }

        /// <summary>
        /// With Owner set, the children are the shared fields, GroupId, then NewDisplayName. With
        /// Owner null, only the shared fields and NewDisplayName appear.
        /// </summary>
        public override void WriteXml(XmlWriter xmlWriter, OwnedOperation objectToBeWritten)
        {
            if (this.ElementName != null)
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);

            this.baseRequestWriter.WriteElement(xmlWriter, objectToBeWritten);

            // A null Owner omits GroupId. NewDisplayName is still written.
            if (objectToBeWritten.Owner != null) {
                // Fixed name GroupId in the messages namespace, fetched by GetOrCreate on each
                // write that has an Owner.
                this.groupIdWriter = ItemIdWriter.GetOrCreate("GroupId", "http://schemas.microsoft.com/exchange/services/2006/messages");
                this.groupIdWriter.WriteXml(xmlWriter, objectToBeWritten.Owner);
            }

            // Label is written as NewDisplayName on every call, last in the element.
            ValueWriter.WriteString(xmlWriter, objectToBeWritten.Label, "NewDisplayName", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);

            if (this.ElementName != null)
                xmlWriter.WriteEndElement();
        }

    }

    #endregion

    #region OwnerCheckOperation
    
    /// <summary>Serializer of class OwnerCheckOperation.</summary>
    internal class GroupIdSerializer : ElementWriter<OwnerCheckOperation>
    {
        /// <summary>
        /// Fetched in the constructor; groupIdWriter below starts null and is filled only when an
        /// Owner is present.
        /// </summary>
        private ExchangeElement2 baseRequestWriter;
        private ItemIdWriter groupIdWriter = null;

        public GroupIdSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.baseRequestWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
        }

        /// <summary>
        /// Returns the shared instance for the pair, constructing and registering one on the first
        /// call.
        /// </summary>
        public static GroupIdSerializer Create(string elementName, string xmlNamespace)
        {
            GroupIdSerializer result = NamespacedObjectRegistry.FindObject<GroupIdSerializer>(xmlNamespace + "/" + elementName);
            if (result == null) {
                result = new GroupIdSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(result);
            }
            return result;
        }

        /// <summary>
        /// The output is the shared fields plus an optional GroupId; there are no other children.
        /// </summary>
        public override void WriteXml(XmlWriter xmlWriter, OwnerCheckOperation objectToBeWritten)
        {
            if (this.ElementName != null)
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);

            this.baseRequestWriter.WriteElement(xmlWriter, objectToBeWritten);

            // A null Owner leaves only the shared request fields.
            if (objectToBeWritten.Owner != null) {
                // Fixed name GroupId in the messages namespace, the same lookup the rename
                // serializer uses.
                this.groupIdWriter = ItemIdWriter.GetOrCreate("GroupId", "http://schemas.microsoft.com/exchange/services/2006/messages");
                this.groupIdWriter.WriteXml(xmlWriter, objectToBeWritten.Owner);
            }

            if (this.ElementName != null)
                xmlWriter.WriteEndElement();
        }

    }

    #endregion

    #region OwnerLookupOperation
    
    /// <summary>Serializer of class OwnerLookupOperation.</summary>
    internal class GroupIdReferenceSerializer : ElementWriter<OwnerLookupOperation>
    {
        /// <summary>
        /// Fetched once at construction with a null name; groupIdWriter below is filled lazily on
        /// the first write with an Owner.
        /// </summary>
        private ExchangeElement2 baseRequestWriter;
        private ItemIdWriter groupIdWriter = null;

        public GroupIdReferenceSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.baseRequestWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
        }

        /// <summary>
        /// Same registry pattern as every serializer in this file: look up by namespace, slash,
        /// element name, and register a new instance only on a miss.
        /// </summary>
        public static GroupIdReferenceSerializer Create(string elementName, string xmlNamespace)
        {
            GroupIdReferenceSerializer result = NamespacedObjectRegistry.FindObject<GroupIdReferenceSerializer>(xmlNamespace + "/" + elementName);
            if (result == null) {
                result = new GroupIdReferenceSerializer(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(result);
            }
            return result;
        }

        /// <summary>
        /// The layout matches the owner check serializer: the shared fields, then GroupId only when
        /// Owner is set.
        /// </summary>
        public override void WriteXml(XmlWriter xmlWriter, OwnerLookupOperation objectToBeWritten)
        {
            if (this.ElementName != null)
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);

            this.baseRequestWriter.WriteElement(xmlWriter, objectToBeWritten);

            // A null Owner leaves only the shared request fields.
            if (objectToBeWritten.Owner != null) {
                // Fetched under the fixed name GroupId in the messages namespace each time an
                // Owner is present.
                this.groupIdWriter = ItemIdWriter.GetOrCreate("GroupId", "http://schemas.microsoft.com/exchange/services/2006/messages");
                this.groupIdWriter.WriteXml(xmlWriter, objectToBeWritten.Owner);
            }

            // Matches the opening check, so a wrapper opened at the top is closed here and none is
            // closed when none was opened.
            if (this.ElementName != null)
                xmlWriter.WriteEndElement();
        }

    }

    #endregion
}
