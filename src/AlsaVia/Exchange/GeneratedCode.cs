#pragma warning disable 1591

namespace AlsaVia.Exchange {
    using System.Xml.Serialization;
    using System.Xml;
    
    /// <summary>
    /// Writes a Not element. The wrapped filter's runtime type picks the child element, and only
    /// exact type matches count: a subclass of a listed type writes no child.
    /// </summary>
    internal class NotExpressionWriter : ElementWriter<NotFilter> {
        
        /// <summary>
        /// Nameless content writer, fetched once in the constructor under this writer's own
        /// namespace and then reused for every NotFilter this instance writes.
        /// </summary>
        private ExpressionWriter valueWriter_0;
        
        /// <summary>
        /// This field and the twelve below it are overwritten from the registry inside WriteXml
        /// right before each use, so none of them carries anything from one call to the next.
        /// </summary>
        private IsEqualToWriter isEqualToWriter_0;
        
        private OrWriter orWriter_0;
        
        /// <summary>
        /// Holds an ExpressionWriter, the same type as valueWriter_0, but fetched under the name
        /// "SearchExpression", so it opens its own element where valueWriter_0 does not.
        /// </summary>
        private ExpressionWriter searchExpressionWriter_0;
        
        private ContainsExpressionWriter containsWriter_0;
        
        private AndExpressionWriter andWriter_0;
        
        private IsGreaterThanWriter isGreaterThanWriter_0;
        
        /// <summary>
        /// This can end up holding this very instance: if this writer was registered as "Not" in
        /// the types namespace, the lookup inside WriteXml returns it.
        /// </summary>
        private NotExpressionWriter notWriter_0;
        
        private ExcludesWriter excludesWriter_0;
        
        private ExistsWriter existsWriter_0;
        
        private IsGreaterThanOrEqualToWriter isGreaterThanOrEqualToWriter_0;
        
        private IsLessThanWriter isLessThanWriter_0;
        
        private IsLessThanOrEqualToWriter isLessThanOrEqualToWriter_0;
        
        private IsNotEqualToWriter isNotEqualToWriter_0;
        
        /// <summary>
        /// The base-content writer is registered under a null element name, so it writes into the
        /// current element without opening one of its own.
        /// </summary>
        public NotExpressionWriter(string elementName_0, string xmlNamespace) : 
                base(elementName_0, xmlNamespace) {
            // The namespace passed in selects this writer, not the hard-coded types namespace, so
            // its cache key is xmlNamespace + "/". Only valueWriter_0 is fetched here; every child
            // writer waits until WriteXml.
            this.valueWriter_0 = ExpressionWriter.GetOrCreate(null, xmlNamespace);
        }
        
        /// <summary>
        /// Writers are cached under the key "namespace/elementName". For example, ("Not", ns) gives
        /// ns + "/Not". A null name gives ns + "/", which keeps nameless content writers apart from
        /// named ones.
        /// </summary>
        public static NotExpressionWriter GetOrCreate(string elementName_0, string xmlNamespace) {
            // The lookup comes first, so a second request with the same name and namespace reuses
            // the writer built by the first instead of constructing another.
            NotExpressionWriter ser = NamespacedObjectRegistry.FindObject<NotExpressionWriter>(xmlNamespace + "/" + elementName_0);
            if ((ser == null)) {
                // The writer is fully constructed before it is registered, so anything its
                // constructor asks the registry for cannot yet find this instance.
                ser = new NotExpressionWriter(elementName_0, xmlNamespace);
                // The key is not passed here. Later lookups hit only if the registry files the
                // writer under the same namespace/name string that FindObject was given.
                AlsaVia.Exchange.NamespacedObjectRegistry.RegisterObject(ser);
            }
            // Callers cannot tell a cached writer from a fresh one, so a writer has to behave the
            // same either way; its child fields are refilled on each write for that reason.
            return ser;
        }
        
        /// <summary>
        /// The start and end tags are both gated on ElementName, so a writer built with a null name
        /// emits only its children. The two checks must stay paired or the XML will be unbalanced.
        /// </summary>
        public override void WriteXml(XmlWriter xmlWriter_0, NotFilter value) {
            if ((this.ElementName != null)) {
                // The prefix comes from XmlNamespaceRegistry for this writer's own namespace,
                // while every child below is fetched with the hard-coded types namespace, so a Not
                // built for another namespace still writes its children in the types namespace.
                xmlWriter_0.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }

            // Base filter content is written before the child filter, because the schema order
            // puts it first.
            this.valueWriter_0.WriteElement(xmlWriter_0, value);
            // A null Filter writes an empty element. Any type not listed below is skipped without
            // an error.
            if ((value.Filter != null)) {
                // The data classes here are paired with element names by fixed mapping, not by
                // their own names (for example CreateItemOperation becomes IsEqualTo). Keep each
                // mapping in step with the type passed to the writer.
                if ((value.Filter.GetType() == typeof(CreateItemOperation))) {
                    // GetType returns one exact type, so at most one of these independent if
                    // blocks runs and their order has no effect on the output. For example, a
                    // NotFilter whose Filter is a ContainsFilter produces the start tag, the base
                    // content, one Contains element, then the end tag.
                    this.isEqualToWriter_0 = IsEqualToWriter.GetOrCreate("IsEqualTo", "http://schemas.microsoft.com/exchange/services/2006/types");
                    // The cast cannot throw, because this branch is entered only when the runtime
                    // type equals CreateItemOperation exactly.
                    this.isEqualToWriter_0.WriteXml(xmlWriter_0, ((CreateItemOperation)(value.Filter)));
                }
                
                if ((value.Filter.GetType() == typeof(GetItemResponse))) {
                    // Or is written from a GetItemResponse; OrWriter hands the whole object to a
                    // nameless list writer that emits the sub-expressions.
                    this.orWriter_0 = OrWriter.GetOrCreate("Or", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.orWriter_0.WriteXml(xmlWriter_0, ((GetItemResponse)(value.Filter)));
                }
                
                // Typeof equality matches only an exact FilterBase. Derived filters are caught by
                // their own branches.
                if ((value.Filter.GetType() == typeof(FilterBase))) {
                    // This branch calls WriteElement and passes the filter without a cast, unlike
                    // the other branches, which cast and call WriteXml.
                    this.searchExpressionWriter_0 = ExpressionWriter.GetOrCreate("SearchExpression", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.searchExpressionWriter_0.WriteElement(xmlWriter_0, value.Filter);
                }
                
                if ((value.Filter.GetType() == typeof(ContainsFilter))) {
                    // ContainsFilter is one of the few data types here whose name matches the
                    // element it becomes.
                    this.containsWriter_0 = ContainsExpressionWriter.GetOrCreate("Contains", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.containsWriter_0.WriteXml(xmlWriter_0, ((ContainsFilter)(value.Filter)));
                }
                
                if ((value.Filter.GetType() == typeof(AndFilter))) {
                    // AndExpressionWriter is fetched like every other branch, by element name in
                    // the types namespace, and receives the AndFilter after an exact type match.
                    this.andWriter_0 = AndExpressionWriter.GetOrCreate("And", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.andWriter_0.WriteXml(xmlWriter_0, ((AndFilter)(value.Filter)));
                }
                
                if ((value.Filter.GetType() == typeof(CopyItemOperation))) {
                    // CopyItemOperation becomes IsGreaterThan through a writer that passes it to
                    // the shared comparison body.
                    this.isGreaterThanWriter_0 = IsGreaterThanWriter.GetOrCreate("IsGreaterThan", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.isGreaterThanWriter_0.WriteXml(xmlWriter_0, ((CopyItemOperation)(value.Filter)));
                }
                
                // The recursion handles nested Not elements. The cache returns the same instance,
                // so the depth is bounded only by the filter tree.
                if ((value.Filter.GetType() == typeof(NotFilter))) {
                    // Fetching here instead of in the constructor keeps construction finite:
                    // GetOrCreate registers a writer only after its constructor returns, so a
                    // constructor that asked for "Not" would build another Not writer, which would
                    // ask again, without end.
                    this.notWriter_0 = NotExpressionWriter.GetOrCreate("Not", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.notWriter_0.WriteXml(xmlWriter_0, ((NotFilter)(value.Filter)));
                }
                
                // ExistsFilter is written as the Excludes element, not as Exists.
                if ((value.Filter.GetType() == typeof(ExistsFilter))) {
                    this.excludesWriter_0 = ExcludesWriter.GetOrCreate("Excludes", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.excludesWriter_0.WriteXml(xmlWriter_0, ((ExistsFilter)(value.Filter)));
                }
                
                if ((value.Filter.GetType() == typeof(SingleItemRequest))) {
                    // SingleItemRequest becomes Exists, whose only child is the property path held
                    // in its Item.
                    this.existsWriter_0 = ExistsWriter.GetOrCreate("Exists", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.existsWriter_0.WriteXml(xmlWriter_0, ((SingleItemRequest)(value.Filter)));
                }
                
                if ((value.Filter.GetType() == typeof(MoveItemOperation))) {
                    // MoveItemOperation becomes IsGreaterThanOrEqualTo and goes through the shared
                    // comparison body like the other comparisons.
                    this.isGreaterThanOrEqualToWriter_0 = IsGreaterThanOrEqualToWriter.GetOrCreate("IsGreaterThanOrEqualTo", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.isGreaterThanOrEqualToWriter_0.WriteXml(xmlWriter_0, ((MoveItemOperation)(value.Filter)));
                }
                
                if ((value.Filter.GetType() == typeof(DeleteItemOperation))) {
                    // DeleteItemOperation becomes IsLessThan.
                    this.isLessThanWriter_0 = IsLessThanWriter.GetOrCreate("IsLessThan", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.isLessThanWriter_0.WriteXml(xmlWriter_0, ((DeleteItemOperation)(value.Filter)));
                }
                
                if ((value.Filter.GetType() == typeof(UpdateItemOperation))) {
                    // UpdateItemOperation becomes IsLessThanOrEqualTo.
                    this.isLessThanOrEqualToWriter_0 = IsLessThanOrEqualToWriter.GetOrCreate("IsLessThanOrEqualTo", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.isLessThanOrEqualToWriter_0.WriteXml(xmlWriter_0, ((UpdateItemOperation)(value.Filter)));
                }
                
                if ((value.Filter.GetType() == typeof(ArchiveItemOperation))) {
                    // ArchiveItemOperation becomes IsNotEqualTo, the last of the six comparisons
                    // routed through ComparisonOperandWriter.
                    this.isNotEqualToWriter_0 = IsNotEqualToWriter.GetOrCreate("IsNotEqualTo", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.isNotEqualToWriter_0.WriteXml(xmlWriter_0, ((ArchiveItemOperation)(value.Filter)));
                }
                
            }

            if ((this.ElementName != null)) {
                // An exception thrown by any child writer above skips this end tag, so the element
                // stays open in the output.
                xmlWriter_0.WriteEndElement();
            }

        }
        
    }

    /// <summary>
    /// Writes an Excludes element: one property path, then an optional Bitmask.
    /// </summary>
    internal class ExcludesWriter : ElementWriter<ExistsFilter> {
        
        /// <summary>
        /// Writes what ExistsFilter inherits as a filter, inside the Excludes element and ahead of
        /// the path.
        /// </summary>
        private ExpressionWriter valueWriter_0;
        
        /// <summary>
        /// The three path writers are fetched with GetCached rather than GetOrCreate, and like the
        /// Not branches they are chosen per write.
        /// </summary>
        private DictionaryFieldUriSerializer indexedFieldURIWriter_0;
        
        private UnindexedFieldUriSerializer fieldURIWriter_0;
        
        private ExtendedFieldUriSerializer extendedFieldURIWriter_0;
        
        private BitmaskWriter bitmaskWriter_0;
        
        public ExcludesWriter(string elementName_0, string xmlNamespace) : 
                base(elementName_0, xmlNamespace) {
            // Same pattern as the Not writer: only the base-content writer is fetched at
            // construction, the rest on demand.
            this.valueWriter_0 = ExpressionWriter.GetOrCreate(null, xmlNamespace);
        }
        
        public static ExcludesWriter GetOrCreate(string elementName_0, string xmlNamespace) {
            // For ("Excludes", the types namespace) the key is that namespace followed by
            // "/Excludes"; a request with any other name gets an ExcludesWriter of its own.
            ExcludesWriter ser = NamespacedObjectRegistry.FindObject<ExcludesWriter>(xmlNamespace + "/" + elementName_0);
            if ((ser == null)) {
                ser = new ExcludesWriter(elementName_0, xmlNamespace);
                AlsaVia.Exchange.NamespacedObjectRegistry.RegisterObject(ser);
            }
            return ser;
        }
        
        public override void WriteXml(XmlWriter xmlWriter_0, ExistsFilter value) {
            if ((this.ElementName != null)) {
                xmlWriter_0.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }

            // The filter goes as-is to the base-content writer, which accepts it as its base
            // filter type, and this happens before either child so inherited content stays first.
            this.valueWriter_0.WriteElement(xmlWriter_0, value);
            // At most one path child is written, chosen by its exact type. An unknown path type
            // writes nothing.
            if ((value.Property != null)) {
                if ((value.Property.GetType() == typeof(DictionaryPropertyPath))) {
                    // Dictionary paths become IndexedFieldURI, plain paths FieldURI and extended
                    // ones ExtendedFieldURI; the same three mappings recur in the Exists,
                    // comparison and operand writers below.
                    this.indexedFieldURIWriter_0 = DictionaryFieldUriSerializer.GetCached("IndexedFieldURI", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.indexedFieldURIWriter_0.WriteXml(xmlWriter_0, ((DictionaryPropertyPath)(value.Property)));
                }
                
                if ((value.Property.GetType() == typeof(UnindexedFieldPropertyPath))) {
                    this.fieldURIWriter_0 = UnindexedFieldUriSerializer.GetCached("FieldURI", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.fieldURIWriter_0.WriteXml(xmlWriter_0, ((UnindexedFieldPropertyPath)(value.Property)));
                }
                
                if ((value.Property.GetType() == typeof(ExtendedPropertyPath))) {
                    this.extendedFieldURIWriter_0 = ExtendedFieldUriSerializer.GetCached("ExtendedFieldURI", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.extendedFieldURIWriter_0.WriteXml(xmlWriter_0, ((ExtendedPropertyPath)(value.Property)));
                }
                
            }

            // The Bitmask must follow the path element. Swapping these blocks changes the schema
            // order.
            if ((value.Constant != null)) {
                // Constant holds an ExistsValue, whose Value string ends up as the Value child
                // inside Bitmask. A null Constant leaves Excludes with only the path.
                this.bitmaskWriter_0 = BitmaskWriter.GetOrCreate("Bitmask", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.bitmaskWriter_0.WriteXml(xmlWriter_0, value.Constant);
            }

            if ((this.ElementName != null)) {
                xmlWriter_0.WriteEndElement();
            }

        }
        
    }

    /// <summary>
    /// Writes Bitmask with a single Value child taken from the value's Value string.
    /// </summary>
    internal class BitmaskWriter : ElementWriter<ExistsValue> {
        
        /// <summary>
        /// Has no child-writer fields, so construction does nothing beyond handing the name and
        /// namespace to the base constructor.
        /// </summary>
        public BitmaskWriter(string elementName_0, string xmlNamespace) : 
                base(elementName_0, xmlNamespace) {
        }
        
        public static BitmaskWriter GetOrCreate(string elementName_0, string xmlNamespace) {
            BitmaskWriter ser = NamespacedObjectRegistry.FindObject<BitmaskWriter>(xmlNamespace + "/" + elementName_0);
            if ((ser == null)) {
                ser = new BitmaskWriter(elementName_0, xmlNamespace);
                AlsaVia.Exchange.NamespacedObjectRegistry.RegisterObject(ser);
            }
            return ser;
        }
        
        public override void WriteXml(XmlWriter xmlWriter_0, ExistsValue value) {
            if ((this.ElementName != null)) {
                xmlWriter_0.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }

            // There is no null check on value.Value here; what a missing string produces is left
            // to ValueWriter. Unlike the filter writers, no inherited base content is written
            // first.
            ValueWriter.WriteStringElement(xmlWriter_0, value.Value, "Value", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            if ((this.ElementName != null)) {
                xmlWriter_0.WriteEndElement();
            }

        }
        
    }

    /// <summary>
    /// Writes an Exists element holding a single property path. SingleItemRequest is the data type
    /// it maps to.
    /// </summary>
    internal class ExistsWriter : ElementWriter<SingleItemRequest> {
        
        /// <summary>
        /// Base-content writer, used the same way as in the other filter writers.
        /// </summary>
        private ExpressionWriter valueWriter_0;
        
        private ExtendedFieldUriSerializer extendedFieldURIWriter_0;
        
        private UnindexedFieldUriSerializer fieldURIWriter_0;
        
        private DictionaryFieldUriSerializer indexedFieldURIWriter_0;
        
        public ExistsWriter(string elementName_0, string xmlNamespace) : 
                base(elementName_0, xmlNamespace) {
            this.valueWriter_0 = ExpressionWriter.GetOrCreate(null, xmlNamespace);
        }
        
        public static ExistsWriter GetOrCreate(string elementName_0, string xmlNamespace) {
            // For ("Exists", the types namespace) the key is that namespace followed by "/Exists".
            ExistsWriter ser = NamespacedObjectRegistry.FindObject<ExistsWriter>(xmlNamespace + "/" + elementName_0);
            if ((ser == null)) {
                ser = new ExistsWriter(elementName_0, xmlNamespace);
                AlsaVia.Exchange.NamespacedObjectRegistry.RegisterObject(ser);
            }
            return ser;
        }
        
        public override void WriteXml(XmlWriter xmlWriter_0, SingleItemRequest value) {
            if ((this.ElementName != null)) {
                xmlWriter_0.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }

            // Base content precedes the path child, matching the order used by Excludes.
            this.valueWriter_0.WriteElement(xmlWriter_0, value);
            if ((value.Item != null)) {
                // The branch order differs from ExcludesWriter, but only one exact type can match,
                // so a given path produces the same element either way. A null Item, or any other
                // path type, leaves Exists with only base content.
                if ((value.Item.GetType() == typeof(ExtendedPropertyPath))) {
                    this.extendedFieldURIWriter_0 = ExtendedFieldUriSerializer.GetCached("ExtendedFieldURI", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.extendedFieldURIWriter_0.WriteXml(xmlWriter_0, ((ExtendedPropertyPath)(value.Item)));
                }
                
                if ((value.Item.GetType() == typeof(UnindexedFieldPropertyPath))) {
                    this.fieldURIWriter_0 = UnindexedFieldUriSerializer.GetCached("FieldURI", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.fieldURIWriter_0.WriteXml(xmlWriter_0, ((UnindexedFieldPropertyPath)(value.Item)));
                }
                
                if ((value.Item.GetType() == typeof(DictionaryPropertyPath))) {
                    this.indexedFieldURIWriter_0 = DictionaryFieldUriSerializer.GetCached("IndexedFieldURI", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.indexedFieldURIWriter_0.WriteXml(xmlWriter_0, ((DictionaryPropertyPath)(value.Item)));
                }
                
            }

            if ((this.ElementName != null)) {
                xmlWriter_0.WriteEndElement();
            }

        }
        
    }

    /// <summary>
    /// Shared body for all six comparison elements. It writes base content, then the target path,
    /// then FieldURIOrConstant, in that order.
    /// </summary>
    internal class ComparisonOperandWriter : ElementSerializerBase {
        
        /// <summary>
        /// Base-content writer for the inherited part of every ItemOperation; one instance serves
        /// all comparison kinds that reach this writer.
        /// </summary>
        private ExpressionWriter valueWriter_0;
        
        private UnindexedFieldUriSerializer fieldURIWriter_0;
        
        private DictionaryFieldUriSerializer indexedFieldURIWriter_0;
        
        private ExtendedFieldUriSerializer extendedFieldURIWriter_0;
        
        private FieldURIOrConstantWriter fieldURIOrConstantWriter_0;
        
        /// <summary>
        /// Derives from ElementSerializerBase rather than ElementWriter&lt;T&gt;, so it has no
        /// WriteXml override; callers enter through WriteComparison with any ItemOperation.
        /// </summary>
        public ComparisonOperandWriter(string elementName_0, string xmlNamespace) : 
                base(elementName_0, xmlNamespace) {
            this.valueWriter_0 = ExpressionWriter.GetOrCreate(null, xmlNamespace);
        }
        
        public static ComparisonOperandWriter GetOrCreate(string elementName_0, string xmlNamespace) {
            // All six comparison writers request this with a null name, so each of them looks up
            // the same key, the namespace followed by "/".
            ComparisonOperandWriter ser = NamespacedObjectRegistry.FindObject<ComparisonOperandWriter>(xmlNamespace + "/" + elementName_0);
            if ((ser == null)) {
                ser = new ComparisonOperandWriter(elementName_0, xmlNamespace);
                AlsaVia.Exchange.NamespacedObjectRegistry.RegisterObject(ser);
            }
            return ser;
        }
        
        /// <summary>
        /// A null Target or Payload drops that child without an error. The server may reject a
        /// comparison that is missing an operand.
        /// </summary>
        public void WriteComparison(XmlWriter xmlWriter_0, ItemOperation value) {
            if ((this.ElementName != null)) {
                // Runs only when this writer was built with a name; built nameless, as the
                // comparison writers build it, its content goes straight into the comparison
                // element they opened.
                xmlWriter_0.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }

            // The ItemOperation goes to the base-content writer first, keeping inherited content
            // ahead of both operands.
            this.valueWriter_0.WriteElement(xmlWriter_0, value);
            if ((value.Target != null)) {
                // Target is the left-hand path. A Target of any type other than the three listed
                // writes nothing, with no error.
                if ((value.Target.GetType() == typeof(UnindexedFieldPropertyPath))) {
                    this.fieldURIWriter_0 = UnindexedFieldUriSerializer.GetCached("FieldURI", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.fieldURIWriter_0.WriteXml(xmlWriter_0, ((UnindexedFieldPropertyPath)(value.Target)));
                }
                
                if ((value.Target.GetType() == typeof(DictionaryPropertyPath))) {
                    this.indexedFieldURIWriter_0 = DictionaryFieldUriSerializer.GetCached("IndexedFieldURI", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.indexedFieldURIWriter_0.WriteXml(xmlWriter_0, ((DictionaryPropertyPath)(value.Target)));
                }
                
                if ((value.Target.GetType() == typeof(ExtendedPropertyPath))) {
                    this.extendedFieldURIWriter_0 = ExtendedFieldUriSerializer.GetCached("ExtendedFieldURI", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.extendedFieldURIWriter_0.WriteXml(xmlWriter_0, ((ExtendedPropertyPath)(value.Target)));
                }
                
            }

            if ((value.Payload != null)) {
                // Payload is a PayloadHolder; its Content then decides, inside FieldURIOrConstant,
                // whether a path or a Constant appears.
                this.fieldURIOrConstantWriter_0 = FieldURIOrConstantWriter.GetOrCreate("FieldURIOrConstant", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.fieldURIOrConstantWriter_0.WriteXml(xmlWriter_0, value.Payload);
            }

            if ((this.ElementName != null)) {
                xmlWriter_0.WriteEndElement();
            }

        }
        
    }

    /// <summary>
    /// This comparison writer and the five below it differ only in element name and data type. Each
    /// one delegates its body to the nameless ComparisonOperandWriter.
    /// </summary>
    internal class IsEqualToWriter : ElementWriter<CreateItemOperation> {
        
        /// <summary>
        /// Nameless shared body writer, fetched once in the constructor and used for every write.
        /// </summary>
        private ComparisonOperandWriter comparisonWriter_0;
        
        public IsEqualToWriter(string elementName_0, string xmlNamespace) : 
                base(elementName_0, xmlNamespace) {
            // The body writer can be fetched eagerly because it is a different class whose
            // constructor asks only for an ExpressionWriter, unlike the Not writer's children,
            // which include Not itself.
            this.comparisonWriter_0 = ComparisonOperandWriter.GetOrCreate(null, xmlNamespace);
        }
        
        public static IsEqualToWriter GetOrCreate(string elementName_0, string xmlNamespace) {
            IsEqualToWriter ser = NamespacedObjectRegistry.FindObject<IsEqualToWriter>(xmlNamespace + "/" + elementName_0);
            if ((ser == null)) {
                ser = new IsEqualToWriter(elementName_0, xmlNamespace);
                AlsaVia.Exchange.NamespacedObjectRegistry.RegisterObject(ser);
            }
            return ser;
        }
        
        public override void WriteXml(XmlWriter xmlWriter_0, CreateItemOperation value) {
            if ((this.ElementName != null)) {
                xmlWriter_0.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }

            // CreateItemOperation is accepted where ItemOperation is expected. For example, a
            // writer named "IsLessThan" given a DeleteItemOperation whose Target is an
            // UnindexedFieldPropertyPath and whose Payload.Content is a ContainsValue writes
            // IsLessThan, base content, FieldURI, then FieldURIOrConstant holding Constant, then
            // closes IsLessThan.
            this.comparisonWriter_0.WriteComparison(xmlWriter_0, value);
            if ((this.ElementName != null)) {
                xmlWriter_0.WriteEndElement();
            }

        }
        
    }

    /// <summary>
    /// Writes the right-hand operand: either a field path or a Constant, chosen by the exact type
    /// of Content.
    /// </summary>
    internal class FieldURIOrConstantWriter : ElementWriter<PayloadHolder> {
        
        /// <summary>
        /// Writes the base PropertyPath type under the name Path; used only when Content is exactly
        /// PropertyPath.
        /// </summary>
        private PathWriter pathWriter_0;
        
        private ExtendedFieldUriSerializer extendedFieldURIWriter_0;
        
        private DictionaryFieldUriSerializer indexedFieldURIWriter_0;
        
        private UnindexedFieldUriSerializer fieldURIWriter_0;
        
        private ConstantValueWriter constantWriter_0;
        
        /// <summary>
        /// Nothing is fetched here, and unlike the filter writers this class has no base-content
        /// writer at all.
        /// </summary>
        public FieldURIOrConstantWriter(string elementName_0, string xmlNamespace) : 
                base(elementName_0, xmlNamespace) {
        }
        
        public static FieldURIOrConstantWriter GetOrCreate(string elementName_0, string xmlNamespace) {
            FieldURIOrConstantWriter ser = NamespacedObjectRegistry.FindObject<FieldURIOrConstantWriter>(xmlNamespace + "/" + elementName_0);
            if ((ser == null)) {
                ser = new FieldURIOrConstantWriter(elementName_0, xmlNamespace);
                AlsaVia.Exchange.NamespacedObjectRegistry.RegisterObject(ser);
            }
            return ser;
        }
        
        public override void WriteXml(XmlWriter xmlWriter_0, PayloadHolder value) {
            if ((this.ElementName != null)) {
                xmlWriter_0.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }

            // A null Content leaves an empty FieldURIOrConstant element when the writer has a
            // name; a Content of any unlisted type does the same.
            if ((value.Content != null)) {
                // Exact match on PropertyPath. Its subclasses fall through to their own branches
                // below.
                if ((value.Content.GetType() == typeof(PropertyPath))) {
                    this.pathWriter_0 = PathWriter.GetOrCreate("Path", "http://schemas.microsoft.com/exchange/services/2006/types");
                    // This branch calls WriteElement, as the SearchExpression branch in the Not
                    // writer does, while the subclass branches call WriteXml.
                    this.pathWriter_0.WriteElement(xmlWriter_0, ((PropertyPath)(value.Content)));
                }
                
                if ((value.Content.GetType() == typeof(ExtendedPropertyPath))) {
                    this.extendedFieldURIWriter_0 = ExtendedFieldUriSerializer.GetCached("ExtendedFieldURI", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.extendedFieldURIWriter_0.WriteXml(xmlWriter_0, ((ExtendedPropertyPath)(value.Content)));
                }
                
                if ((value.Content.GetType() == typeof(DictionaryPropertyPath))) {
                    this.indexedFieldURIWriter_0 = DictionaryFieldUriSerializer.GetCached("IndexedFieldURI", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.indexedFieldURIWriter_0.WriteXml(xmlWriter_0, ((DictionaryPropertyPath)(value.Content)));
                }
                
                if ((value.Content.GetType() == typeof(UnindexedFieldPropertyPath))) {
                    this.fieldURIWriter_0 = UnindexedFieldUriSerializer.GetCached("FieldURI", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.fieldURIWriter_0.WriteXml(xmlWriter_0, ((UnindexedFieldPropertyPath)(value.Content)));
                }
                
                if ((value.Content.GetType() == typeof(ContainsValue))) {
                    // ContainsValue is the only non-path content accepted, and it is written as
                    // Constant.
                    this.constantWriter_0 = ConstantValueWriter.GetOrCreate("Constant", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.constantWriter_0.WriteXml(xmlWriter_0, ((ContainsValue)(value.Content)));
                }
                
            }

            if ((this.ElementName != null)) {
                xmlWriter_0.WriteEndElement();
            }

        }
        
    }

    /// <summary>
    /// Writes IsLessThanOrEqualTo for an UpdateItemOperation, placing the whole body, produced by
    /// the nameless ComparisonOperandWriter, between its own tags.
    /// </summary>
    internal class IsLessThanOrEqualToWriter : ElementWriter<UpdateItemOperation> {
        
        private ComparisonOperandWriter comparisonWriter_0;
        
        public IsLessThanOrEqualToWriter(string elementName_0, string xmlNamespace) : 
                base(elementName_0, xmlNamespace) {
            this.comparisonWriter_0 = ComparisonOperandWriter.GetOrCreate(null, xmlNamespace);
        }
        
        public static IsLessThanOrEqualToWriter GetOrCreate(string elementName_0, string xmlNamespace) {
            IsLessThanOrEqualToWriter ser = NamespacedObjectRegistry.FindObject<IsLessThanOrEqualToWriter>(xmlNamespace + "/" + elementName_0);
            if ((ser == null)) {
                ser = new IsLessThanOrEqualToWriter(elementName_0, xmlNamespace);
                AlsaVia.Exchange.NamespacedObjectRegistry.RegisterObject(ser);
            }
            return ser;
        }
        
        public override void WriteXml(XmlWriter xmlWriter_0, UpdateItemOperation value) {
            if ((this.ElementName != null)) {
                xmlWriter_0.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }

            // UpdateItemOperation is passed on as an ItemOperation, so a null Target or Payload
            // simply drops that operand from the element.
            this.comparisonWriter_0.WriteComparison(xmlWriter_0, value);
            if ((this.ElementName != null)) {
                xmlWriter_0.WriteEndElement();
            }

        }
        
    }

    /// <summary>
    /// Writes IsLessThan for a DeleteItemOperation; its shape is the same as the
    /// IsLessThanOrEqualTo writer, only the element name and data type differ.
    /// </summary>
    internal class IsLessThanWriter : ElementWriter<DeleteItemOperation> {
        
        private ComparisonOperandWriter comparisonWriter_0;
        
        public IsLessThanWriter(string elementName_0, string xmlNamespace) : 
                base(elementName_0, xmlNamespace) {
            this.comparisonWriter_0 = ComparisonOperandWriter.GetOrCreate(null, xmlNamespace);
        }
        
        public static IsLessThanWriter GetOrCreate(string elementName_0, string xmlNamespace) {
            IsLessThanWriter ser = NamespacedObjectRegistry.FindObject<IsLessThanWriter>(xmlNamespace + "/" + elementName_0);
            if ((ser == null)) {
                ser = new IsLessThanWriter(elementName_0, xmlNamespace);
                AlsaVia.Exchange.NamespacedObjectRegistry.RegisterObject(ser);
            }
            return ser;
        }
        
        public override void WriteXml(XmlWriter xmlWriter_0, DeleteItemOperation value) {
            if ((this.ElementName != null)) {
                xmlWriter_0.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }

            this.comparisonWriter_0.WriteComparison(xmlWriter_0, value);
            if ((this.ElementName != null)) {
                xmlWriter_0.WriteEndElement();
            }

        }
        
    }

    /// <summary>
    /// Writes IsGreaterThanOrEqualTo for a MoveItemOperation, delegating its body to the shared
    /// operand writer.
    /// </summary>
    internal class IsGreaterThanOrEqualToWriter : ElementWriter<MoveItemOperation> {
        
        private ComparisonOperandWriter comparisonWriter_0;
        
        public IsGreaterThanOrEqualToWriter(string elementName_0, string xmlNamespace) : 
                base(elementName_0, xmlNamespace) {
            this.comparisonWriter_0 = ComparisonOperandWriter.GetOrCreate(null, xmlNamespace);
        }
        
        public static IsGreaterThanOrEqualToWriter GetOrCreate(string elementName_0, string xmlNamespace) {
            IsGreaterThanOrEqualToWriter ser = NamespacedObjectRegistry.FindObject<IsGreaterThanOrEqualToWriter>(xmlNamespace + "/" + elementName_0);
            if ((ser == null)) {
                ser = new IsGreaterThanOrEqualToWriter(elementName_0, xmlNamespace);
                AlsaVia.Exchange.NamespacedObjectRegistry.RegisterObject(ser);
            }
            return ser;
        }
        
        public override void WriteXml(XmlWriter xmlWriter_0, MoveItemOperation value) {
            if ((this.ElementName != null)) {
                xmlWriter_0.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }

            this.comparisonWriter_0.WriteComparison(xmlWriter_0, value);
            if ((this.ElementName != null)) {
                xmlWriter_0.WriteEndElement();
            }

        }
        
    }

    /// <summary>
    /// Writes IsGreaterThan for a CopyItemOperation, delegating its body to the shared operand
    /// writer.
    /// </summary>
    internal class IsGreaterThanWriter : ElementWriter<CopyItemOperation> {
        
        private ComparisonOperandWriter comparisonWriter_0;
        
        public IsGreaterThanWriter(string elementName_0, string xmlNamespace) : 
                base(elementName_0, xmlNamespace) {
            this.comparisonWriter_0 = ComparisonOperandWriter.GetOrCreate(null, xmlNamespace);
        }
        
        public static IsGreaterThanWriter GetOrCreate(string elementName_0, string xmlNamespace) {
            IsGreaterThanWriter ser = NamespacedObjectRegistry.FindObject<IsGreaterThanWriter>(xmlNamespace + "/" + elementName_0);
            if ((ser == null)) {
                ser = new IsGreaterThanWriter(elementName_0, xmlNamespace);
                AlsaVia.Exchange.NamespacedObjectRegistry.RegisterObject(ser);
            }
            return ser;
        }
        
        public override void WriteXml(XmlWriter xmlWriter_0, CopyItemOperation value) {
            if ((this.ElementName != null)) {
                xmlWriter_0.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }

            this.comparisonWriter_0.WriteComparison(xmlWriter_0, value);
            if ((this.ElementName != null)) {
                xmlWriter_0.WriteEndElement();
            }

        }
        
    }

    /// <summary>
    /// Writes IsNotEqualTo for an ArchiveItemOperation, delegating its body to the shared operand
    /// writer.
    /// </summary>
    internal class IsNotEqualToWriter : ElementWriter<ArchiveItemOperation> {
        
        private ComparisonOperandWriter comparisonWriter_0;
        
        public IsNotEqualToWriter(string elementName_0, string xmlNamespace) : 
                base(elementName_0, xmlNamespace) {
            this.comparisonWriter_0 = ComparisonOperandWriter.GetOrCreate(null, xmlNamespace);
        }
        
        public static IsNotEqualToWriter GetOrCreate(string elementName_0, string xmlNamespace) {
            IsNotEqualToWriter ser = NamespacedObjectRegistry.FindObject<IsNotEqualToWriter>(xmlNamespace + "/" + elementName_0);
            if ((ser == null)) {
                ser = new IsNotEqualToWriter(elementName_0, xmlNamespace);
                AlsaVia.Exchange.NamespacedObjectRegistry.RegisterObject(ser);
            }
            return ser;
        }
        
        public override void WriteXml(XmlWriter xmlWriter_0, ArchiveItemOperation value) {
            if ((this.ElementName != null)) {
                xmlWriter_0.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }

            this.comparisonWriter_0.WriteComparison(xmlWriter_0, value);
            if ((this.ElementName != null)) {
                xmlWriter_0.WriteEndElement();
            }

        }
        
    }

    /// <summary>
    /// Writes Or by listing its sub-expressions through a nameless list writer.
    /// </summary>
    internal class OrWriter : ElementWriter<GetItemResponse> {
        
        /// <summary>
        /// Nameless list writer fetched in the constructor; it writes the sub-expressions straight
        /// into the Or element.
        /// </summary>
        private SearchExpressionListWriter listWriter_0;
        
        public OrWriter(string elementName_0, string xmlNamespace) : 
                base(elementName_0, xmlNamespace) {
            this.listWriter_0 = SearchExpressionListWriter.GetOrCreate(null, xmlNamespace);
        }
        
        public static OrWriter GetOrCreate(string elementName_0, string xmlNamespace) {
            OrWriter ser = NamespacedObjectRegistry.FindObject<OrWriter>(xmlNamespace + "/" + elementName_0);
            if ((ser == null)) {
                ser = new OrWriter(elementName_0, xmlNamespace);
                AlsaVia.Exchange.NamespacedObjectRegistry.RegisterObject(ser);
            }
            return ser;
        }
        
        public override void WriteXml(XmlWriter xmlWriter_0, GetItemResponse value) {
            if ((this.ElementName != null)) {
                xmlWriter_0.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }

            // The entire GetItemResponse is handed over; which of its members become
            // sub-expressions is decided by WriteExpressions.
            this.listWriter_0.WriteExpressions(xmlWriter_0, value);
            if ((this.ElementName != null)) {
                xmlWriter_0.WriteEndElement();
            }

        }
        
    }

    /// <summary>
    /// Writes a container holding one FolderId, and only when Message is non-null.
    /// </summary>
    internal class FolderIdContainerWriter : ElementWriter<ItemHolder> {
        
        /// <summary>
        /// Reassigned on each write that has a Message, and otherwise left as it was.
        /// </summary>
        private ItemIdentitySerializer folderIdWriter_0;
        
        public FolderIdContainerWriter(string elementName_0, string xmlNamespace) : 
                base(elementName_0, xmlNamespace) {
        }
        
        public static FolderIdContainerWriter GetOrCreate(string elementName_0, string xmlNamespace) {
            // For ("ParentFolderId", the types namespace), say, the key would be that namespace
            // followed by "/ParentFolderId"; each name gets its own container writer.
            FolderIdContainerWriter ser = NamespacedObjectRegistry.FindObject<FolderIdContainerWriter>(xmlNamespace + "/" + elementName_0);
            if ((ser == null)) {
                ser = new FolderIdContainerWriter(elementName_0, xmlNamespace);
                AlsaVia.Exchange.NamespacedObjectRegistry.RegisterObject(ser);
            }
            return ser;
        }
        
        public override void WriteXml(XmlWriter xmlWriter_0, ItemHolder value) {
            if ((this.ElementName != null)) {
                xmlWriter_0.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }

            // A null Message gives an empty container element, or nothing at all when this writer
            // is nameless.
            if ((value.Message != null)) {
                // The Message is written under the name FolderId in the types namespace, whatever
                // namespace the container itself uses.
                this.folderIdWriter_0 = ItemIdentitySerializer.GetOrCreate("FolderId", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.folderIdWriter_0.WriteXml(xmlWriter_0, value.Message);
            }

            if ((this.ElementName != null)) {
                xmlWriter_0.WriteEndElement();
            }

        }
        
    }

    /// <summary>
    /// Writes a streaming events response. The inherited response content comes first, then an
    /// optional Notification in the messages namespace.
    /// </summary>
    internal class StreamingEventsResponseWriter : ElementWriter<SearchRequest> {
        
        /// <summary>
        /// Nameless writer for the response content that SearchRequest inherits, fetched once here
        /// with this writer's namespace.
        /// </summary>
        private ResponseMessageSerializer2 baseNotificationEventWriter_0;
        
        private NotificationWriter notificationWriter_0;
        
        public StreamingEventsResponseWriter(string elementName_0, string xmlNamespace) : 
                base(elementName_0, xmlNamespace) {
            this.baseNotificationEventWriter_0 = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
        }
        
        public static StreamingEventsResponseWriter GetOrCreate(string elementName_0, string xmlNamespace) {
            StreamingEventsResponseWriter ser = NamespacedObjectRegistry.FindObject<StreamingEventsResponseWriter>(xmlNamespace + "/" + elementName_0);
            if ((ser == null)) {
                ser = new StreamingEventsResponseWriter(elementName_0, xmlNamespace);
                AlsaVia.Exchange.NamespacedObjectRegistry.RegisterObject(ser);
            }
            return ser;
        }
        
        public override void WriteXml(XmlWriter xmlWriter_0, SearchRequest value) {
            if ((this.ElementName != null)) {
                xmlWriter_0.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }

            // WriteContent, not WriteXml, writes the inherited part, and it runs before
            // Notification so that content stays first.
            this.baseNotificationEventWriter_0.WriteContent(xmlWriter_0, value);
            if ((value.Expression != null)) {
                // Notification sits in the messages namespace while its own children use the types
                // namespace; each start tag takes its prefix from XmlNamespaceRegistry for its own
                // namespace.
                this.notificationWriter_0 = NotificationWriter.GetOrCreate("Notification", "http://schemas.microsoft.com/exchange/services/2006/messages");
                this.notificationWriter_0.WriteXml(xmlWriter_0, value.Expression);
            }

            if ((this.ElementName != null)) {
                xmlWriter_0.WriteEndElement();
            }

        }
        
    }

    /// <summary>
    /// Writes Notification: SubscriptionId, PreviousWatermark, an optional MoreEvents, then one
    /// event element per child.
    /// </summary>
    internal class NotificationWriter : ElementWriter<ExpressionNode> {
        
        /// <summary>
        /// Serves both CopiedEvent and MovedEvent; each of those cases refetches it under its own
        /// element name before use.
        /// </summary>
        private MovedItemSerializer copiedEventWriter_0;
        
        /// <summary>
        /// Reused by four event kinds, so it holds whichever of their writers was fetched last.
        /// </summary>
        private ItemChangeSerializer createdEventWriter_0;
        
        /// <summary>
        /// Filled only when a StatusEvent child is written.
        /// </summary>
        private StatusEventWriter statusEventWriter_0;
        
        /// <summary>
        /// Filled only when a ModifiedEvent child is written.
        /// </summary>
        private FolderChangeSerializer modifiedEventWriter_0;
        
        /// <summary>
        /// Nothing is fetched at construction; every event writer is chosen per child during
        /// WriteXml.
        /// </summary>
        public NotificationWriter(string elementName_0, string xmlNamespace) : 
                base(elementName_0, xmlNamespace) {
        }
        
        public static NotificationWriter GetOrCreate(string elementName_0, string xmlNamespace) {
            NotificationWriter ser = NamespacedObjectRegistry.FindObject<NotificationWriter>(xmlNamespace + "/" + elementName_0);
            if ((ser == null)) {
                ser = new NotificationWriter(elementName_0, xmlNamespace);
                AlsaVia.Exchange.NamespacedObjectRegistry.RegisterObject(ser);
            }
            return ser;
        }
        
        public override void WriteXml(XmlWriter xmlWriter_0, ExpressionNode value) {
            if ((this.ElementName != null)) {
                xmlWriter_0.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }

            // SubscriptionId comes from Name and PreviousWatermark from Value, and both are
            // written before MoreEvents and before any event.
            ValueWriter.WriteStringElement(xmlWriter_0, value.Name, "SubscriptionId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteStringElement(xmlWriter_0, value.Value, "PreviousWatermark", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // MoreEvents is written only when IsCaseSensitive is set, and its value comes from
            // IsNegated.
            if (value.IsCaseSensitive) {
                // For example, IsCaseSensitive true with IsNegated false writes MoreEvents as
                // false; with IsCaseSensitive false the element is absent whatever IsNegated
                // holds.
                ValueWriter.WriteBooleanElement(xmlWriter_0, value.IsNegated, "MoreEvents", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }

            // A null Children writes no events and skips the length check, so ChildKinds is not
            // read at all in that case.
            if ((value.Children != null)) {
                // Children and ChildKinds are parallel arrays. ChildKinds[i] names the element for
                // Children[i], so their lengths must match.
                if ((value.Children.Length != value.ChildKinds.Length)) {
                    // This throws after SubscriptionId, PreviousWatermark and MoreEvents are
                    // already written; with two children and three kinds, neither event is
                    // written. When Children is non-null, ChildKinds must be non-null too, or
                    // reading its Length fails.
                    throw new System.InvalidOperationException("Element and its metadata element have different lengths.");
                }

                // Each kind also requires a specific runtime type. A mismatch throws after the
                // earlier events are already written, leaving the output partial.
                for (int i = 0; (i < value.Children.Length); i = (i + 1)) {
                    // A kind with no case here skips its child without writing anything.
                    switch (value.ChildKinds[i]) {
                            case ItemsChoiceType.CopiedEvent:
                                // The is test accepts subclasses of ExtendedExpressionPart, unlike
                                // the exact GetType checks in the filter writers, and it is false
                                // for null, so a null child throws here as a mismatch.
                                if ((value.Children[i] is ExtendedExpressionPart)) {
                                    this.copiedEventWriter_0 = MovedItemSerializer.GetOrCreate("CopiedEvent", "http://schemas.microsoft.com/exchange/services/2006/types");
                                    this.copiedEventWriter_0.WriteXml(xmlWriter_0, ((ExtendedExpressionPart)(value.Children[i])));
                                    // continue moves on to the next child of the for loop; every
                                    // case ends in continue or throw, so no case falls through
                                    // into the next.
                                    continue;
                                }
                                else {
                                    throw new System.InvalidOperationException("Element name does not match its type.");
                                }
                            case ItemsChoiceType.CreatedEvent:
                                // Events are written in array order. For example, children [a
                                // TypedExpressionPart, an ExtendedExpressionPart] with kinds
                                // [CreatedEvent, MovedEvent] write CreatedEvent and then
                                // MovedEvent.
                                if ((value.Children[i] is TypedExpressionPart)) {
                                    this.createdEventWriter_0 = ItemChangeSerializer.GetOrCreate("CreatedEvent", "http://schemas.microsoft.com/exchange/services/2006/types");
                                    this.createdEventWriter_0.WriteXml(xmlWriter_0, ((TypedExpressionPart)(value.Children[i])));
                                    continue;
                                }
                                else {
                                    throw new System.InvalidOperationException("Element name does not match its type.");
                                }
                            // One ItemChangeSerializer type serves Created, Deleted,
                            // FreeBusyChanged and NewMail, each cached under its own element name.
                            case ItemsChoiceType.DeletedEvent:
                                if ((value.Children[i] is TypedExpressionPart)) {
                                    // Same writer type as CreatedEvent but fetched under
                                    // "DeletedEvent", so the registry key differs and the instance
                                    // may differ from the one the previous case used.
                                    this.createdEventWriter_0 = ItemChangeSerializer.GetOrCreate("DeletedEvent", "http://schemas.microsoft.com/exchange/services/2006/types");
                                    this.createdEventWriter_0.WriteXml(xmlWriter_0, ((TypedExpressionPart)(value.Children[i])));
                                    continue;
                                }
                                else {
                                    throw new System.InvalidOperationException("Element name does not match its type.");
                                }
                            case ItemsChoiceType.FreeBusyChangedEvent:
                                if ((value.Children[i] is TypedExpressionPart)) {
                                    this.createdEventWriter_0 = ItemChangeSerializer.GetOrCreate("FreeBusyChangedEvent", "http://schemas.microsoft.com/exchange/services/2006/types");
                                    this.createdEventWriter_0.WriteXml(xmlWriter_0, ((TypedExpressionPart)(value.Children[i])));
                                    continue;
                                }
                                else {
                                    throw new System.InvalidOperationException("Element name does not match its type.");
                                }
                            case ItemsChoiceType.ModifiedEvent:
                                if ((value.Children[i] is CountedExpressionPart)) {
                                    // ModifiedEvent is the only kind that requires a
                                    // CountedExpressionPart and uses FolderChangeSerializer.
                                    this.modifiedEventWriter_0 = FolderChangeSerializer.GetOrCreate("ModifiedEvent", "http://schemas.microsoft.com/exchange/services/2006/types");
                                    this.modifiedEventWriter_0.WriteXml(xmlWriter_0, ((CountedExpressionPart)(value.Children[i])));
                                    continue;
                                }
                                else {
                                    throw new System.InvalidOperationException("Element name does not match its type.");
                                }
                            // Copied and Moved share MovedItemSerializer and differ only by
                            // element name.
                            case ItemsChoiceType.MovedEvent:
                                if ((value.Children[i] is ExtendedExpressionPart)) {
                                    this.copiedEventWriter_0 = MovedItemSerializer.GetOrCreate("MovedEvent", "http://schemas.microsoft.com/exchange/services/2006/types");
                                    this.copiedEventWriter_0.WriteXml(xmlWriter_0, ((ExtendedExpressionPart)(value.Children[i])));
                                    continue;
                                }
                                else {
                                    throw new System.InvalidOperationException("Element name does not match its type.");
                                }
                            case ItemsChoiceType.NewMailEvent:
                                if ((value.Children[i] is TypedExpressionPart)) {
                                    this.createdEventWriter_0 = ItemChangeSerializer.GetOrCreate("NewMailEvent", "http://schemas.microsoft.com/exchange/services/2006/types");
                                    this.createdEventWriter_0.WriteXml(xmlWriter_0, ((TypedExpressionPart)(value.Children[i])));
                                    continue;
                                }
                                else {
                                    throw new System.InvalidOperationException("Element name does not match its type.");
                                }
                            case ItemsChoiceType.StatusEvent:
                                // StatusEvent accepts any non-null part. A null part throws the
                                // same message as a type mismatch.
                                if ((value.Children[i] != null)) {
                                    // The part is passed as a plain ExpressionPart;
                                    // StatusEventWriter reads only its Text.
                                    this.statusEventWriter_0 = StatusEventWriter.GetOrCreate("StatusEvent", "http://schemas.microsoft.com/exchange/services/2006/types");
                                    this.statusEventWriter_0.WriteXml(xmlWriter_0, value.Children[i]);
                                    continue;
                                }
                                else {
                                    throw new System.InvalidOperationException("Element name does not match its type.");
                                }
                    }
                }

            }

            // An exception thrown from the loop skips this end tag, leaving Notification open in
            // the output.
            if ((this.ElementName != null)) {
                xmlWriter_0.WriteEndElement();
            }

        }
        
    }

    /// <summary>
    /// Writes StatusEvent, whose only child is Watermark.
    /// </summary>
    internal class StatusEventWriter : ElementWriter<ExpressionPart> {
        
        /// <summary>
        /// Has no child writers, so nothing is fetched at construction.
        /// </summary>
        public StatusEventWriter(string elementName_0, string xmlNamespace) : 
                base(elementName_0, xmlNamespace) {
        }
        
        public static StatusEventWriter GetOrCreate(string elementName_0, string xmlNamespace) {
            // Reached from NotificationWriter with the name "StatusEvent" in the types namespace,
            // so that is the key it is cached under there.
            StatusEventWriter ser = NamespacedObjectRegistry.FindObject<StatusEventWriter>(xmlNamespace + "/" + elementName_0);
            if ((ser == null)) {
                ser = new StatusEventWriter(elementName_0, xmlNamespace);
                AlsaVia.Exchange.NamespacedObjectRegistry.RegisterObject(ser);
            }
            return ser;
        }
        
        public override void WriteXml(XmlWriter xmlWriter_0, ExpressionPart value) {
            if ((this.ElementName != null)) {
                xmlWriter_0.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }

            // Text becomes Watermark, and no base or other content is written around it.
            ValueWriter.WriteStringElement(xmlWriter_0, value.Text, "Watermark", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if ((this.ElementName != null)) {
                xmlWriter_0.WriteEndElement();
            }

        }
        
    }
}
#pragma warning restore 1591
