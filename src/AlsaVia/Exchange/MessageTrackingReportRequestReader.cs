/*
 * Fills a GetMessageTrackingReportRequest from XML by matching child element names. Text-only
 * elements are copied or converted into request fields, and RecipientFilter goes through an
 * EmailAddressParser. Properties is collected into an array of AliasEntry2 read by
 * TrackingPropertyReader. Any other element goes to the shared ReaderBase, and GetOrCreate caches
 * one instance per element name.
 */
using System;
using System.Xml;
using System.Collections.Generic;
namespace AlsaVia.Exchange
{
	internal class MessageTrackingReportRequestReader : ElementReader<GetMessageTrackingReportRequest>
	{
		private ReaderBase baseReader;

		private EmailAddressParser emailAddressParser;

		private TrackingPropertyReader trackingPropertyReader;

		public MessageTrackingReportRequestReader(string elementName) : base(elementName)
		{
			baseReader = ReaderBase.GetOrCreate(null);
		}

		public static MessageTrackingReportRequestReader GetOrCreate(string elementName)
		{
			MessageTrackingReportRequestReader reader = ElementObjectRegistry.FindElement<MessageTrackingReportRequestReader>(elementName);
			if (reader == null)
			{
				reader = new MessageTrackingReportRequestReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}

		public override void ReadContent(XmlReader reader, GetMessageTrackingReportRequest request)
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
						// Each text case works the same way: a self-closing element leaves its
						// field unchanged; otherwise Read moves to the text node and its Value is
						// used, so an open and close tag with no text stores an empty string.
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							request.MessageId = reader.Value;
						}
						break;
					case "ReportTemplate":
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							// A self-closing ReportTemplate leaves the field unchanged; otherwise
							// the raw text goes to MessageTrackingReportTemplateTypeParser.Parse.
							request.ReportTemplate = MessageTrackingReportTemplateTypeParser.Parse(reader.Value);
						}
						break;
					case "RecipientFilter":
						emailAddressParser = EmailAddressParser.GetOrCreate("RecipientFilter");
						request.Recipient = emailAddressParser.CreateAndRead(reader.ReadSubtree());
						SkipAttributesOfElement(reader, "RecipientFilter");
						break;
					case "MessageTrackingReportId":
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							request.Domain = reader.Value;
						}
						break;
					case "ReturnQueueEvents":
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							// Convert.ToBoolean accepts "true" or "false" in any case, with
							// surrounding spaces, but "1" or "0" throws FormatException.
							// IncludeHeaders becomes true whenever a value is read, whether that
							// value is true or false.
							request.IncludeDetails = Convert.ToBoolean(reader.Value);
							request.IncludeHeaders = true;
						}
						break;
					case "DiagnosticsLevel":
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							request.Subject = reader.Value;
						}
						break;
					case "Properties":
						{
							XmlReader subtree = reader.ReadSubtree();
							// The list becomes an array even when no TrackingPropertyType child is
							// found, so Attachments is then empty rather than null.
							List<AliasEntry2> properties = new List<AliasEntry2>();
							while (HasMoreContent(subtree))
							{
								if (reader.NodeType == XmlNodeType.Element && subtree.LocalName == "TrackingPropertyType")
								{
									// The tracking-property reader is fetched with GetCached on
									// each match, and each child is read through its own nested
									// subtree of the Properties subtree.
									trackingPropertyReader = TrackingPropertyReader.GetCached("TrackingPropertyType");
									properties.Add(trackingPropertyReader.CreateAndRead(subtree.ReadSubtree()));
									SkipAttributesOfElement(reader, "TrackingPropertyType");
								}
								// The subtree reader advances on every pass, matched or not, so
								// the loop ends once HasMoreContent reports nothing left.
								AdvanceReader(subtree);
							}
							request.Attachments = properties.ToArray();
							break;
						}
					default:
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
