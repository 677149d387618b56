/*
 * Reads a DownloadItemsResponse. HasChanged text becomes IsComplete, PictureData text is decoded
 * from base64 into Content, and every other element or attribute goes to the
 * ResponseMessageReader2 obtained in the constructor. Comparing a null name with == to a literal
 * is simply false, so no null check is needed before these branches.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class PictureDataReader : ElementReader<DownloadItemsResponse>
	{
		private ResponseMessageReader2 responseReader;

		public PictureDataReader(string name) : base(name)
		{
			responseReader = ResponseMessageReader2.GetInstance(null);
		}

		public static PictureDataReader GetOrCreate(string name)
		{
			PictureDataReader instance = ElementObjectRegistry.FindElement<PictureDataReader>(name);
			if (instance == null)
			{
				instance = new PictureDataReader(name);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader xmlReader, DownloadItemsResponse response)
		{
			if (base.ReadUntilElement(xmlReader))
			{
				base.AdvanceReader(xmlReader);
			}
			do
			{
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
				{
					string empty = xmlReader.LocalName;
					if (empty == "HasChanged")
					{
						if (!xmlReader.IsEmptyElement)
						{
							xmlReader.Read();
							string value = xmlReader.Value;
							// Convert.ToBoolean accepts "true" or "false" in any letter case, with
							// surrounding whitespace; text such as "1" throws FormatException.
							response.IsComplete = Convert.ToBoolean(value);
						}
					}
					else if (empty == "PictureData")
					{
						if (!xmlReader.IsEmptyElement)
						{
							xmlReader.Read();
							string value = xmlReader.Value;
							// FromBase64String throws FormatException on text that is not valid
							// base64. For example, "AQID" gives Content the three bytes 1, 2, 3.
							response.Content = Convert.FromBase64String(value);
						}
					}
					else
					{
						responseReader.ReadContent(xmlReader, response);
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
