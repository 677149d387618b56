/*
 * Builds one DelegateUser from its XML element. UserId and DelegatePermissions children are each
 * read by their own registered reader over a subtree of that child. The two boolean children are
 * converted with Convert.ToBoolean. Unknown names are passed over, and a self-closing boolean tag
 * leaves the object's values as they were. DelegateUserResponseReader calls this reader for each
 * DelegateUser element inside a response message.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class DelegateUserReader : ElementReader<DelegateUser>
    {
        /// <summary>
        /// Both reader fields are filled in ReadContent from the registry, not in the constructor,
        /// so each stays null until its matching child is seen.
        /// </summary>
        private DelegateUserIdReader userIdReader;
        private DelegatePermissionsReader permissionsReader;

        public DelegateUserReader(string elementName) : base((elementName))
        {
        }

        public static DelegateUserReader Create(string elementName)
        {
            DelegateUserReader serializer = ElementObjectRegistry.FindElement<DelegateUserReader>(elementName);
            if (serializer == null)
            {
                serializer = new DelegateUserReader(elementName);
                ElementObjectRegistry.RegisterElement(serializer);
            }
            return serializer;
        }

        public override void ReadContent(XmlReader reader, DelegateUser delegateUser)
        {
            if (ReadUntilElement(reader))
                AdvanceReader(reader);
            while (true)
            {
                // If it's an element or attribute, determine which "subserializer" to use.
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    switch (reader.LocalName)
                    {
                        // ReadSubtree gives the child reader a view limited to the UserId element
                        // and its descendants, so it cannot consume siblings such as
                        // DelegatePermissions.
                        case "UserId":
                            // Set serializer for UserIdType
                            userIdReader = DelegateUserIdReader.Create("UserId");

                            // Serialize UserIdType
                            delegateUser.UserId = userIdReader.CreateAndRead(reader.ReadSubtree());

                            // Ensure we are at the end of the UserIdType
                            SkipAttributesOfElement(reader, "UserId");
                            break;
                        // Handled separately from UserId, so the two children may come in either
                        // order; if one appears twice, the later element overwrites the earlier
                        // value.
                        case "DelegatePermissions":
                            // Set serializer for DelegatePermissionsType
                            permissionsReader = DelegatePermissionsReader.Create("DelegatePermissions");

                            // Serialize DelegatePermissionsType
                            delegateUser.Permissions = permissionsReader.CreateAndRead(reader.ReadSubtree());

                            // Ensure we are at the end of the DelegatePermissionsType
                            SkipAttributesOfElement(reader, "DelegatePermissions");
                            break;
                        case "ReceiveCopiesOfMeetingMessages":
                            {
                                // Serialize boolean element
                                if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    string receiveCopiesText = reader.Value;
                                    // Convert.ToBoolean accepts true or false in any letter case,
                                    // with surrounding spaces, and throws FormatException for
                                    // other text such as 1.
                                    delegateUser.ReceivesCopies = System.Convert.ToBoolean(receiveCopiesText);
                                    delegateUser.IsViewPrivate = (true);
                                }
                                break;
                            }
                        case "ViewPrivateItems":
                            {
                                // Serialize boolean element
                                if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    string viewPrivateText = reader.Value;
                                    delegateUser.IsCopyOnMeeting = System.Convert.ToBoolean(viewPrivateText);
                                    delegateUser.IsDelegate = (true);
                                }
                                break;
                            }
                    }
                }
                // The reader is advanced only while HasElementName is true, and reading stops as
                // soon as CanReadElement returns false.
                if (HasElementName)
                    AdvanceReader(reader);
                if (!CanReadElement(reader))
                    break;
            }
        }
    }
}
