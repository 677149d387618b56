/*
 * Fills a ContactAddressInfo from group-membership XML. Group and User subtrees are read into
 * Secondary and Primary by two different directory-id readers. IsMember, JoinDate and IsPin are
 * converted with Convert and each also sets a companion flag to true. JoinedBy is stored as raw
 * text. Each scalar branch acts only when its element is non-empty, so self-closing elements leave
 * the target's properties as they were. GetOrCreate shares one parser per element name through
 * ElementObjectRegistry.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>Reads group membership details.</summary>
    internal class MembershipParser : ElementReader<ContactAddressInfo>
    {
        /// <summary>
        /// These fields keep the directory-id readers last fetched for Group and User.
        /// </summary>
        private NestedDirectoryObjectIdReader nestedDirectoryObjectIdReader;
        private WrappedDirectoryObjectIdReader wrappedDirectoryObjectIdReader;

        public MembershipParser(string elementName)
            : base(elementName)
        {
        }

        /// <summary>Gets instance</summary>
        public static MembershipParser GetOrCreate(string elementName)
        {
            // A parser is created and registered only when none is found for the element name.
            MembershipParser parser = ElementObjectRegistry.FindElement<MembershipParser>(elementName);
            if (parser == null)
            {
                parser = new MembershipParser(elementName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        /// <summary>
        /// Reads the XML reader into the membership details
        /// </summary>
        public override void ReadContent(XmlReader reader, ContactAddressInfo info)
        {
            // One extra advance follows a true ReadUntilElement, and the do-while handles the
            // current node first.
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                // Dispatch considers only element and attribute nodes, and unmatched names change
                // nothing.
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    string name;
                    if ((name = reader.LocalName) != null)
                    {
                        if (!(name == "Group"))
                        {
                            if (!(name == "User"))
                            {
                                if (!(name == "IsMember"))
                                {
                                    if (!(name == "JoinDate"))
                                    {
                                        if (!(name == "IsPin"))
                                        {
                                            if (name == "JoinedBy")
                                            {
                                                if (!reader.IsEmptyElement)
                                                {
                                                    reader.Read();
                                                    string value = reader.Value;
                                                    // JoinedBy text goes unconverted into Notes, with no
                                                    // companion flag.
                                                    info.Notes = value;
                                                }
                                            }
                                        }
                                        else if (!reader.IsEmptyElement)
                                        {
                                            reader.Read();
                                            string value = reader.Value;
                                            // Convert.ToBoolean accepts "true" or "false" in any
                                            // letter case, so "True" sets IsHidden to true. Other
                                            // text such as "1" throws FormatException before
                                            // IsFavorite is touched.
                                            info.IsHidden = Convert.ToBoolean(value);
                                            info.IsFavorite = true;
                                        }
                                    }
                                    else if (!reader.IsEmptyElement)
                                    {
                                        reader.Read();
                                        string value = reader.Value;
                                        // Convert.ToDateTime uses the current culture. On success,
                                        // LastUsed is set and then IsPublic becomes true. A parse
                                        // failure throws FormatException, so neither property is
                                        // set.
                                        info.LastUsed = Convert.ToDateTime(value);
                                        info.IsPublic = true;
                                    }
                                }
                                else if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    string value = reader.Value;
                                    // The IsMember value goes into IsDefault, and IsVerified is
                                    // set to true only when the element had content.
                                    info.IsDefault = Convert.ToBoolean(value);
                                    info.IsVerified = true;
                                }
                            }
                            else
                            {
                                this.wrappedDirectoryObjectIdReader = WrappedDirectoryObjectIdReader.GetOrCreate("User");
                                // The User subtree is parsed by WrappedDirectoryObjectIdReader
                                // into Primary, and the outer reader then skips the element's
                                // attributes.
                                info.Primary = this.wrappedDirectoryObjectIdReader.CreateAndRead(reader.ReadSubtree());
                                this.SkipAttributesOfElement(reader, "User");
                            }
                        }
                        else
                        {
                            this.nestedDirectoryObjectIdReader = NestedDirectoryObjectIdReader.GetOrCreate("Group");
                            // The Group subtree is parsed by NestedDirectoryObjectIdReader into
                            // Secondary.
                            info.Secondary = this.nestedDirectoryObjectIdReader.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "Group");
                        }
                    }
                }
                // The outer reader advances only when HasElementName is true, and CanReadElement
                // ends the loop.
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }
}
