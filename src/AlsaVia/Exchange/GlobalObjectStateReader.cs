/*
 * Fills a ContainerOperation from two children. A StateDefinition child is parsed as a subtree by
 * StateDefinitionReader into Container, and the text of a GlobalObjectId child becomes Name. Any
 * other element or attribute goes to the shared ReaderBase, which only moves the reader past it.
 * GetOrCreate caches one instance per element name, so the stateDefinitionReader field is state
 * shared by callers of that name and is overwritten on each StateDefinition.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class GlobalObjectStateReader : ElementReader<ContainerOperation>
    {
        private ReaderBase baseReader;

        private StateDefinitionReader stateDefinitionReader;

        public GlobalObjectStateReader(string elementName)
            : base(elementName)
        {
            // Asked for under a null name, so the registry returns the ReaderBase held under that
            // key and creates one only if none is registered yet.
            baseReader = ReaderBase.GetOrCreate(null);
        }

        public static GlobalObjectStateReader GetOrCreate(string elementName)
        {
            GlobalObjectStateReader obj = ElementObjectRegistry.FindElement<GlobalObjectStateReader>(elementName);
            if (obj == null)
            {
                obj = new GlobalObjectStateReader(elementName);
                ElementObjectRegistry.RegisterElement(obj);
            }
            return obj;
        }

        public override void ReadContent(System.Xml.XmlReader reader, ContainerOperation operation)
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
                        case "StateDefinition":
                            {
                                // Resolved on each occurrence through the static accessor instead
                                // of once in the constructor.
                                stateDefinitionReader = StateDefinitionReader.GetOrCreate("StateDefinition");
                                System.Xml.XmlReader subtree = reader.ReadSubtree();
                                operation.Container = stateDefinitionReader.CreateAndRead(subtree);
                                SkipAttributesOfElement(reader, "StateDefinition");
                                break;
                            }
                        case "GlobalObjectId":
                            // A self-closing GlobalObjectId leaves Name untouched. An open/close
                            // pair with no text sets Name to the empty string.
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                operation.Name = value;
                            }
                            break;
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
