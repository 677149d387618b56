/*
 * Builds a CreateActionRequest from its child elements. ParentFolderId and ItemId are each parsed
 * as subtrees by their own readers into Message and Owner. Data is base64-decoded into Content,
 * and CreateAction is converted by CreateActionTypeParser. IsAssociated sets IsSaved and IsSilent.
 * The switch has no default, so elements with any other name are passed over by the loop's
 * advance. This reader holds no ReaderBase, and its sub-readers are fetched inside ReadContent on
 * demand.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class FolderItemReader : ElementReader<CreateActionRequest>
    {
        private FolderIdParser parentFolderReader;

        private ItemIdReader itemIdReader;

        public FolderItemReader(string elementName)
            : base(elementName)
        {
        }

        public static FolderItemReader GetOrCreate(string elementName)
        {
            FolderItemReader obj = ElementObjectRegistry.FindElement<FolderItemReader>(elementName);
            if (obj == null)
            {
                obj = new FolderItemReader(elementName);
                ElementObjectRegistry.RegisterElement(obj);
            }
            return obj;
        }

        public override void ReadContent(System.Xml.XmlReader reader, CreateActionRequest request)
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
                        case "ParentFolderId":
                            {
                                parentFolderReader = FolderIdParser.GetOrCreate("ParentFolderId");
                                // The subtree reader covers only ParentFolderId. The outer reader
                                // must not move until the nested read has finished with it.
                                System.Xml.XmlReader subtree = reader.ReadSubtree();
                                request.Message = parentFolderReader.CreateAndRead(subtree);
                                SkipAttributesOfElement(reader, "ParentFolderId");
                                break;
                            }
                        case "ItemId":
                            {
                                itemIdReader = ItemIdReader.GetInstance("ItemId");
                                System.Xml.XmlReader subtree = reader.ReadSubtree();
                                request.Owner = itemIdReader.CreateAndRead(subtree);
                                SkipAttributesOfElement(reader, "ItemId");
                                break;
                            }
                        case "Data":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                // Convert.FromBase64String turns AQID into the bytes 1, 2 and 3.
                                // It throws FormatException on text that is not valid base64, and
                                // an empty open/close pair gives an empty string and so an empty
                                // byte array.
                                request.Content = System.Convert.FromBase64String(value);
                            }
                            break;
                        case "CreateAction":
                            {
                                string value = reader.ReadContentAsString();
                                request.ActionType = CreateActionTypeParser.Parse(value);
                                break;
                            }
                        case "IsAssociated":
                            // ReadContentAsBoolean follows XML Schema rules, accepting true,
                            // false, 1 and 0.
                            request.IsSaved = reader.ReadContentAsBoolean();
                            request.IsSilent = true;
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
