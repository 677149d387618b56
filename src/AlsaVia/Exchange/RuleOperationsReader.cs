/*
 * Turns an XML element into a GetExportStatusRequest. MailboxSmtpAddress text becomes ExportId,
 * RemoveOutlookRuleBlob is read with XmlConvert.ToBoolean, and Operations holds a mixed list of
 * Delete, Set and Create rule operation children. Each operation kind is read from its own subtree
 * by a reader obtained through that reader's GetOrCreate. The results are cast to AvailabilityBase
 * and stored in Tags in document order. Other names go to the shared common reader, and the
 * instance itself is shared per element name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class RuleOperationsReader : ElementReader<GetExportStatusRequest>
	{
		private ReaderBase commonReader;
		/// <summary>
		/// These three fields hold the last nested reader fetched for each operation kind; each is
		/// replaced from the registry every time its kind appears.
		/// </summary>
		private RuleOperationReader ruleOperationReader;
		private RuleItemReader ruleItemReader;
		private RuleCollectionReader ruleCollectionReader;

		#region ////| CONSTRUCTOR |//////////////////////////////////////////////

		///<summary>Default public constructor for this strongly-typed class</summary>
		public RuleOperationsReader(string elementName)
			: base(elementName)
		{
			commonReader = ReaderBase.GetOrCreate(null);
		}

		#endregion CONSTRUCTOR

		public static RuleOperationsReader GetOrCreate(string elementName)
		{
			RuleOperationsReader instance = ElementObjectRegistry.FindElement<RuleOperationsReader>(elementName);
			if (instance == null)
			{
				instance = new RuleOperationsReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		///<summary>Method for reading XML with a reader</summary>
		public override void ReadContent(XmlReader reader, GetExportStatusRequest request)
		{
			if (ReadUntilElement(reader))
				AdvanceReader(reader);
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					switch (reader.LocalName)
					{
						case "MailboxSmtpAddress":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string mailboxSmtpAddress = reader.Value;
								request.ExportId = mailboxSmtpAddress;
							}
							break;

						case "RemoveOutlookRuleBlob":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string removeOutlookRuleBlob = reader.Value;
								// XmlConvert.ToBoolean accepts "true", "false", "1" or "0"; the flag
								// below marks the value as supplied.
								request.IncludeItemCount = XmlConvert.ToBoolean(removeOutlookRuleBlob);
								request.IncludeErrors = true;
							}
							break;

						case "Operations":
							{
								XmlReader subReader = reader.ReadSubtree();
								List<AvailabilityBase> list = new List<AvailabilityBase>();
								while (HasMoreContent(subReader))
								{
									if (reader.NodeType == XmlNodeType.Element)
									{
										string localName;
										if ((localName = subReader.LocalName) != null)
										{
											// The element name picks the reader:
											// DeleteRuleOperation uses RuleOperationReader,
											// SetRuleOperation uses RuleItemReader and
											// CreateRuleOperation uses RuleCollectionReader, while
											// children with any other name are not added. For
											// Delete, Create, Delete the array holds three entries
											// in that order.
											if (localName == "DeleteRuleOperation")
											{
												ruleOperationReader = RuleOperationReader.GetOrCreate("DeleteRuleOperation");
												// The cast to AvailabilityBase throws
												// InvalidCastException if the nested reader returns
												// an object of another type.
												list.Add((AvailabilityBase)(ruleOperationReader.CreateAndRead(subReader.ReadSubtree())));
												SkipAttributesOfElement(reader, "DeleteRuleOperation");
											}
											else if(localName == "SetRuleOperation")
											{
												ruleItemReader = RuleItemReader.GetOrCreate("SetRuleOperation");
												list.Add((AvailabilityBase)(ruleItemReader.CreateAndRead(subReader.ReadSubtree())));
												SkipAttributesOfElement(reader, "SetRuleOperation");
											}
											else if(localName == "CreateRuleOperation")
											{
												ruleCollectionReader = RuleCollectionReader.GetOrCreate("CreateRuleOperation");
												list.Add((AvailabilityBase)(ruleCollectionReader.CreateAndRead(subReader.ReadSubtree())));
												SkipAttributesOfElement(reader, "CreateRuleOperation");
											}
										}
									}
									AdvanceReader(subReader);
								}
								request.Tags = list.ToArray();
							}
							break;

						default:
							commonReader.ReadCommonElement(reader, request);
							break;
					}
				}
				if (HasElementName)
					AdvanceReader(reader);
			}
			while (CanReadElement(reader));
		}
	}
}
