/*
 * Reads an item sync response into an ItemsResponse, mirroring SyncFolderHierarchyReader.
 * SyncState becomes Cursor, IncludesLastItemInRange sets IsTruncated and IsComplete, and
 * ItemChangesReader reads Changes into Items. Every other element or attribute node is passed to a
 * ResponseMessageReader2 created in the constructor, which reads into the same response.
 */
namespace AlsaVia.Exchange
{
	using System;
	using System.Xml;

	using AlsaVia.Exchange;

	/// <summary>
	/// Converts XML nodes to class objects. Backing code for web services.
	/// </summary>
	internal class SyncStateResponseReader : ElementReader<ItemsResponse>
	{
		private ResponseMessageReader2 responseReader;
		private ItemChangesReader changesReader;
		
		public SyncStateResponseReader(string elementName) :
			base(elementName)
		{
			responseReader = ResponseMessageReader2.GetInstance(null);
		}
		
		public static SyncStateResponseReader GetOrCreate(string elementName)
		{
			SyncStateResponseReader reader = ElementObjectRegistry.FindElement<SyncStateResponseReader>(elementName);
			if (reader == null)
			{
				reader = new SyncStateResponseReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}


		public override void ReadContent(XmlReader xmlReader, ItemsResponse response)
		{
			if (ReadUntilElement(xmlReader))
			{
				AdvanceReader(xmlReader);
			}
			do
			{
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
				{
					switch (xmlReader.LocalName)
					{
						case "SyncState":
							// An empty SyncState element is skipped, keeping the previous Cursor.
							if (!xmlReader.IsEmptyElement)
							{
								xmlReader.Read();
								string value = xmlReader.Value;
								response.Cursor = value;
							}
							break;
						case "IncludesLastItemInRange":
							if (!xmlReader.IsEmptyElement)
							{
								xmlReader.Read();
								string value = xmlReader.Value;
								// Text such as "True" or "false" converts regardless of case,
								// while "1" or "0" throws FormatException. IsComplete is set to
								// true whatever the parsed value is.
								response.IsTruncated = Convert.ToBoolean(value);
								response.IsComplete = true;
							}
							break;
						case "Changes":
							changesReader = ItemChangesReader.GetOrCreate("Changes");
							// The subtree reader keeps ItemChangesReader inside the Changes
							// element, and the list it builds replaces any earlier Items.
							response.Items = changesReader.CreateAndRead(xmlReader.ReadSubtree());
							SkipAttributesOfElement(xmlReader, "Changes");
							break;
						default:
							responseReader.ReadContent(xmlReader, response);
							break;
					}
				}
				if (HasElementName)
				{
					AdvanceReader(xmlReader);
				}
			}
			while (CanReadElement(xmlReader));
		}

	}
}
