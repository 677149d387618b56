/*
 * Fills a FindMessageTrackingRequest from XML search criteria. ReadContent switches on each
 * element name. Plain-text elements are copied into string fields, and StartDateTime and
 * EndDateTime are converted to DateTime with matching Include flags. Four address elements are
 * parsed into separate request fields by EmailAddressParser instances looked up under their own
 * names, and Properties becomes an AliasEntry2 array. Unmatched elements go to the shared
 * ReaderBase.
 */
using System;
using System.Xml;
using System.Collections.Generic;
namespace AlsaVia.Exchange
{
	internal class MessageTrackingSearchCriteriaReader : ElementReader<FindMessageTrackingRequest>
	{
		private ReaderBase baseReader;

		private EmailAddressParser emailAddressParser;

		private TrackingPropertyReader trackingPropertyReader;

		public MessageTrackingSearchCriteriaReader(string elementName) : base(elementName)
		{
			baseReader = ReaderBase.GetOrCreate(null);
		}

		/// <summary>
		/// Returns the registered instance for elementName, or creates and registers one so later
		/// calls with that name find it.
		/// </summary>
		public static MessageTrackingSearchCriteriaReader GetOrCreate(string elementName)
		{
			MessageTrackingSearchCriteriaReader reader = ElementObjectRegistry.FindElement<MessageTrackingSearchCriteriaReader>(elementName);
			if (reader == null)
			{
				reader = new MessageTrackingSearchCriteriaReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent(XmlReader reader, FindMessageTrackingRequest request)
		{
			if (ReadUntilElement(reader))
			{
				AdvanceReader(reader);
			}
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					switch (reader.LocalName)
					{
					case "Scope":
						// Each text case follows one rule: a self-closing element leaves its field
						// unchanged; otherwise Read moves to the text node and its Value is
						// stored, so an open and close tag with no text stores an empty string.
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							request.Sender = reader.Value;
						}
						break;
					case "Domain":
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							request.MessageId = reader.Value;
						}
						break;
					case "Sender":
						// Each address case asks EmailAddressParser for the instance registered
						// under that element's own name, so the four address elements may each use
						// a different parser. The field keeps whichever parser ran last.
						emailAddressParser = EmailAddressParser.GetOrCreate("Sender");
						request.FromRecipient = emailAddressParser.CreateAndRead(reader.ReadSubtree());
						SkipAttributesOfElement(reader, "Sender");
						break;
					case "PurportedSender":
						// PurportedSender is stored in ToRecipient, apart from Sender, which fills
						// FromRecipient.
						emailAddressParser = EmailAddressParser.GetOrCreate("PurportedSender");
						request.ToRecipient = emailAddressParser.CreateAndRead(reader.ReadSubtree());
						SkipAttributesOfElement(reader, "PurportedSender");
						break;
					case "Recipient":
						emailAddressParser = EmailAddressParser.GetOrCreate("Recipient");
						// Recipient fills OriginalRecipient; a repeated Recipient element
						// overwrites the earlier value.
						request.OriginalRecipient = emailAddressParser.CreateAndRead(reader.ReadSubtree());
						SkipAttributesOfElement(reader, "Recipient");
						break;
					case "Subject":
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							request.Subject = reader.Value;
						}
						break;
					case "StartDateTime":
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							// Convert.ToDateTime uses the current culture and throws
							// FormatException on text it cannot read as a date. IncludeStart is
							// set only after the conversion succeeds.
							request.StartDate = Convert.ToDateTime(reader.Value);
							request.IncludeStart = true;
						}
						break;
					case "EndDateTime":
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							// IncludeEnd is likewise set only after EndDate converts without
							// throwing.
							request.EndDate = Convert.ToDateTime(reader.Value);
							request.IncludeEnd = true;
						}
						break;
					case "MessageId":
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							request.Status = reader.Value;
						}
						break;
					case "FederatedDeliveryMailbox":
						emailAddressParser = EmailAddressParser.GetOrCreate("FederatedDeliveryMailbox");
						// FederatedDeliveryMailbox is parsed as an address and stored in Server.
						request.Server = emailAddressParser.CreateAndRead(reader.ReadSubtree());
						SkipAttributesOfElement(reader, "FederatedDeliveryMailbox");
						break;
					case "DiagnosticsLevel":
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							request.EventType = reader.Value;
						}
						break;
					case "ServerHint":
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							request.Direction = reader.Value;
						}
						break;
					case "Properties":
						{
							XmlReader subtree = reader.ReadSubtree();
							// Attachments becomes an empty array when Properties has no
							// TrackingPropertyType children.
							List<AliasEntry2> properties = new List<AliasEntry2>();
							while (HasMoreContent(subtree))
							{
								if (reader.NodeType == XmlNodeType.Element && subtree.LocalName == "TrackingPropertyType")
								{
									trackingPropertyReader = TrackingPropertyReader.GetCached("TrackingPropertyType");
									properties.Add(trackingPropertyReader.CreateAndRead(subtree.ReadSubtree()));
									SkipAttributesOfElement(reader, "TrackingPropertyType");
								}
								// Advancing the subtree on every pass moves past children that are
								// not TrackingPropertyType.
								AdvanceReader(subtree);
							}
							request.Attachments = properties.ToArray();
							break;
						}
					default:
						// Names not matched above go to the shared ReaderBase with the same
						// request.
						baseReader.ReadCommonElement(reader, request);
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
