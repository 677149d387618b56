/*
 * Writes the Changes list of a folder sync response. ChoiceList keeps two parallel arrays, Values
 * and ChoiceTypes, and entry i of ChoiceTypes names the element that Values[i] is written as.
 * Create and Update go through FolderChangeWriter, and Delete goes through
 * FolderIdContainerWriter. Each value's type is checked against its choice before it is written,
 * and a mismatch aborts with InvalidOperationException after the earlier entries have already been
 * written to the XmlWriter.
 */
using System;
using System.Xml;
namespace AlsaVia.Exchange {
    internal class FolderChangesWriter : ElementWriter<ChoiceList> {
        private FolderChangeWriter folderChangeWriter;
        private FolderIdContainerWriter folderIdContainerWriter;
        public FolderChangesWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
        }
        public static FolderChangesWriter GetOrCreate(string elementName, string xmlNamespace) {
            FolderChangesWriter writer = NamespacedObjectRegistry.FindObject<FolderChangesWriter>((xmlNamespace + ("/" + elementName)));
            if ((writer == null)) {
                writer = new FolderChangesWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }
        public override void WriteXml(XmlWriter writer, ChoiceList changes) {
            if ((this.ElementName != null)) {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // A null Values array writes no children; ChoiceTypes is consulted only when Values is
            // non-null.
            if ((changes.Values != null)) {
                // The arrays must pair one to one; for example, three values with two choice types
                // throw here before any child is written.
                if ((changes.Values.Length != changes.ChoiceTypes.Length)) {
                    throw new System.InvalidOperationException("Element and its metadata element have different lengths.");
                }
                // Output order follows array order, so entry i is always written before entry i+1.
                for (int i = 0; (i < changes.Values.Length); i = (i + 1)) {
                    switch (changes.ChoiceTypes[i]) {
                        case ItemsChoiceType1.Create:
                            if ((changes.Values[i] is FolderPermissionHolder)) {
                                this.folderChangeWriter = FolderChangeWriter.GetOrCreate("Create", "http://schemas.microsoft.com/exchange/services/2006/types");
                                this.folderChangeWriter.WriteXml(writer, ((FolderPermissionHolder)(changes.Values[i])));
                            }
                            else {
                                throw new System.InvalidOperationException("Element name does not match its type.");
                            }
                            break;
                        case ItemsChoiceType1.Delete:
                            if ((changes.Values[i] is ItemHolder)) {
                                this.folderIdContainerWriter = FolderIdContainerWriter.GetOrCreate("Delete", "http://schemas.microsoft.com/exchange/services/2006/types");
                                this.folderIdContainerWriter.WriteXml(writer, ((ItemHolder)(changes.Values[i])));
                            }
                            else {
                                throw new System.InvalidOperationException("Element name does not match its type.");
                            }
                            break;
                    }
                    // Update is tested after the switch rather than as a case; any choice type
                    // other than Create, Delete or Update matches nothing, and its value is
                    // skipped without error.
                    if ((changes.ChoiceTypes[i] == ItemsChoiceType1.Update)) {
                        if ((changes.Values[i] is FolderPermissionHolder)) {
                            // The same FolderChangeWriter class serves both Create and Update;
                            // only the element name passed to GetOrCreate differs, so the lookup
                            // key differs as well.
                            this.folderChangeWriter = FolderChangeWriter.GetOrCreate("Update", "http://schemas.microsoft.com/exchange/services/2006/types");
                            this.folderChangeWriter.WriteXml(writer, ((FolderPermissionHolder)(changes.Values[i])));
                        }
                        else {
                            throw new System.InvalidOperationException("Element name does not match its type.");
                        }
                    }
                }
            }
            if ((this.ElementName != null)) {
                writer.WriteEndElement();
            }
        }
    }
}
