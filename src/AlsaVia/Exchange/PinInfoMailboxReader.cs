/*
 * Fills a ReferenceLookup from two children. UserUMMailboxPolicyGuid text becomes Key, and PinInfo
 * is parsed as a subtree by PinInfoReader into Reference. Remaining elements and attributes go to
 * the shared ReaderBase, which only advances past them. Instances are cached per element name
 * through GetOrCreate, so the pinInfoReader field is shared by every caller of the same name and
 * is reassigned on each PinInfo.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class PinInfoMailboxReader : ElementReader<ReferenceLookup>
    {
        private ReaderBase baseReader;

        private PinInfoReader pinInfoReader;

        public PinInfoMailboxReader(string elementName)
            : base(elementName)
        {
            baseReader = ReaderBase.GetOrCreate(null);
        }

        public static PinInfoMailboxReader GetOrCreate(string elementName)
        {
            PinInfoMailboxReader obj = ElementObjectRegistry.FindElement<PinInfoMailboxReader>(elementName);
            if (obj == null)
            {
                obj = new PinInfoMailboxReader(elementName);
                ElementObjectRegistry.RegisterElement(obj);
            }
            return obj;
        }

        public override void ReadContent(System.Xml.XmlReader reader, ReferenceLookup lookup)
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
                            // A self-closing element keeps Key unchanged. An open/close pair with
                            // no text sets Key to an empty string, because the end tag's Value is
                            // empty.
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                lookup.Key = value;
                            }
                            break;
                        case "PinInfo":
                            {
                                pinInfoReader = PinInfoReader.GetInstance("PinInfo");
                                // The outer reader must stay untouched while the subtree reader is
                                // in use. XmlReader leaves the outer reader on PinInfo's end tag
                                // once the subtree reader is closed.
                                System.Xml.XmlReader subtree = reader.ReadSubtree();
                                lookup.Reference = pinInfoReader.CreateAndRead(subtree);
                                SkipAttributesOfElement(reader, "PinInfo");
                                break;
                            }
                        default:
                            baseReader.ReadCommonElement(reader, lookup);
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
