/*
 * Base for objects that find and read one named XML element with an XmlReader; subclasses override
 * ReadValue to produce a value, since the base implementation throws. A null or empty ElementName
 * turns reading off: ReadUntilElement returns false and CanReadElement is false.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    internal abstract class XmlElementObject
    {
        private string elementName;

        public XmlElementObject(string name)
        {
            ElementName = name;
        }

        public bool HasElementName
        {
            get
            {
                return ElementName != null && ElementName.Length > 0;
            }
        }

        public string ElementName
        {
            get
            {
                return elementName;
            }
            private set
            {
                elementName = value;
            }
        }

        public bool ReadUntilElement(XmlReader reader)
        {
            if (!HasElementName)
            {
                return false;
            }
            // Returns at once if the current node already has the name; otherwise reads forward
            // and throws XmlException if the end of input comes first.
            while (reader.LocalName != ElementName)
            {
                reader.Read();
                if (reader.EOF)
                {
                    throw new XmlException(string.Format("Element {0} was not found.", ElementName));
                }
            }
            return true;
        }

        public void AdvanceReader(XmlReader reader)
        {
            bool flag = false;
            if (reader.HasAttributes)
            {
                flag = reader.MoveToNextAttribute();
            }
            // Moves to the next attribute when one remains; only when there are no attributes, or
            // none are left, does it read the next node.
            if (!flag)
            {
                reader.Read();
            }
        }

        public void SkipAttributesOfElement(XmlReader reader, string name)
        {
            if (reader.NodeType == XmlNodeType.Element &&
                reader.LocalName == name)
            {
                // The loop has no body; its condition alone calls MoveToNextAttribute until it
                // returns false, stepping past every attribute of the matching element.
                do
                {
                }
                while (reader.MoveToNextAttribute());
            }
        }

        public bool HasMoreContent(XmlReader reader)
        {
            return !reader.EOF;
        }

        public bool CanReadElement(XmlReader reader)
        {
            return HasElementName && !reader.EOF;
        }

        public virtual object ReadValue(XmlReader reader)
        {
            throw new InvalidOperationException("This type cannot be used to direct deserialization.");
        }
    }
}
