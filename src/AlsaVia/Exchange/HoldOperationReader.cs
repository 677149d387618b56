/*
 * Maps the child elements of one XML element onto a SetHoldRequest. Text children are copied to
 * string properties, and ActionType goes through HoldActionTypeParser. Mailboxes gathers its
 * String children into an array, and two boolean children set a parsed value plus a companion
 * flag. Names the switch does not handle go to the shared common reader, and the loop keeps
 * advancing until CanReadElement stops it. GetOrCreate hands back the registered instance for a
 * name or creates and registers one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class HoldOperationReader : ElementReader<SetHoldRequest>
	{
		private ReaderBase commonReader;

		#region ////| CONSTRUCTOR |//////////////////////////////////////////////

		///<summary>Default public constructor for this strongly-typed class</summary>
		public HoldOperationReader(string elementName)
			: base(elementName)
		{
			commonReader = ReaderBase.GetOrCreate(null);
		}

		#endregion CONSTRUCTOR

		public static HoldOperationReader GetOrCreate(string elementName)
		{
			HoldOperationReader instance = ElementObjectRegistry.FindElement<HoldOperationReader>(elementName);
			if (instance == null)
			{
				instance = new HoldOperationReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		///<summary>Method for reading XML with a reader</summary>
		public override void ReadContent(XmlReader reader, SetHoldRequest request)
		{
			if (ReadUntilElement(reader))
				AdvanceReader(reader);
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					// A later duplicate of any child overwrites the value set by an earlier one,
					// since each case assigns rather than merges.
					switch (reader.LocalName)
					{
						case "ActionType":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string actionType = reader.Value;
								request.Action = HoldActionTypeParser.Parse(actionType);
							}
							break;

						case "HoldId":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string holdId = reader.Value;
								request.HoldId = holdId;
							}
							break;

						case "Query":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string query = reader.Value;
								request.Query = query;
							}
							break;

						// Only children named String are collected; when none match, Mailboxes
						// becomes an empty array rather than null, replacing any earlier value.
						case "Mailboxes":
							{
								XmlReader subReader = reader.ReadSubtree();
								List<string> list = new List<string>();
								while (HasMoreContent(subReader))
								{
									if (reader.NodeType == XmlNodeType.Element)
									{
										string localName;
										if ((localName = subReader.LocalName) != null)
										{
											if (localName == "String")
											{
												subReader.Read();
												string item = subReader.Value;
												list.Add(item);
											}
										}
									}
									AdvanceReader(subReader);
								}
								request.Mailboxes = list.ToArray();
							}
							break;

						case "Language":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string language = reader.Value;
								request.Language = language;
							}
							break;

						case "IncludeNonIndexableItems":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string includeNonIndexableItems = reader.Value;
								request.IncludeNonIndexable = System.Convert.ToBoolean(includeNonIndexableItems);
								// AllowEmptyHold is set to true whatever the parsed value, so
								// "false" still gives IncludeNonIndexable false and AllowEmptyHold
								// true.
								request.AllowEmptyHold = true;
							}
							break;

						case "Deduplication":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string deduplication = reader.Value;
								request.IncludeArchive = System.Convert.ToBoolean(deduplication);
								// IncludeArchive takes the parsed value, and IncludeRecoverable is
								// set to true only once parsing has succeeded.
								request.IncludeRecoverable = true;
							}
							break;

						case "InPlaceHoldIdentity":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string inPlaceHoldIdentity = reader.Value;
								request.Description = inPlaceHoldIdentity;
							}
							break;

						case "ItemHoldPeriod":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string itemHoldPeriod = reader.Value;
								// The ItemHoldPeriod text is kept as an unparsed string in
								// Comment.
								request.Comment = itemHoldPeriod;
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
