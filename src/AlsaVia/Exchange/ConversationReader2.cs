/*
 * Fills a BinaryAttachmentRecord from a conversation element. ReadContent steps through the child
 * nodes. ConversationIndex is Base64-decoded into Content. The other text children are copied or
 * converted into Name, ContentType, ContentId, IsInline and LastModified. From and Sender are each
 * read as a single recipient through a subtree reader. Any other element goes to an
 * ItemInfoDeserializer built in the constructor, which receives the same record, so shared item
 * fields are filled in the same pass. GetInstance caches readers per element name.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
  internal class ConversationReader2 : ElementReader<BinaryAttachmentRecord>
  {
    #region Static
    #region Variables
    /// <summary>
    /// Handles every element the switch does not name. It is created once per reader with a null
    /// element name.
    /// </summary>
    private ItemInfoDeserializer itemInfoDeserializer;
    /// <summary>
    /// Reassigned on each From or Sender element, so it holds whichever reader was fetched last.
    /// </summary>
    private SingleRecipientReader singleRecipientReader;
    #endregion
    #region Methods
    public ConversationReader2(string elementName)
      : base(elementName)
    {
      itemInfoDeserializer = ItemInfoDeserializer.GetInstance(null);
    }

    /// <summary>
    /// Lookup-or-create keyed by element name: the first call registers a new reader, and later
    /// calls with that name return the registered one.
    /// </summary>
    public static ConversationReader2 GetInstance(string elementName)
    {
      ConversationReader2 instance = ElementObjectRegistry.FindElement<ConversationReader2>(elementName);
      
      if (instance == null)
      {
        instance = new ConversationReader2(elementName);
        ElementObjectRegistry.RegisterElement(instance);
      }

      return instance;
    }
    #endregion
    #endregion

    #region Override Methods
    public override void ReadContent(System.Xml.XmlReader reader, BinaryAttachmentRecord record)
    {
      // Move onto the first child once the wrapper element has been located.
      if (ReadUntilElement(reader))
      {
        AdvanceReader(reader);
      }
      do
      {
        if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
        {
          switch (reader.LocalName)
          {
            case "ConversationIndex":
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string conversationIndex = reader.Value;
                // Convert.FromBase64String throws FormatException for text that is not valid
                // Base64. For example, "AQID" decodes to the three bytes 1, 2, 3.
                record.Content = System.Convert.FromBase64String(conversationIndex);
              }
              break;
            case "ConversationTopic":
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string conversationTopic = reader.Value;
                record.Name = conversationTopic;
              }
              break;
            case "From":
              // The reader is fetched by element name, so From and Sender each use their own
              // instance. The subtree keeps it inside this element, and SkipAttributesOfElement
              // then moves past "From".
              singleRecipientReader = SingleRecipientReader.GetOrCreate("From");
              record.Body4 = singleRecipientReader.CreateAndRead(reader.ReadSubtree());
              SkipAttributesOfElement(reader, "From");
              break;
            case "InternetMessageId":
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string internetMessageId = reader.Value;
                record.ContentType = internetMessageId;
              }
              break;
            case "IsRead":
              // IsRead is stored as IsInline, with IsInlineSet recording that a value was present.
              // Convert.ToBoolean accepts "true" or "false" in any case and throws FormatException
              // otherwise.
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string isRead = reader.Value;
                record.IsInline = System.Convert.ToBoolean(isRead);
                record.IsInlineSet = true;
              }
              break;
            case "PostedTime":
              // PostedTime becomes LastModified. IsLastModifiedSet stays false when the element is
              // empty.
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string postedTime = reader.Value;
                record.LastModified = System.Convert.ToDateTime(postedTime);
                record.IsLastModifiedSet = true;
              }
              break;
            case "References":
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                // The References text is stored as one unsplit string in ContentId.
                string references = reader.Value;
                record.ContentId = references;
              }
              break;
            case "Sender":
              singleRecipientReader = SingleRecipientReader.GetOrCreate("Sender");
              record.Preview3 = singleRecipientReader.CreateAndRead(reader.ReadSubtree());
              SkipAttributesOfElement(reader, "Sender");
              break;
            default:
              // Unmatched elements are delegated with the same record, so the fallback writes into
              // the object being built.
              itemInfoDeserializer.ReadContent(reader, record);
              break;
          }
        }
        
        // Advance only when an element name is configured, then continue while CanReadElement
        // allows.
        if (HasElementName)
          AdvanceReader(reader);
      }
      while (CanReadElement(reader));
    }
    #endregion
  }
}
