/*
 * Reads a folder Changes element into a ChoiceList made of two parallel arrays: Values holds each
 * change object and ChoiceTypes holds its kind at the same index. FolderPayloadReader reads Create
 * and Update, and FolderIdElementReader reads Delete; other child elements add nothing. Both
 * arrays are rebuilt from lists that start with any entries already present.
 */
namespace AlsaVia.Exchange
{
    using System;
    using System.Collections.Generic;
    using System.Xml;

    using AlsaVia.Exchange;

    /// <summary>
    /// Converts XML nodes to class objects. Backing code for web services.
    /// </summary>
    internal class FolderChangesReader : ElementReader<ChoiceList>
    {
        private FolderPayloadReader payloadReader;
        private FolderIdElementReader folderIdReader;

        public FolderChangesReader(string elementName) :
            base(elementName)
        {
        }

        public static FolderChangesReader GetOrCreate(string elementName)
        {
            FolderChangesReader reader = ElementObjectRegistry.FindElement<FolderChangesReader>(elementName);
            if (reader == null)
            {
                reader = new FolderChangesReader(elementName);
                ElementObjectRegistry.RegisterElement(reader);
            }
            return reader;
        }


        public override void ReadContent(XmlReader xmlReader, ChoiceList changes)
        {
            if (ReadUntilElement(xmlReader))
            {
                AdvanceReader(xmlReader);
            }
            // Copying the existing arrays keeps earlier entries ahead of the new ones.
            List<object> values;
            if (changes.Values == null)
            {
                values = new List<object>();
            }
            else
            {
                values = new List<object>(changes.Values);
            }
            List<ItemsChoiceType1> choiceTypes;
            if (changes.ChoiceTypes == null)
            {
                choiceTypes = new List<ItemsChoiceType1>();
            }
            else
            {
                choiceTypes = new List<ItemsChoiceType1>(changes.ChoiceTypes);
            }
            do
            {
                if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
                {
                    switch (xmlReader.LocalName)
                    {
                        case "Update":
                            // The same FolderPayloadReader class is fetched under the element's
                            // own name, Update here and Create below.
                            payloadReader = FolderPayloadReader.GetOrCreate("Update");
                            values.Add(payloadReader.CreateAndRead(xmlReader.ReadSubtree()));
                            SkipAttributesOfElement(xmlReader, "Update");
                            // The value is added before its kind, and every case adds exactly one
                            // of each, so the two lists stay the same length. For Create then
                            // Delete, the result is Values [payload, id] and ChoiceTypes [Create,
                            // Delete].
                            choiceTypes.Add(ItemsChoiceType1.Update);
                            break;
                        case "Delete":
                            // Delete is read by FolderIdElementReader rather than the payload
                            // reader, so its value has a different type from Create and Update
                            // values.
                            folderIdReader = FolderIdElementReader.GetCachedReader("Delete");
                            values.Add(folderIdReader.CreateAndRead(xmlReader.ReadSubtree()));
                            SkipAttributesOfElement(xmlReader, "Delete");
                            choiceTypes.Add(ItemsChoiceType1.Delete);
                            break;
                        case "Create":
                            payloadReader = FolderPayloadReader.GetOrCreate("Create");
                            values.Add(payloadReader.CreateAndRead(xmlReader.ReadSubtree()));
                            SkipAttributesOfElement(xmlReader, "Create");
                            choiceTypes.Add(ItemsChoiceType1.Create);
                            break;
                    }
                }
                if (HasElementName)
                {
                    AdvanceReader(xmlReader);
                }
            }
            while (CanReadElement(xmlReader));
            // Both arrays are assigned together after the loop, so a consumer pairs Values[i] with
            // ChoiceTypes[i].
            changes.Values = values.ToArray();
            changes.ChoiceTypes = choiceTypes.ToArray();
        }

    }
}
