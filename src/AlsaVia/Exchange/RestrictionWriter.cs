/*
 * Writes a restriction as an optional wrapper element holding one search expression, chosen by the
 * filter's runtime type. GetOrCreate keeps one writer per namespace and element name in the shared
 * registry. Each WriteXml call fetches the matching child writer from that registry by its fixed
 * element name and passes it the filter, cast to its concrete type. The thirteen type checks are
 * separate ifs, but a value has one runtime type, so at most one of them matches per call. With a
 * null element name the wrapper tags are skipped and the expression goes straight into the
 * caller's open element.
 */
using System.Xml;
using AlsaVia.Exchange;

namespace AlsaVia.Exchange
{
    /// <summary>
    /// Picks the writer for a restriction filter by its exact runtime type and writes that
    /// expression inside the Restriction element.
    /// </summary>
    class RestrictionWriter : ElementWriter<RestrictionHolder>
    {
        /// <summary>
        /// Each field is set only when its case matches and is fetched again on every such call, so
        /// it holds just the last writer used for that type and stays null until then.
        /// </summary>
        OrWriter orWriter;
        IsEqualToWriter isEqualToWriter;
        NotExpressionWriter notWriter;
        IsGreaterThanWriter isGreaterThanWriter;
        ExpressionWriter expressionWriter;
        IsGreaterThanOrEqualToWriter isGreaterThanOrEqualToWriter;
        IsNotEqualToWriter isNotEqualToWriter;
        AndExpressionWriter andWriter;
        ContainsExpressionWriter containsWriter;
        ExcludesWriter excludesWriter;
        ExistsWriter existsWriter;
        IsLessThanWriter isLessThanWriter;
        IsLessThanOrEqualToWriter isLessThanOrEqualToWriter;
        public RestrictionWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
        }

        /// <summary>
        /// The lookup key is namespace, slash, element name; for example namespace "ns" with name
        /// "Restriction" gives "ns/Restriction", and a null name gives "ns/".
        /// </summary>
        public static RestrictionWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            RestrictionWriter instance = NamespacedObjectRegistry.FindObject<RestrictionWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new RestrictionWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }
        
        /// <summary>
        /// The restriction itself must not be null, since its Filter is read without a check; the
        /// output is the start tag, at most one expression, then the end tag.
        /// </summary>
        public override void WriteXml(XmlWriter xmlWriter, RestrictionHolder restriction)
        {
            if (ElementName != null)
            {
                // The prefix comes from the namespace registry, so every writer using this
                // namespace shares the same prefix.
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // A null Filter still writes the Restriction element, only without content.
            if (restriction.Filter != null)
            {
                // These checks use exact type equality, so a subclass of a listed type matches
                // none of them and writes nothing.
                if (restriction.Filter.GetType() == typeof(GetItemResponse))
                {
                    // A GetItemResponse filter goes out as an Or element.
                    orWriter = OrWriter.GetOrCreate("Or", "http://schemas.microsoft.com/exchange/services/2006/types");
                    // The cast goes through object so it compiles whatever Filter's declared type
                    // is; the exact type check above means it cannot fail at run time.
                    orWriter.WriteXml(xmlWriter, (GetItemResponse)(object)restriction.Filter);
                }
                if (restriction.Filter.GetType() == typeof(CreateItemOperation))
                {
                    // A CreateItemOperation filter goes out as IsEqualTo.
                    isEqualToWriter = IsEqualToWriter.GetOrCreate("IsEqualTo", "http://schemas.microsoft.com/exchange/services/2006/types");
                    isEqualToWriter.WriteXml(xmlWriter, (CreateItemOperation)(object)restriction.Filter);
                }
                if (restriction.Filter.GetType() == typeof(NotFilter))
                {
                    notWriter = NotExpressionWriter.GetOrCreate("Not", "http://schemas.microsoft.com/exchange/services/2006/types");
                    notWriter.WriteXml(xmlWriter, (NotFilter)(object)restriction.Filter);
                }
                if (restriction.Filter.GetType() == typeof(CopyItemOperation))
                {
                    // A CopyItemOperation filter goes out as IsGreaterThan.
                    isGreaterThanWriter = IsGreaterThanWriter.GetOrCreate("IsGreaterThan", "http://schemas.microsoft.com/exchange/services/2006/types");
                    isGreaterThanWriter.WriteXml(xmlWriter, (CopyItemOperation)(object)restriction.Filter);
                }
                // A plain FilterBase writes its base content only, and no element of its own.
                if (restriction.Filter.GetType() == typeof(FilterBase))
                {
                    expressionWriter = ExpressionWriter.GetOrCreate("SearchExpression", "http://schemas.microsoft.com/exchange/services/2006/types");
                    // Unlike the other cases, this uses WriteElement and passes the filter without
                    // a cast.
                    expressionWriter.WriteElement(xmlWriter, restriction.Filter);
                }
                if (restriction.Filter.GetType() == typeof(MoveItemOperation))
                {
                    // A MoveItemOperation filter goes out as IsGreaterThanOrEqualTo.
                    isGreaterThanOrEqualToWriter = IsGreaterThanOrEqualToWriter.GetOrCreate("IsGreaterThanOrEqualTo", "http://schemas.microsoft.com/exchange/services/2006/types");
                    isGreaterThanOrEqualToWriter.WriteXml(xmlWriter, (MoveItemOperation)(object)restriction.Filter);
                }
                if (restriction.Filter.GetType() == typeof(ArchiveItemOperation))
                {
                    // An ArchiveItemOperation filter goes out as IsNotEqualTo.
                    isNotEqualToWriter = IsNotEqualToWriter.GetOrCreate("IsNotEqualTo", "http://schemas.microsoft.com/exchange/services/2006/types");
                    isNotEqualToWriter.WriteXml(xmlWriter, (ArchiveItemOperation)(object)restriction.Filter);
                }
                if (restriction.Filter.GetType() == typeof(AndFilter))
                {
                    andWriter = AndExpressionWriter.GetOrCreate("And", "http://schemas.microsoft.com/exchange/services/2006/types");
                    andWriter.WriteXml(xmlWriter, (AndFilter)(object)restriction.Filter);
                }
                if (restriction.Filter.GetType() == typeof(ContainsFilter))
                {
                    containsWriter = ContainsExpressionWriter.GetOrCreate("Contains", "http://schemas.microsoft.com/exchange/services/2006/types");
                    // The Contains writer adds base content, then the mode and comparison when
                    // set, then the property path and Constant.
                    containsWriter.WriteXml(xmlWriter, (ContainsFilter)(object)restriction.Filter);
                }
                // An ExistsFilter is written under the element name "Excludes".
                if (restriction.Filter.GetType() == typeof(ExistsFilter))
                {
                    excludesWriter = ExcludesWriter.GetOrCreate("Excludes", "http://schemas.microsoft.com/exchange/services/2006/types");
                    excludesWriter.WriteXml(xmlWriter, (ExistsFilter)(object)restriction.Filter);
                }
                // A SingleItemRequest is written under the element name "Exists".
                if (restriction.Filter.GetType() == typeof(SingleItemRequest))
                {
                    existsWriter = ExistsWriter.GetOrCreate("Exists", "http://schemas.microsoft.com/exchange/services/2006/types");
                    existsWriter.WriteXml(xmlWriter, (SingleItemRequest)(object)restriction.Filter);
                }
                // A DeleteItemOperation is written under the element name "IsLessThan".
                if (restriction.Filter.GetType() == typeof(DeleteItemOperation))
                {
                    isLessThanWriter = IsLessThanWriter.GetOrCreate("IsLessThan", "http://schemas.microsoft.com/exchange/services/2006/types");
                    isLessThanWriter.WriteXml(xmlWriter, (DeleteItemOperation)(object)restriction.Filter);
                }
                // An UpdateItemOperation is written under the element name "IsLessThanOrEqualTo".
                if (restriction.Filter.GetType() == typeof(UpdateItemOperation))
                {
                    isLessThanOrEqualToWriter = IsLessThanOrEqualToWriter.GetOrCreate("IsLessThanOrEqualTo", "http://schemas.microsoft.com/exchange/services/2006/types");
                    isLessThanOrEqualToWriter.WriteXml(xmlWriter, (UpdateItemOperation)(object)restriction.Filter);
                }
            }
            // The end tag is written under the same null check as the start tag, so the two stay
            // balanced whether or not a wrapper was opened.
            if (ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
