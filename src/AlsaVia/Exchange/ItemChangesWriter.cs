/*
 * Writes the Changes list of an item sync response from an ItemChoiceList, walking its Values and
 * ChoiceTypes arrays in step. Each ChoiceTypes entry selects the element and writer for the
 * matching value. Create and Update go to ItemChangeWriter with an ItemSource, Delete to
 * DeleteItemChangeWriter with an ItemReference2, and ReadFlagChange to ReadFlagChangeWriter with
 * an ItemReferenceState. A value of the wrong type throws InvalidOperationException, with the
 * entries before it already written.
 */
using System;
using System.Xml;
namespace AlsaVia.Exchange {
    internal class ItemChangesWriter : ElementWriter<ItemChoiceList> {
        private ItemChangeWriter itemChangeWriter;
        private DeleteItemChangeWriter deleteItemChangeWriter;
        private ReadFlagChangeWriter readFlagChangeWriter;
        public ItemChangesWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {

        }
        public static ItemChangesWriter GetOrCreate(string elementName, string xmlNamespace) {
            ItemChangesWriter writer = NamespacedObjectRegistry.FindObject<ItemChangesWriter>((xmlNamespace + ("/" + elementName)));
            if ((writer == null)) {
                writer = new ItemChangesWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }
        public override void WriteXml(XmlWriter writer, ItemChoiceList changes) {
            if ((this.ElementName != null)) {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // A null Values array means no child elements are written; ChoiceTypes is read only
            // after this check.
            if ((changes.Values != null)) {
                // A length mismatch is rejected before any entry is written; for example, four
                // values with four choice types pass, while four values with five throw.
                if ((changes.Values.Length != changes.ChoiceTypes.Length)) {
                    throw new System.InvalidOperationException("Element and its metadata element have different lengths.");
                }
                for (int i = 0; (i < changes.Values.Length); i = (i + 1)) {
                    switch (changes.ChoiceTypes[i]) {
                        case ItemsChoiceType2.Create:
                            // This is-check accepts subclasses of ItemSource, unlike the exact
                            // type tests inside ItemChangeWriter.
                            if ((changes.Values[i] is ItemSource)) {
                                this.itemChangeWriter = ItemChangeWriter.GetOrCreate("Create", "http://schemas.microsoft.com/exchange/services/2006/types");
                                this.itemChangeWriter.WriteXml(writer, ((ItemSource)(changes.Values[i])));
                            }
                            else {
                                throw new System.InvalidOperationException("Element name does not match its type.");
                            }
                            break;
                        case ItemsChoiceType2.Delete:
                            if ((changes.Values[i] is ItemReference2)) {
                                this.deleteItemChangeWriter = DeleteItemChangeWriter.GetOrCreate("Delete", "http://schemas.microsoft.com/exchange/services/2006/types");
                                this.deleteItemChangeWriter.WriteXml(writer, ((ItemReference2)(changes.Values[i])));
                            }
                            else {
                                throw new System.InvalidOperationException("Element name does not match its type.");
                            }
                            break;
                        case ItemsChoiceType2.ReadFlagChange:
                            // ReadFlagChange pairs with ItemReferenceState, whose ItemId and
                            // IsPresent become the ItemId and IsRead elements in
                            // ReadFlagChangeWriter.
                            if ((changes.Values[i] is ItemReferenceState)) {
                                this.readFlagChangeWriter = ReadFlagChangeWriter.GetOrCreate("ReadFlagChange", "http://schemas.microsoft.com/exchange/services/2006/types");
                                this.readFlagChangeWriter.WriteXml(writer, ((ItemReferenceState)(changes.Values[i])));
                            }
                            else {
                                throw new System.InvalidOperationException("Element name does not match its type.");
                            }
                            break;
                    }
                    // Update is handled after the switch; a choice type outside Create, Delete,
                    // ReadFlagChange and Update writes nothing for that entry and raises no error.
                    if ((changes.ChoiceTypes[i] == ItemsChoiceType2.Update)) {
                        if ((changes.Values[i] is ItemSource)) {
                            // Create and Update share ItemChangeWriter and differ only in the
                            // element name, which also makes the lookup key differ.
                            this.itemChangeWriter = ItemChangeWriter.GetOrCreate("Update", "http://schemas.microsoft.com/exchange/services/2006/types");
                            this.itemChangeWriter.WriteXml(writer, ((ItemSource)(changes.Values[i])));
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
