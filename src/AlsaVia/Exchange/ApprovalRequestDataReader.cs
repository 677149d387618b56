/*
 * Fills a ReminderSettings object from an ApprovalRequestData element by matching each child's
 * local name. IsUndecidedApprovalRequest text goes to IsEnabled with IsSet, ApprovalDecision to
 * MinutesBefore with IsVisible, ApprovalDecisionMaker to Text and ApprovalDecisionTime to Time
 * with HasTime. MessageReader fetches it through GetOrCreate and stores the result in the item's
 * Reminder2.
 */
using System;
using System.Xml;
using System.Runtime.CompilerServices;

namespace AlsaVia.Exchange
{
	internal class ApprovalRequestDataReader : ElementReader<ReminderSettings>
	{
		public ApprovalRequestDataReader (string name) : base (name)
		{
		}

		/// <summary>
		/// Looks the reader up in ElementObjectRegistry by name; a new instance is built and
		/// registered only when that lookup returns null.
		/// </summary>
		public static ApprovalRequestDataReader GetOrCreate(string name)
		{
			ApprovalRequestDataReader approvalRequestDataReader = ElementObjectRegistry.FindElement<ApprovalRequestDataReader>(name);
			if (approvalRequestDataReader == null)
			{
				approvalRequestDataReader = new ApprovalRequestDataReader(name);
				ElementObjectRegistry.RegisterElement(approvalRequestDataReader);
			}
			return approvalRequestDataReader;
		}

		public override void ReadContent(XmlReader reader, ReminderSettings approval)
		{
			// When ReadUntilElement returns true the reader is advanced once more before the first
			// node is inspected; the loop then advances while HasElementName is set and stops when
			// CanReadElement returns false.
			if (this.ReadUntilElement(reader))
			{
				this.AdvanceReader(reader);
			}
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					string localName = reader.LocalName;
					if (localName != null)
					{
						if (!(localName == "IsUndecidedApprovalRequest"))
						{
							if (!(localName == "ApprovalDecision"))
							{
								if (!(localName == "ApprovalDecisionMaker"))
								{
									// An empty element such as <ApprovalDecisionTime/> matches no
									// branch and leaves Time and HasTime as they were; otherwise
									// Read steps onto the text child, and Convert.ToDateTime
									// throws FormatException on text it cannot parse.
									if (localName == "ApprovalDecisionTime" && !reader.IsEmptyElement)
									{
										reader.Read();
										string value = reader.Value;
										approval.Time = Convert.ToDateTime(value);
										approval.HasTime = true;
									}
								}
								else
								{
									if (!reader.IsEmptyElement)
									{
										reader.Read();
										string value2 = reader.Value;
										approval.Text = value2;
									}
								}
							}
							else
							{
								if (!reader.IsEmptyElement)
								{
									reader.Read();
									string value3 = reader.Value;
									approval.MinutesBefore = Convert.ToInt32(value3);
									approval.IsVisible = true;
								}
							}
						}
						else
						{
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string value4 = reader.Value;
								approval.IsEnabled = Convert.ToBoolean(value4);
								approval.IsSet = true;
							}
						}
					}
				}
				if (this.HasElementName)
				{
					this.AdvanceReader(reader);
				}
			}
			while (this.CanReadElement(reader));
		}
	}
}
