/*
 * Reads a list of Value elements into StringList2.Items, appending to any items already present.
 * Each Value contributes its text, or an empty string when the element is empty, and elements with
 * other names are not stored. ConditionReader and AndConditionReader use it for RecipientIs.
 */
using System;
using System.Collections.Generic;
using System.Xml;
#pragma warning disable 1591

namespace AlsaVia.Exchange
{
    internal class ValueListReader2 : ElementReader<StringList2>
    {
        public ValueListReader2(string elementName)
            : base(elementName)
        {
        }

        public static ValueListReader2 GetReader(string elementName)
        {
            ValueListReader2 instance = ElementObjectRegistry.FindElement<ValueListReader2>(elementName);
            if (instance == null)
            {
                instance = new ValueListReader2(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        public override void ReadContent(XmlReader reader, StringList2 values)
        {
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            // Existing items are copied first, so a second read into the same object extends the
            // array: starting from ["a"], <Value>b</Value><Value/> yields ["a", "b", ""].
            List<string> list;
            if (values.Items == null)
            {
                list = new List<string>();
            }
            else
            {
                list = new List<string>(values.Items);
            }
            do
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    string localName;
                    if ((localName = reader.LocalName) != null)
                    {
                        if (localName == "Value")
                        {
                            // Steps onto the text node unless the element is empty. Values are kept
                            // in document order, and duplicates are kept.
                            string item = string.Empty;
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                item = reader.Value;
                            }
                            list.Add(item);
                        }
                    }
                }
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
            // Items is reassigned even when no Value element was read, so a null array becomes an
            // empty one.
            values.Items = list.ToArray();
        }
    }
}
#pragma warning restore 1591
