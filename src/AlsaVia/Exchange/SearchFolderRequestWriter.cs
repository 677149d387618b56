/*
 * Writes a SearchFolderQuery inside an optional wrapper element. The folder and permission content
 * comes from PermissionedFolderWriter. A SearchParameters element follows when Query is set.
 */
using System.Xml;
using AlsaVia.Exchange;

namespace AlsaVia.Exchange
{
    class SearchFolderRequestWriter : ElementWriter<SearchFolderQuery>
    {
        PermissionedFolderWriter baseWriter;
        SearchParametersWriter searchParametersWriter;
        public SearchFolderRequestWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            // This writer is obtained with a null element name, so the shared folder fields are
            // written directly into this element with no extra wrapper.
            baseWriter = PermissionedFolderWriter.GetOrCreate(null, xmlNamespace);
        }

        public static SearchFolderRequestWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            SearchFolderRequestWriter instance = NamespacedObjectRegistry.FindObject<SearchFolderRequestWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new SearchFolderRequestWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }
        
        public override void WriteXml(XmlWriter xmlWriter, SearchFolderQuery folder)
        {
            if (ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            baseWriter.WriteXml(xmlWriter, folder);
            // A null Query omits SearchParameters. Its writer is looked up only in the non-null
            // case, so that cached instance is created on first use.
            if (folder.Query != null)
            {
                searchParametersWriter = SearchParametersWriter.GetOrCreate("SearchParameters", "http://schemas.microsoft.com/exchange/services/2006/types");
                searchParametersWriter.WriteXml(xmlWriter, folder.Query);
            }
            if (ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
