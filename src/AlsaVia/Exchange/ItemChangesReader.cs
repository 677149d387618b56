/*
 * Reads an item Changes element into an ItemChoiceList whose Values and ChoiceTypes arrays run in
 * parallel, one kind per value at the same index. Create and Update go through ItemPayloadReader,
 * Delete through DeleteChangeReader and ReadFlagChange through ReadFlagChangeReader; other child
 * elements are passed over. SyncStateResponseReader uses it for the Changes element of its
 * response.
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
    internal class ItemChangesReader : ElementReader<ItemChoiceList>
    {
        private ItemPayloadReader payloadReader;
        private DeleteChangeReader deleteReader;
        private ReadFlagChangeReader readFlagReader;

        public ItemChangesReader(string elementName) :
            base(elementName)
        {
        }

        /// <summary>
        /// Returns the reader registered under elementName, creating and registering one the first
        /// time.
        /// </summary>
        public static ItemChangesReader GetOrCreate(string elementName)
        {
            ItemChangesReader reader = ElementObjectRegistry.FindElement<ItemChangesReader>(elementName);
            if (reader == null)
            {
                reader = new ItemChangesReader(elementName);
                ElementObjectRegistry.RegisterElement(reader);
            }
            return reader;
        }


        public override void ReadContent(XmlReader xmlReader, ItemChoiceList changes)
        {
            if (ReadUntilElement(xmlReader))
            {
                AdvanceReader(xmlReader);
            }
            // Starting from copies of the current arrays keeps entries already on changes in front
            // of the ones read now. With one existing entry and two new changes, the result holds
            // three.
            List<object> values;
            if (changes.Values == null)
            {
                values = new List<object>();
            }
            else
            {
                values = new List<object>(changes.Values);
            }
            List<ItemsChoiceType2> choiceTypes;
            if (changes.ChoiceTypes == null)
            {
                choiceTypes = new List<ItemsChoiceType2>();
            }
            else
            {
                choiceTypes = new List<ItemsChoiceType2>(changes.ChoiceTypes);
            }
            do
            {
                if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
                {
                    switch (xmlReader.LocalName)
                    {
                        case "Update":
                            payloadReader = ItemPayloadReader.GetOrCreate("Update");
                            values.Add(payloadReader.CreateAndRead(xmlReader.ReadSubtree()));
                            SkipAttributesOfElement(xmlReader, "Update");
                            // ChoiceTypes gets the kind right after its value, keeping both lists
                            // equal in length. Create and Update values both come from
                            // ItemPayloadReader, so this kind is the only way to tell them apart.
                            choiceTypes.Add(ItemsChoiceType2.Update);
                            break;
                        case "Delete":
                            deleteReader = DeleteChangeReader.GetOrCreate("Delete");
                            values.Add(deleteReader.CreateAndRead(xmlReader.ReadSubtree()));
                            SkipAttributesOfElement(xmlReader, "Delete");
                            choiceTypes.Add(ItemsChoiceType2.Delete);
                            break;
                        case "Create":
                            payloadReader = ItemPayloadReader.GetOrCreate("Create");
                            values.Add(payloadReader.CreateAndRead(xmlReader.ReadSubtree()));
                            SkipAttributesOfElement(xmlReader, "Create");
                            choiceTypes.Add(ItemsChoiceType2.Create);
                            break;
                        // A ReadFlagChange adds an ItemReferenceState holding an item id and the
                        // read state.
                        case "ReadFlagChange":
                            readFlagReader = ReadFlagChangeReader.GetOrCreate("ReadFlagChange");
                            values.Add(readFlagReader.CreateAndRead(xmlReader.ReadSubtree()));
                            SkipAttributesOfElement(xmlReader, "ReadFlagChange");
                            choiceTypes.Add(ItemsChoiceType2.ReadFlagChange);
                            break;
                    }
                }
                if (HasElementName)
                {
                    AdvanceReader(xmlReader);
                }
            }
            while (CanReadElement(xmlReader));
            // The lists become arrays only after the loop ends, so a failure part-way leaves the
            // earlier arrays in place.
            changes.Values = values.ToArray();
            changes.ChoiceTypes = choiceTypes.ToArray();
        }

    }
}
