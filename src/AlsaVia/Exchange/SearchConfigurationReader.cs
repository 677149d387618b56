/*
 * Reads a GetDiscoverySearchRequest from an XML element. SearchId text is copied, while
 * ExpandGroupMembership and InPlaceHoldConfigurationOnly are parsed with XmlConvert.ToBoolean,
 * each also setting a companion flag. Other element names go to the shared common reader, and
 * GetOrCreate reuses the instance registered for the element name.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class SearchConfigurationReader : ElementReader<GetDiscoverySearchRequest>
	{
		private ReaderBase commonReader;

		#region ////| CONSTRUCTOR |//////////////////////////////////////////////

		///<summary>Default public constructor for this strongly-typed class</summary>
		public SearchConfigurationReader(string elementName)
			: base(elementName)
		{
			commonReader = ReaderBase.GetOrCreate(null);
		}

		#endregion CONSTRUCTOR

		public static SearchConfigurationReader GetOrCreate(string elementName)
		{
			SearchConfigurationReader instance = ElementObjectRegistry.FindElement<SearchConfigurationReader>(elementName);
			if (instance == null)
			{
				instance = new SearchConfigurationReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		///<summary>Method for reading XML with a reader</summary>
		public override void ReadContent(XmlReader reader, GetDiscoverySearchRequest request)
		{
			if (ReadUntilElement(reader))
				AdvanceReader(reader);
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					switch (reader.LocalName)
					{
						// A self-closing SearchId leaves the property as it was; an open and close
						// pair with nothing inside stores an empty string.
						case "SearchId":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string searchId = reader.Value;
								request.SearchId = searchId;
							}
							break;

						case "ExpandGroupMembership":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string expandGroupMembership = reader.Value;
								// XmlConvert.ToBoolean throws on text other than "true", "false", "1"
								// or "0"; the flag below is set only after it succeeds.
								request.IncludeStatistics = XmlConvert.ToBoolean(expandGroupMembership);
								request.IncludeQuery = true;
							}
							break;

						case "InPlaceHoldConfigurationOnly":
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string inPlaceHoldConfigurationOnly = reader.Value;
								// XmlConvert.ToBoolean is case-sensitive, so "True" throws
								// FormatException here while "1" gives IncludeMailboxes true and
								// then IncludeHoldStatus true.
								request.IncludeMailboxes = XmlConvert.ToBoolean(inPlaceHoldConfigurationOnly);
								request.IncludeHoldStatus = true;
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
