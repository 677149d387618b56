/*
 * Reads an AddressEntity element into an EmailEntry, storing the Address text in its Address
 * property and passing every other name to a shared EmailPositionReader for Position values.
 * ContactEntitiesReader collects these entries into EmailAddresses.
 */
namespace AlsaVia.Exchange
{
    using System.Xml;

    internal class PhysicalAddressReader2 : ElementReader<EmailEntry>
    {
        /// <summary>
        /// Fetched once with a null tag in the constructor and shared by all calls of this
        /// instance.
        /// </summary>
        private EmailPositionReader deserializer;

        public PhysicalAddressReader2 (string tag) : base (tag)
        {
            deserializer = EmailPositionReader.GetInstance (null);
        }

        public static PhysicalAddressReader2 GetInstance (string tag)
        {
            var obj = ElementObjectRegistry.FindElement<PhysicalAddressReader2> (tag);

            if (obj == null)
            {
                obj = new PhysicalAddressReader2 (tag);
                ElementObjectRegistry.RegisterElement (obj);
            }

            return obj;
        }

      public override void ReadContent (XmlReader reader, EmailEntry addrTypeObj)
      {
          if (ReadUntilElement (reader))
              AdvanceReader (reader);

          do
          {
          if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
          switch (reader.LocalName)
          {
            case "Address":
            {
                // An empty <Address/> leaves Address unchanged, since it has no text node to read.
                if (!reader.IsEmptyElement)
                {
                    reader.Read ();
                    string addrXmlStr   = reader.Value;
                    addrTypeObj.Address = addrXmlStr;
                }
            }
            break;

            // Gets the same reader, so the helper's own loop continues from this node before
            // control returns here.
            default:
                deserializer.ReadContent (reader, addrTypeObj);
            break;
          }

              if (HasElementName)
                  AdvanceReader (reader);
          }
          while (CanReadElement (reader));
      }
    }
}
