/*
 * Writes the children of a CompositeFilter. It first emits the base expression content through
 * ExpressionWriter. It then walks Filters and hands each item to the writer picked by its exact
 * runtime type, each fetched from the registry under a fixed element name in the types namespace.
 * AndExpressionWriter uses it with a null element name, so nested And filters are written by
 * recursion through these two classes.
 */
using System.Xml;
using AlsaVia.Exchange;

namespace AlsaVia.Exchange
{
    class SearchExpressionListWriter : ElementSerializerBase
    {
        ExpressionWriter baseWriter;
        /// <summary>
        /// The per-type writer fields are overwritten each time a matching item is met and carry no
        /// state between items or calls. Recursive use of the same cached instance is therefore
        /// harmless, because each field is assigned right before its use.
        /// </summary>
        ExcludesWriter excludesWriter;
        IsNotEqualToWriter isNotEqualToWriter;
        IsLessThanOrEqualToWriter isLessThanOrEqualToWriter;
        IsEqualToWriter isEqualToWriter;
        IsGreaterThanWriter isGreaterThanWriter;
        NotExpressionWriter notWriter;
        OrWriter orWriter;
        ExpressionWriter expressionWriter;
        IsGreaterThanOrEqualToWriter isGreaterThanOrEqualToWriter;
        IsLessThanWriter isLessThanWriter;
        AndExpressionWriter andWriter;
        ContainsExpressionWriter containsWriter;
        ExistsWriter existsWriter;
        public SearchExpressionListWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            // baseWriter is registered under a null name and writes inline content.
            // expressionWriter is separate because it is registered under SearchExpression and
            // opens its own element.
            baseWriter = ExpressionWriter.GetOrCreate(null, xmlNamespace);
        }

        public static SearchExpressionListWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            SearchExpressionListWriter instance = NamespacedObjectRegistry.FindObject<SearchExpressionListWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new SearchExpressionListWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }
        
        
        /// <summary>
        /// Unlike the ElementWriter classes, this serializer is entered through WriteExpressions,
        /// which accepts any CompositeFilter.
        /// </summary>
        public void WriteExpressions(XmlWriter xmlWriter, CompositeFilter compositeFilter)
        {
            if (ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            baseWriter.WriteElement(xmlWriter, compositeFilter);
            // A null Filters collection and an empty one give the same output: only the base
            // content, plus the wrapper if ElementName is set.
            if (compositeFilter.Filters != null)
            {
                foreach (var item in compositeFilter.Filters)
                {
                    // Every branch tests exact type equality, so at most one writer runs per item.
                    // An item whose type is unlisted, or is only a subclass of a listed type, is
                    // skipped with no output and no error.
                    if (item.GetType() == typeof(ExistsFilter))
                    {
                        excludesWriter = ExcludesWriter.GetOrCreate("Excludes", "http://schemas.microsoft.com/exchange/services/2006/types");
                        excludesWriter.WriteXml(xmlWriter, (ExistsFilter)(object)item);
                    }
                    if (item.GetType() == typeof(ArchiveItemOperation))
                    {
                        isNotEqualToWriter = IsNotEqualToWriter.GetOrCreate("IsNotEqualTo", "http://schemas.microsoft.com/exchange/services/2006/types");
                        isNotEqualToWriter.WriteXml(xmlWriter, (ArchiveItemOperation)(object)item);
                    }
                    if (item.GetType() == typeof(UpdateItemOperation))
                    {
                        isLessThanOrEqualToWriter = IsLessThanOrEqualToWriter.GetOrCreate("IsLessThanOrEqualTo", "http://schemas.microsoft.com/exchange/services/2006/types");
                        isLessThanOrEqualToWriter.WriteXml(xmlWriter, (UpdateItemOperation)(object)item);
                    }
                    if (item.GetType() == typeof(CreateItemOperation))
                    {
                        isEqualToWriter = IsEqualToWriter.GetOrCreate("IsEqualTo", "http://schemas.microsoft.com/exchange/services/2006/types");
                        isEqualToWriter.WriteXml(xmlWriter, (CreateItemOperation)(object)item);
                    }
                    if (item.GetType() == typeof(CopyItemOperation))
                    {
                        isGreaterThanWriter = IsGreaterThanWriter.GetOrCreate("IsGreaterThan", "http://schemas.microsoft.com/exchange/services/2006/types");
                        isGreaterThanWriter.WriteXml(xmlWriter, (CopyItemOperation)(object)item);
                    }
                    if (item.GetType() == typeof(NotFilter))
                    {
                        notWriter = NotExpressionWriter.GetOrCreate("Not", "http://schemas.microsoft.com/exchange/services/2006/types");
                        notWriter.WriteXml(xmlWriter, (NotFilter)(object)item);
                    }
                    if (item.GetType() == typeof(GetItemResponse))
                    {
                        orWriter = OrWriter.GetOrCreate("Or", "http://schemas.microsoft.com/exchange/services/2006/types");
                        orWriter.WriteXml(xmlWriter, (GetItemResponse)(object)item);
                    }
                    // This branch matches only items whose runtime type is exactly FilterBase, not
                    // its derived types. Those items are written under a SearchExpression element.
                    if (item.GetType() == typeof(FilterBase))
                    {
                        expressionWriter = ExpressionWriter.GetOrCreate("SearchExpression", "http://schemas.microsoft.com/exchange/services/2006/types");
                        expressionWriter.WriteElement(xmlWriter, item);
                    }
                    if (item.GetType() == typeof(MoveItemOperation))
                    {
                        isGreaterThanOrEqualToWriter = IsGreaterThanOrEqualToWriter.GetOrCreate("IsGreaterThanOrEqualTo", "http://schemas.microsoft.com/exchange/services/2006/types");
                        isGreaterThanOrEqualToWriter.WriteXml(xmlWriter, (MoveItemOperation)(object)item);
                    }
                    if (item.GetType() == typeof(DeleteItemOperation))
                    {
                        isLessThanWriter = IsLessThanWriter.GetOrCreate("IsLessThan", "http://schemas.microsoft.com/exchange/services/2006/types");
                        isLessThanWriter.WriteXml(xmlWriter, (DeleteItemOperation)(object)item);
                    }
                    if (item.GetType() == typeof(AndFilter))
                    {
                        // A nested AndFilter recurses: AndExpressionWriter calls back into this
                        // list writer for its inner filters. A list holding an AndFilter then a
                        // ContainsFilter yields an And element followed by a Contains element, in
                        // list order.
                        andWriter = AndExpressionWriter.GetOrCreate("And", "http://schemas.microsoft.com/exchange/services/2006/types");
                        andWriter.WriteXml(xmlWriter, (AndFilter)(object)item);
                    }
                    if (item.GetType() == typeof(ContainsFilter))
                    {
                        containsWriter = ContainsExpressionWriter.GetOrCreate("Contains", "http://schemas.microsoft.com/exchange/services/2006/types");
                        containsWriter.WriteXml(xmlWriter, (ContainsFilter)(object)item);
                    }
                    if (item.GetType() == typeof(SingleItemRequest))
                    {
                        existsWriter = ExistsWriter.GetOrCreate("Exists", "http://schemas.microsoft.com/exchange/services/2006/types");
                        existsWriter.WriteXml(xmlWriter, (SingleItemRequest)(object)item);
                    }
                }
            }
            // The end element matches the start written only when ElementName is non-null.
            if (ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
