/*
 * Fills a ClientExtension from one XML element by walking its child elements and copying each
 * recognized child onto a property. SpecificUsers becomes a string array, Manifest a
 * base64-decoded byte array, three booleans each set a companion flag to true, three strings are
 * turned into typed values by separate parser classes with their own presence flags, and four
 * strings are copied as they are. Readers are shared per element name through
 * ElementObjectRegistry via GetOrCreate. ReadContent relies on the ElementReader base class to
 * position the XmlReader and to decide when the element has ended.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    /// Reads the children of one extension element into a ClientExtension supplied by the caller,
    /// overwriting only the properties whose elements appear.
    /// </summary>
    class ClientExtensionReader : ElementReader<ClientExtension>
    {
        public ClientExtensionReader(string elementName) : base(elementName)
        {
        }

        /// <summary>
        /// Looks up a reader for this element name in the shared registry and constructs and
        /// registers a new one only when the lookup returns null, so later lookups by the same name
        /// can find it instead of building another.
        /// </summary>
        public static ClientExtensionReader GetOrCreate(string elementName)
        {
            ClientExtensionReader instance = ElementObjectRegistry.FindElement<ClientExtensionReader>(elementName);
            if (instance == null)
            {
                instance = new ClientExtensionReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        public override void ReadContent(System.Xml.XmlReader xmlReader, ClientExtension extension)
        {
            // When the base class reports that it positioned the reader on the element, one extra
            // advance moves past it so the loop starts on the first child rather than on the
            // wrapper.
            if (ReadUntilElement(xmlReader))
            {
                AdvanceReader(xmlReader);
            }
            // A do-while is used so the node the reader is on now is examined once before
            // CanReadElement is asked whether more of the element remains.
            do
            {
                if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
                {
                    switch (xmlReader.LocalName)
                    {
                        // Collects the text of each String child, in document order, and assigns
                        // the whole list to Rules, replacing any earlier value; with no String
                        // children Rules becomes an empty array, not null.
                        case "SpecificUsers":
                            {
                                XmlReader reader = xmlReader.ReadSubtree();
                                List<string> list = new List<string>();
                                while (HasMoreContent(reader))
                                {
                                    if (xmlReader.NodeType == XmlNodeType.Element)
                                    {
                                        string localName;
                                        if ((localName = reader.LocalName) != null && localName == "String")
                                        {
                                            // Read moves from the String start tag onto its first
                                            // child, whose Value is taken as the entry's text.
                                            reader.Read();
                                            string item = reader.Value;
                                            list.Add(item);
                                        }
                                    }
                                    // The subtree reader is advanced on every pass, matched or
                                    // not, so the loop makes progress over children it ignores.
                                    AdvanceReader(reader);
                                }
                                extension.Rules = list.ToArray();
                                break;
                            }
                        case "Manifest":
                            // The guard matters for an empty tag such as <Manifest/>, where Read
                            // would step onto the next sibling and its Value would be decoded; in
                            // that case Content keeps its previous value. Convert.FromBase64String
                            // throws FormatException on text that is not valid base64.
                            if (!xmlReader.IsEmptyElement)
                            {
                                xmlReader.Read();
                                string s = xmlReader.Value;
                                extension.Content = Convert.FromBase64String(s);
                                break;
                            }
                            break;
                        // IsEnabled takes the parsed value while IsMandatory is set to true
                        // whatever that value is, so <IsAvailable>false</IsAvailable> yields
                        // IsEnabled false and IsMandatory true; the next two cases pair their
                        // properties the same way.
                        case "IsAvailable":
                            extension.IsEnabled = xmlReader.ReadContentAsBoolean();
                            extension.IsMandatory = true;
                            break;
                        case "IsMandatory":
                            extension.IsVisible = xmlReader.ReadContentAsBoolean();
                            extension.IsReadOnly = true;
                            break;
                        case "IsEnabledByDefault":
                            extension.IsDefault = xmlReader.ReadContentAsBoolean();
                            extension.IsLocked = true;
                            break;
                        // The raw text goes to a dedicated parser, and HasProvidedTo is set to
                        // true once the element has been read, so callers can tell a parsed value
                        // apart from an untouched default; Type and Scope below work the same way.
                        case "ProvidedTo":
                            {
                                string providedTo = xmlReader.ReadContentAsString();
                                extension.ProvidedTo = ClientExtensionProvidedToParser.ParseClientExtensionProvidedTo(providedTo);
                                extension.HasProvidedTo = true;
                                break;
                            }
                        case "Type":
                            {
                                string extensionType = xmlReader.ReadContentAsString();
                                extension.ExtensionType = ClientExtensionTypeParser.ParseClientExtensionType(extensionType);
                                extension.HasExtensionType = true;
                                break;
                            }
                        case "Scope":
                            {
                                string scope = xmlReader.ReadContentAsString();
                                extension.Scope = ClientExtensionScopeParser.ParseClientExtensionScope(scope);
                                extension.HasScope = true;
                                break;
                            }
                        // These four string elements are stored unchanged; any element name not
                        // listed in the switch falls through without effect.
                        case "MarketplaceAssetId":
                            extension.ExtensionId = xmlReader.ReadContentAsString();
                            break;
                        case "MarketplaceContentMarket":
                            extension.Label = xmlReader.ReadContentAsString();
                            break;
                        case "AppStatus":
                            extension.Description = xmlReader.ReadContentAsString();
                            break;
                        case "Etoken":
                            extension.Url = xmlReader.ReadContentAsString();
                            break;
                    }
                }
                // The reader is advanced here only when HasElementName holds; the loop condition
                // then decides whether another child of this element remains.
                if (HasElementName)
                {
                    AdvanceReader(xmlReader);
                }
            }
            while (CanReadElement(xmlReader));
        }
    }
}
