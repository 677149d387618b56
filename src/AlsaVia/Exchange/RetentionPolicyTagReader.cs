/*
 * Fills one RetentionPolicy from a RetentionPolicyTag element by switching on each child's local
 * name. For a non-empty child it steps onto the text node and converts its Value. Strings are
 * stored unchanged, RetentionPeriod becomes an int, Type and RetentionAction go through their enum
 * parsers, and three flags are parsed as booleans. Names that match no case leave the policy
 * unchanged.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class RetentionPolicyTagReader : ElementReader<RetentionPolicy>
	{
		public RetentionPolicyTagReader(string name) : base(name)
		{
		}

		public static RetentionPolicyTagReader GetOrCreate(string name)
		{
			RetentionPolicyTagReader instance = ElementObjectRegistry.FindElement<RetentionPolicyTagReader>(name);
			if (instance == null)
			{
				instance = new RetentionPolicyTagReader(name);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader xmlReader, RetentionPolicy policy)
		{
			if (base.ReadUntilElement(xmlReader))
			{
				base.AdvanceReader(xmlReader);
			}
			do
			{
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
				{
					string localName;
					switch (localName = xmlReader.LocalName)
					{
					// Element names and fields differ: DisplayName fills PolicyId, RetentionId
					// fills PolicyName, and Type below fills FolderType.
					case "DisplayName":
					{
						if (!xmlReader.IsEmptyElement)
						{
							xmlReader.Read();
							string value = xmlReader.Value;
							policy.PolicyId = value;
						}
						break;
					}
					case "RetentionId":
					{
						if (!xmlReader.IsEmptyElement)
						{
							xmlReader.Read();
							string value = xmlReader.Value;
							policy.PolicyName = value;
						}
						break;
					}
					case "RetentionPeriod":
					{
						if (!xmlReader.IsEmptyElement)
						{
							xmlReader.Read();
							string value = xmlReader.Value;
							// Convert.ToInt32 turns "30" into 30. Empty or non-numeric text throws
							// FormatException, and a number beyond the Int32 range throws
							// OverflowException.
							policy.RetentionDays = Convert.ToInt32(value);
						}
						break;
					}
					case "Type":
					{
						if (!xmlReader.IsEmptyElement)
						{
							xmlReader.Read();
							string value = xmlReader.Value;
							policy.FolderType = DistinguishedPropertySetEnumParser.Parse(value);
						}
						break;
					}
					case "RetentionAction":
					{
						if (!xmlReader.IsEmptyElement)
						{
							xmlReader.Read();
							string value = xmlReader.Value;
							policy.Action = RetentionActionEnumParser.Parse(value);
						}
						break;
					}
					case "Description":
					{
						if (!xmlReader.IsEmptyElement)
						{
							xmlReader.Read();
							string value = xmlReader.Value;
							policy.Comment = value;
						}
						break;
					}
					case "IsVisible":
					{
						if (!xmlReader.IsEmptyElement)
						{
							xmlReader.Read();
							string value = xmlReader.Value;
							// Convert.ToBoolean accepts only true or false, in any letter case;
							// "1" or "yes" throw FormatException.
							policy.IsVisible = Convert.ToBoolean(value);
						}
						break;
					}
					case "OptedInto":
					{
						if (!xmlReader.IsEmptyElement)
						{
							xmlReader.Read();
							string value = xmlReader.Value;
							policy.IsOptional = Convert.ToBoolean(value);
						}
						break;
					}
					case "IsArchive":
					{
						// IsArchive breaks out early on an empty element, which has the same
						// effect as the guarded form used in the cases above.
						if (xmlReader.IsEmptyElement)
						{
							break;
						}
						xmlReader.Read();
						string value = xmlReader.Value;
						policy.IsArchive = Convert.ToBoolean(value);
						break;
					}
					}
				}
				if (!HasElementName)
				{
					continue;
				}
				base.AdvanceReader(xmlReader);
			}
			while (base.CanReadElement(xmlReader));
		}
	}
}
