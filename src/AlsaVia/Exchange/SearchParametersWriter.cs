/*
 * Writes a SearchFolderCriteria as a SearchParameters body in three parts. The Traversal enum
 * comes first when flagged as set, then a Restriction element when one is present. Last comes a
 * BaseFolderIds list whose entries are written by the serializer matching each scope's exact
 * runtime type.
 */
using System.Xml;
using AlsaVia.Exchange;

namespace AlsaVia.Exchange
{
    class SearchParametersWriter : ElementWriter<SearchFolderCriteria>
    {
        RestrictionWriter restrictionWriter;
        DistinguishedFolderIdSerializer distinguishedFolderIdSerializer;
        ItemIdentitySerializer itemIdentitySerializer;
        public SearchParametersWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
        }

        public static SearchParametersWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            SearchParametersWriter instance = NamespacedObjectRegistry.FindObject<SearchParametersWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new SearchParametersWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }
        
        public override void WriteXml(XmlWriter xmlWriter, SearchFolderCriteria criteria)
        {
            if (ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            if (criteria.IsTraversalSet)
            {
                ValueWriter.WriteEnum(xmlWriter, criteria.Traversal, "Traversal", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            }
            // A null Restriction writes no Restriction element. The cached RestrictionWriter is
            // fetched only when one exists.
            if (criteria.Restriction != null)
            {
                restrictionWriter = RestrictionWriter.GetOrCreate("Restriction", "http://schemas.microsoft.com/exchange/services/2006/types");
                restrictionWriter.WriteXml(xmlWriter, criteria.Restriction);
            }
            // A null Scopes collection omits BaseFolderIds. An empty one writes an empty
            // BaseFolderIds element with the fixed "t" prefix.
            if (criteria.Scopes != null)
            {
                xmlWriter.WriteStartElement("t", "BaseFolderIds", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (var item in criteria.Scopes)
                {
                    // DistinguishedFolderIdentity scopes become DistinguishedFolderId elements and
                    // AliasEntry scopes become FolderId elements. A scope of any other type,
                    // including a subclass of either, is skipped, so the list can hold fewer
                    // entries than Scopes.
                    if (item.GetType() == typeof(DistinguishedFolderIdentity))
                    {
                        distinguishedFolderIdSerializer = DistinguishedFolderIdSerializer.GetOrCreate("DistinguishedFolderId", "http://schemas.microsoft.com/exchange/services/2006/types");
                        distinguishedFolderIdSerializer.WriteXml(xmlWriter, (DistinguishedFolderIdentity)(object)item);
                    }
                    if (item.GetType() == typeof(AliasEntry))
                    {
                        itemIdentitySerializer = ItemIdentitySerializer.GetOrCreate("FolderId", "http://schemas.microsoft.com/exchange/services/2006/types");
                        itemIdentitySerializer.WriteXml(xmlWriter, (AliasEntry)(object)item);
                    }
                }
                xmlWriter.WriteEndElement();
            }
            if (ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
