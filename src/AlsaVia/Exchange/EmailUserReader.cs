/*
 * Reads an EmailUser element into a KeyValueEntry, putting the Name text in Key and the UserId
 * text in Value. TaskSuggestionReader uses it for each EmailUser under Assignees.
 */
namespace AlsaVia.Exchange
{
    using System;
    using System.Xml;

    internal class EmailUserReader : ElementReader<KeyValueEntry>
    {
        public EmailUserReader (string tag) : base (tag) { }

        public static EmailUserReader GetInstance (string tag)
        {
            var obj = ElementObjectRegistry.FindElement<EmailUserReader> (tag);

            if (obj == null)
            {
                obj = new EmailUserReader (tag);
                ElementObjectRegistry.RegisterElement (obj);
            }

            return obj;
        }

        public override void ReadContent (XmlReader reader, KeyValueEntry emailUserType)
        {
          if (ReadUntilElement (reader))
              AdvanceReader (reader);

          do
          {
          if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
          switch (reader.LocalName)
          {
            case "Name":
                // Empty elements are skipped because Read would move past them to the next node;
                // the property then keeps whatever it held.
                if (!reader.IsEmptyElement)
                {
                    reader.Read ();
                    string userNameStr = reader.Value;
                    emailUserType.Key  = userNameStr;
                }
            break;

            // Any name other than Name and UserId is ignored, and a repeated name overwrites the
            // earlier text.
            case "UserId":
                if (!reader.IsEmptyElement)
                {
                    reader.Read ();
                    string userIdStr       = reader.Value;
                    emailUserType.Value    = userIdStr;
                }
            break;
          }

              if (HasElementName)
                  AdvanceReader (reader);
          }
          while (CanReadElement (reader));
        }
    }
}
