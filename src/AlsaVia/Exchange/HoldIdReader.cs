/*
 * Reads a single HoldId text value from an XML element into a GetHoldStatusRequest and passes any
 * other element name to the shared common reader. GetOrCreate reuses the instance registered under
 * the element name and registers a new one only when none is found.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class HoldIdReader : ElementReader<GetHoldStatusRequest>
	{
		private ReaderBase commonReader;

		#region ////| CONSTRUCTOR |//////////////////////////////////////////////

		///<summary>Default public constructor for this strongly-typed class</summary>
		public HoldIdReader(string elementName)
			: base(elementName)
		{
			commonReader = ReaderBase.GetOrCreate(null);
		}

		#endregion CONSTRUCTOR

		public static HoldIdReader GetOrCreate(string elementName)
		{
			HoldIdReader instance = ElementObjectRegistry.FindElement<HoldIdReader>(elementName);
			if (instance == null)
			{
				instance = new HoldIdReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		///<summary>Method for reading XML with a reader</summary>
		public override void ReadContent(XmlReader reader, GetHoldStatusRequest request)
		{
			if (ReadUntilElement(reader))
				AdvanceReader(reader);
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					switch (reader.LocalName)
					{
						case "HoldId":
							// A self-closing <HoldId/> is skipped and leaves HoldId as it was,
							// while <HoldId></HoldId> reads the end tag and stores an empty
							// string.
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string holdId = reader.Value;
								request.HoldId = holdId;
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
