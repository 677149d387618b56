/*
 * Fills the shared folder fields of a FolderPermissionBase from the child elements of a folder
 * element. It has no ReadContent of its own; type-specific readers such as CalendarFolderReader
 * call ReadFolder for elements they do not recognise. Simple text elements are copied or converted
 * in place. ID, extended property, managed folder, rights and tag elements are each read from
 * their subtree by a reader fetched by element name. Extended properties collect in a list that is
 * written back to Flags when the loop ends.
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
    internal class FolderBaseReader2 : XmlElementObject
    {
        /// <summary>
        /// Used for both FolderId and ParentFolderId. GetOrCreate is called again each time with
        /// that element's own name, so the field holds only the reader fetched last.
        /// </summary>
        private FolderIdParser folderIdParser;
        private ExtendedPropertyReader extendedPropertyReader;
        private ManagedFolderInfoReader managedFolderReader;
        private PermissionSetReader effectiveRightsReader;
        /// <summary>
        /// Shared by PolicyTag and ArchiveTag in the same way.
        /// </summary>
        private ExplicitValueReader tagReader;

        public FolderBaseReader2(string elementName)
            : base(elementName)
        {
        }

        /// <summary>
        /// Returns the reader registered for elementName, or creates and registers one, so repeated
        /// lookups share one instance.
        /// </summary>
        public static FolderBaseReader2 GetOrCreate(string elementName)
        {
            FolderBaseReader2 reader = ElementObjectRegistry.FindElement<FolderBaseReader2>(elementName);
            if (reader == null)
            {
                reader = new FolderBaseReader2(elementName);
                ElementObjectRegistry.RegisterElement(reader);
            }
            return reader;
        }


        /// <summary>
        /// Reads from the reader's current position until CanReadElement stops the loop, writing
        /// into folder as it goes. Fields whose element is absent or empty keep the values they
        /// had.
        /// </summary>
        public void ReadFolder(XmlReader xmlReader, FolderPermissionBase folder)
        {
            if (ReadUntilElement(xmlReader))
            {
                AdvanceReader(xmlReader);
            }
            // Existing Flags are copied first, so a second call on the same folder appends to them
            // instead of dropping them. For example, two earlier entries plus one ExtendedProperty
            // here give three.
            List<RuleCondition> conditions;
            if (folder.Flags == null)
            {
                conditions = new List<RuleCondition>();
            }
            else
            {
                conditions = new List<RuleCondition>(folder.Flags);
            }
            do
            {
                // Only element and attribute nodes are dispatched. Text, whitespace and end tags
                // go straight to the advance check.
                if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
                {
                    switch (xmlReader.LocalName)
                    {
                        case "FolderId":
                            folderIdParser = FolderIdParser.GetOrCreate("FolderId");
                            // The subtree reader limits the child reader to this element and its
                            // descendants. The returned object replaces any earlier Owner.
                            folder.Owner = folderIdParser.CreateAndRead(xmlReader.ReadSubtree());
                            SkipAttributesOfElement(xmlReader, "FolderId");
                            break;
                        case "ParentFolderId":
                            folderIdParser = FolderIdParser.GetOrCreate("ParentFolderId");
                            folder.Delegate = folderIdParser.CreateAndRead(xmlReader.ReadSubtree());
                            SkipAttributesOfElement(xmlReader, "ParentFolderId");
                            break;
                        case "FolderClass":
                            // An empty element such as <FolderClass/> has no text child, so
                            // nothing is read and Name keeps its value.
                            if (!xmlReader.IsEmptyElement)
                            {
                                xmlReader.Read();
                                string value = xmlReader.Value;
                                folder.Name = value;
                            }
                            break;
                        case "DisplayName":
                            if (!xmlReader.IsEmptyElement)
                            {
                                xmlReader.Read();
                                string value = xmlReader.Value;
                                folder.Id = value;
                            }
                            break;
                        case "TotalCount":
                            if (!xmlReader.IsEmptyElement)
                            {
                                xmlReader.Read();
                                string value = xmlReader.Value;
                                // Convert.ToInt32 turns text such as "42" into 42. It throws
                                // FormatException or OverflowException for text that is not a
                                // valid Int32. IsMinimumSet records that a value arrived.
                                folder.Minimum = Convert.ToInt32(value);
                                folder.IsMinimumSet = true;
                            }
                            break;
                        case "ChildFolderCount":
                            if (!xmlReader.IsEmptyElement)
                            {
                                xmlReader.Read();
                                string value = xmlReader.Value;
                                // Same conversion as TotalCount, with IsMaximumSet as its flag.
                                folder.Maximum = Convert.ToInt32(value);
                                folder.IsMaximumSet = true;
                            }
                            break;
                        case "ExtendedProperty":
                            extendedPropertyReader = ExtendedPropertyReader.GetOrCreate("ExtendedProperty");
                            // Each ExtendedProperty adds one entry, so repeated elements all end
                            // up in Flags in document order.
                            conditions.Add(extendedPropertyReader.CreateAndRead(xmlReader.ReadSubtree()));
                            SkipAttributesOfElement(xmlReader, "ExtendedProperty");
                            break;
                        case "ManagedFolderInformation":
                            managedFolderReader = ManagedFolderInfoReader.GetOrCreate("ManagedFolderInformation");
                            folder.Folder = managedFolderReader.CreateAndRead(xmlReader.ReadSubtree());
                            SkipAttributesOfElement(xmlReader, "ManagedFolderInformation");
                            break;
                        case "EffectiveRights":
                            effectiveRightsReader = PermissionSetReader.GetInstance("EffectiveRights");
                            folder.Range = effectiveRightsReader.CreateAndRead(xmlReader.ReadSubtree());
                            SkipAttributesOfElement(xmlReader, "EffectiveRights");
                            break;
                        case "DistinguishedFolderId":
                            if (!xmlReader.IsEmptyElement)
                            {
                                xmlReader.Read();
                                string value = xmlReader.Value;
                                // The parser turns the text into a value, and IsDistinguishedSet
                                // marks that the field was read.
                                folder.DistinguishedFolder = DistinguishedFolderIdNameParser.ParseDistinguishedFolderIdName(value);
                                folder.IsDistinguishedSet = true;
                            }
                            break;
                        case "PolicyTag":
                            tagReader = ExplicitValueReader.GetOrCreate("PolicyTag");
                            folder.StartChange = tagReader.CreateAndRead(xmlReader.ReadSubtree());
                            SkipAttributesOfElement(xmlReader, "PolicyTag");
                            break;
                        case "ArchiveTag":
                            tagReader = ExplicitValueReader.GetOrCreate("ArchiveTag");
                            folder.EndChange = tagReader.CreateAndRead(xmlReader.ReadSubtree());
                            SkipAttributesOfElement(xmlReader, "ArchiveTag");
                            break;
                    }
                }
                if (HasElementName)
                {
                    AdvanceReader(xmlReader);
                }
            }
            while (CanReadElement(xmlReader));
            // A new array replaces Flags only after the loop, so an exception thrown mid-loop
            // leaves the previous Flags untouched.
            folder.Flags = conditions.ToArray();
        }
    }
}
