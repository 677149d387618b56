/*
 * Works like PinInfoMailboxReader but targets a ReferenceOperation. UserUMMailboxPolicyGuid text
 * is stored as Key, and the PinInfo subtree is read by PinInfoReader into Reference. Everything
 * else is handed to the shared ReaderBase. GetOrCreate returns the instance registered under the
 * element name, so the pinInfoReader field is shared by all callers of that name.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class PinInfoSettingsReader : ElementReader<ReferenceOperation>
    {
        private ReaderBase baseReader;

        private PinInfoReader pinInfoReader;

        public PinInfoSettingsReader(string elementName)
            : base(elementName)
        {
            // Looked up with a null name, so this reader uses whichever ReaderBase the registry
            // holds under that key, creating one on the first construction.
            baseReader = ReaderBase.GetOrCreate(null);
        }

        public static PinInfoSettingsReader GetOrCreate(string elementName)
        {
            PinInfoSettingsReader obj = ElementObjectRegistry.FindElement<PinInfoSettingsReader>(elementName);
            if (obj == null)
            {
                obj = new PinInfoSettingsReader(elementName);
                ElementObjectRegistry.RegisterElement(obj);
            }
            return obj;
        }

        public override void ReadContent(System.Xml.XmlReader reader, ReferenceOperation operation)
        {
            if (ReadUntilElement(reader))
            {
                AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
                {
                    string localName = reader.LocalName;
                    switch (localName)
                    {
                        case "UserUMMailboxPolicyGuid":
                            // An empty tag leaves Key unset. Otherwise Read moves to the next
                            // node, and only that single node's Value is taken.
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                operation.Key = value;
                            }
                            break;
                        case "PinInfo":
                            {
                                pinInfoReader = PinInfoReader.GetInstance("PinInfo");
                                System.Xml.XmlReader subtree = reader.ReadSubtree();
                                operation.Reference = pinInfoReader.CreateAndRead(subtree);
                                // Runs after the subtree read has finished, using the outer reader
                                // and the name of the element just parsed.
                                SkipAttributesOfElement(reader, "PinInfo");
                                break;
                            }
                        default:
                            baseReader.ReadCommonElement(reader, operation);
                            break;
                    }
                }
                if (HasElementName)
                {
                    AdvanceReader(reader);
                }
            }
            while (CanReadElement(reader));
        }
    }
}
