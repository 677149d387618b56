/*
 * Reads a Contact element into a BusinessEntry. Simple text children set single properties, and
 * the PhoneNumbers, Urls, EmailAddresses and Addresses containers are each collected into an array
 * through a bounded subtree reader. Phone children are read by ContactPhoneReader, while Url,
 * EmailAddress and Address children are taken as plain text. Every element name not matched goes
 * to a shared EmailPositionReader, which appends to the entry's Positions.
 */
namespace AlsaVia.Exchange
{
    using System;
    using System.Xml;
    using System.Collections.Generic;

    internal class ContactReader2 : ElementReader<BusinessEntry>
    {
        /// <summary>
        /// Fetched once with a null tag in the constructor and used for every unmatched node.
        /// </summary>
        private EmailPositionReader deserializer;
        /// <summary>
        /// Left null until the first Phone child is met, then reassigned from the registry on each
        /// one.
        /// </summary>
        private ContactPhoneReader phnDeserializer;

        public ContactReader2 (string tag) : base (tag)
        {
            deserializer = EmailPositionReader.GetInstance (null);
        }

        public static ContactReader2 GetInstance (string tag)
        {
            var obj = ElementObjectRegistry.FindElement<ContactReader2> (tag);

            if (obj == null)
            {
                obj = new ContactReader2 (tag);
                ElementObjectRegistry.RegisterElement (obj);
            }

            return obj;
        }

        public override void ReadContent (XmlReader reader, BusinessEntry contactType)
        {
            if (ReadUntilElement (reader))
                AdvanceReader (reader);

            do
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                switch (reader.LocalName)
                {
                    // PersonName text is stored in CompanyName and BusinessName text in JobTitle;
                    // empty elements leave both unchanged.
                    case "PersonName":
                        if (reader.IsEmptyElement) break;

                        reader.Read ();
                        var pNameXmlStr     = reader.Value;
                        contactType.CompanyName = pNameXmlStr;
                    break;

                    case "BusinessName":
                        if (reader.IsEmptyElement) break;

                        reader.Read ();
                        var bNameXmlStr        = reader.Value;
                        contactType.JobTitle   = bNameXmlStr;
                    break;

                    // Builds DepartmentEntry values from Phone children. With no Phone children,
                    // Departments becomes an empty array, and a second PhoneNumbers container
                    // replaces the first one's array.
                    case "PhoneNumbers":
                    {
                        XmlReader nreader = reader.ReadSubtree ();
                        var cList = new List<DepartmentEntry> ();

                        while (HasMoreContent (nreader))
                        {
                            // A child counts only while the outer reader is on an element and the
                            // subtree reader's name is Phone.
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                if (nreader.LocalName == "Phone")
                                {
                                    phnDeserializer = ContactPhoneReader.GetInstance ("Phone");
                                    cList.Add (phnDeserializer.CreateAndRead (nreader.ReadSubtree ()));

                                    SkipAttributesOfElement (reader, "Phone");
                                }
                            }

                            AdvanceReader (nreader);
                        }

                        contactType.Departments = cList.ToArray ();
                    }
                    break;

                    // Url texts are gathered as strings into Phones; for example, two Url children
                    // give a two-element array in document order.
                    case "Urls":
                    {
                        XmlReader nreader = reader.ReadSubtree ();
                        var urlList = new List<string> ();

                        while (HasMoreContent (nreader))
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                if (nreader.LocalName == "Url")
                                {
                                    // Moves onto the Url element's text node so Value holds the
                                    // string added.
                                    nreader.Read ();
                                    var urlXmlStr = nreader.Value;
                                    urlList.Add (urlXmlStr);
                                }
                            }

                            AdvanceReader (nreader);
                        }

                        contactType.Phones = urlList.ToArray ();
                    }
                    break;

                    // EmailAddress texts end up in Faxes, and below, Address texts end up in
                    // Pagers, in the same way as the Url strings.
                    case "EmailAddresses":
                    {
                        XmlReader nreader = reader.ReadSubtree ();
                        var emailList     = new List<string> ();

                        while (HasMoreContent (nreader))
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                if (nreader.LocalName == "EmailAddress")
                                {
                                    nreader.Read ();
                                    var emailAddrXmlStr = nreader.Value;
                                    emailList.Add (emailAddrXmlStr);
                                }
                            }

                            AdvanceReader (nreader);
                        }

                        contactType.Faxes = emailList.ToArray ();
                    }
                    break;

                    case "Addresses":
                    {
                        XmlReader nreader = reader.ReadSubtree ();
                        var addressList   = new List<string> ();

                        while (HasMoreContent (nreader))
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                if (nreader.LocalName == "Address")
                                {
                                    nreader.Read ();
                                    var addressXmlStr = nreader.Value;
                                    addressList.Add (addressXmlStr);
                                }
                            }

                            AdvanceReader (nreader);
                        }

                        contactType.Pagers = addressList.ToArray ();
                    }
                    break;

                    // ContactString text is stored in Office; an empty element leaves it
                    // unchanged.
                    case "ContactString":
                        if (reader.IsEmptyElement) break;

                        reader.Read ();
                        var cntctStr       = reader.Value;
                        contactType.Office = cntctStr;
                    break;

                    // Any other name, including Position, is handed to EmailPositionReader on the
                    // same reader, which runs its own loop from there and then rewrites
                    // contactType.Positions.
                    default:
                        deserializer.ReadContent (reader, contactType);
                    break;
                }

                if (HasElementName)
                    AdvanceReader (reader);
            }
            while (CanReadElement (reader));
        }
    }
}
