/*
 * Reads a contact entity set in which each recognised container element under the current node
 * becomes one array property of a ContactDataSet. For a container, ReadContent opens a subtree
 * reader and hands each matching child to the registry reader for that child's name through
 * CreateAndRead. It then collects the results and stores them as an array. The fields only keep
 * the last child reader fetched, and container names not listed in the switch are passed over
 * without being read.
 */
namespace AlsaVia.Exchange
{
    using System;
    using System.Xml;
    using System.Collections.Generic;

    internal class ContactEntitiesReader : ElementReader<ContactDataSet>
    {
        /// <summary>
        /// None of these is set in the constructor; each is filled in when its first matching child
        /// is met and is reassigned on every later match.
        /// </summary>
        private PhoneEntityReader                     phoneDeserializer;
        private UrlReader                             urlDeserializer;
        private PhysicalAddressReader2                addressDeserializer;
        private ContactReader2                        contactDeserializer;
        private TaskSuggestionReader                  taskSgstnDeserializer;
        private MeetingReader                         meetingSgstnDeserializer;
        private EmailAddressReader2                   emailAddressDeserializer;

        public ContactEntitiesReader (string tag) : base (tag) { }

        /// <summary>
        /// Returns the registry instance for the tag; a new one is built and registered only when
        /// FindElement gives null.
        /// </summary>
        public static ContactEntitiesReader GetInstance (string tag)
        {
            var obj = ElementObjectRegistry.FindElement<ContactEntitiesReader> (tag);

            if (obj == null)
            {
                obj = new ContactEntitiesReader (tag);
                ElementObjectRegistry.RegisterElement (obj);
            }

            return obj;
        }

        /// <summary>
        /// Each container case replaces its target property outright, so a container that appears
        /// twice keeps only the entries of its last occurrence.
        /// </summary>
        public override void ReadContent (XmlReader reader, ContactDataSet outMessageType)
        {
          if (ReadUntilElement (reader))
              AdvanceReader (reader);

          do
          {
          if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
          switch (reader.LocalName)
          {
            case "Addresses":
            {
              var r1List = new List<EmailEntry> ();
              // The subtree reader is bounded to this container, so the inner HasMoreContent loop
              // works only on the container and its descendants.
              XmlReader nreader = reader.ReadSubtree ();

              while (HasMoreContent (nreader))
              {
                  // An entry is taken only while the outer reader is on an element and the subtree
                  // reader's local name is AddressEntity; other children add nothing.
                  if (reader.NodeType == XmlNodeType.Element)
                  {
                      if (nreader.LocalName == "AddressEntity")
                      {
                          addressDeserializer = PhysicalAddressReader2.GetInstance ("AddressEntity");
                          // The child gets its own subtree reader, which limits
                          // PhysicalAddressReader2 to that one AddressEntity.
                          r1List.Add (addressDeserializer.CreateAndRead (nreader.ReadSubtree ()));

                          SkipAttributesOfElement (reader, "AddressEntity");
                      }
                  }

                  AdvanceReader (nreader);
              }

              // With no AddressEntity children this stores an empty array, not null; two
              // AddressEntity children give an EmailAddresses array of length two.
              outMessageType.EmailAddresses = r1List.ToArray ();
            }
            break;

            // MeetingSuggestion children are read by MeetingReader into AddressEntry values, which
            // end up in PhysicalAddresses.
            case "MeetingSuggestions":
            {
              var mList = new List<AddressEntry> ();
              XmlReader nreader = reader.ReadSubtree ();

              while (HasMoreContent (nreader))
              {
                  if (reader.NodeType == XmlNodeType.Element)
                  {
                      if (nreader.LocalName == "MeetingSuggestion")
                      {
                          meetingSgstnDeserializer = MeetingReader.GetOrCreate ("MeetingSuggestion");
                          mList.Add (meetingSgstnDeserializer.CreateAndRead (nreader.ReadSubtree ()));

                          SkipAttributesOfElement (reader, "MeetingSuggestion");
                      }
                  }

                  AdvanceReader (nreader);
              }

              outMessageType.PhysicalAddresses = mList.ToArray ();
            }
              break;

          // TaskSuggestion children are read by TaskSuggestionReader into PhoneEntry values, which
          // end up in PhoneNumbers.
          case "TaskSuggestions":
            {
              var tList = new List<PhoneEntry> ();
              XmlReader nreader = reader.ReadSubtree ();

              while (HasMoreContent (nreader))
              {
                  if (reader.NodeType == XmlNodeType.Element)
                  {
                      if (nreader.LocalName == "TaskSuggestion")
                      {
                          taskSgstnDeserializer = TaskSuggestionReader.GetInstance ("TaskSuggestion");
                          tList.Add(taskSgstnDeserializer.CreateAndRead(nreader.ReadSubtree()));

                          SkipAttributesOfElement (reader, "TaskSuggestion");
                      }
                  }

                  AdvanceReader (nreader);
              }

              outMessageType.PhoneNumbers = tList.ToArray ();
            }
              break;

          // EmailAddressEntity children are read by EmailAddressReader2 into ImEntry values, which
          // end up in ImAddresses.
          case "EmailAddresses":
            {
              var emailAddrList = new List<ImEntry> ();
              XmlReader nreader = reader.ReadSubtree ();

              while (HasMoreContent (nreader))
              {
                  if (reader.NodeType == XmlNodeType.Element)
                  {
                      if (nreader.LocalName == "EmailAddressEntity")
                      {
                          emailAddressDeserializer = EmailAddressReader2.GetOrCreate ("EmailAddressEntity");
                          emailAddrList.Add (emailAddressDeserializer.CreateAndRead (nreader.ReadSubtree ()));

                          SkipAttributesOfElement (reader, "EmailAddressEntity");
                      }
                  }

                  AdvanceReader (nreader);
              }

              outMessageType.ImAddresses = emailAddrList.ToArray ();
            }
              break;

          // Contact children are read by ContactReader2 into BusinessEntry values, which end up in
          // BusinessDetails.
          case "Contacts":
            {
              var ctPList = new List<BusinessEntry> ();
              XmlReader nreader = reader.ReadSubtree ();

              while (HasMoreContent (nreader))
              {
                  if (reader.NodeType == XmlNodeType.Element)
                  {
                      if (nreader.LocalName == "Contact")
                      {
                          contactDeserializer = ContactReader2.GetInstance ("Contact");
                          ctPList.Add (contactDeserializer.CreateAndRead (nreader.ReadSubtree ()));

                          SkipAttributesOfElement (reader, "Contact");
                      }
                  }

                  AdvanceReader (nreader);
              }

              outMessageType.BusinessDetails = ctPList.ToArray ();
            }
            break;

            // UrlEntity children are read by UrlReader into WebSiteEntry values, which end up in
            // WebSites.
            case "Urls":
            {
                var urlPList = new List<WebSiteEntry> ();
                XmlReader nreader = reader.ReadSubtree ();

                while (HasMoreContent (nreader))
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (nreader.LocalName == "UrlEntity")
                        {
                            urlDeserializer = UrlReader.GetOrCreate ("UrlEntity");
                            urlPList.Add (urlDeserializer.CreateAndRead (nreader.ReadSubtree()));

                            SkipAttributesOfElement (reader, "UrlEntity");
                        }
                    }

                    AdvanceReader (nreader);
                }

                outMessageType.WebSites = urlPList.ToArray ();
            }
            break;

            // Phone children are read by PhoneEntityReader into NameEntry values, which end up in
            // NameParts.
            case "PhoneNumbers":
            {
                var phoneList = new List<NameEntry> ();
                XmlReader nreader = reader.ReadSubtree ();

                while (HasMoreContent (nreader))
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (nreader.LocalName == "Phone")
                        {
                            phoneDeserializer = PhoneEntityReader.GetInstance ("Phone");
                            phoneList.Add(phoneDeserializer.CreateAndRead(nreader.ReadSubtree()));

                            SkipAttributesOfElement (reader, "Phone");
                        }
                    }

                    AdvanceReader (nreader);
                }

                outMessageType.NameParts = phoneList.ToArray ();
            }
            break;
          }

              // The outer reader is moved on only when HasElementName is true, before
              // CanReadElement decides whether to loop again.
              if (HasElementName)
                  AdvanceReader (reader);
          }
          while (CanReadElement (reader));
        }
    }
}
