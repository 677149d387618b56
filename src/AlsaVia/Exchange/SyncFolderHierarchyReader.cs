/*
 * Reads a folder hierarchy sync response into a ChoiceResponse. SyncState,
 * IncludesLastFolderInRange and Changes are handled here, with Changes read by
 * FolderChangesReader. Every other element or attribute node goes to a ResponseMessageReader2
 * created in the constructor, which reads the general response fields into the same object.
 */
namespace AlsaVia.Exchange
{
	using System;
	using System.Xml;

	using AlsaVia.Exchange;

	/// <summary>
	/// Converts XML nodes to class objects. Backing code for web services.
	/// </summary>
	internal class SyncFolderHierarchyReader : ElementReader<ChoiceResponse>
	{
		private ResponseMessageReader2 responseReader;
		private FolderChangesReader changesReader;
		
		public SyncFolderHierarchyReader(string elementName) :
			base(elementName)
		{
			// Fetched once because the default branch calls it directly for each node this reader
			// does not match.
			responseReader = ResponseMessageReader2.GetInstance(null);
		}
		
		public static SyncFolderHierarchyReader GetOrCreate(string elementName)
		{
			SyncFolderHierarchyReader reader = ElementObjectRegistry.FindElement<SyncFolderHierarchyReader>(elementName);
			if (reader == null)
			{
				reader = new SyncFolderHierarchyReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}


		public override void ReadContent(XmlReader xmlReader, ChoiceResponse response)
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
							// An empty SyncState leaves Cursor unchanged; otherwise the text
							// node's value is stored as is.
							if (!xmlReader.IsEmptyElement)
							{
								xmlReader.Read();
								string value = xmlReader.Value;
								response.Cursor = value;
							}
							break;
						case "IncludesLastFolderInRange":
							if (!xmlReader.IsEmptyElement)
							{
								xmlReader.Read();
								string value = xmlReader.Value;
								// Convert.ToBoolean accepts only "true" or "false", ignoring case,
								// so "1" throws FormatException. IsComplete marks that IsTruncated
								// was read, whatever its value.
								response.IsTruncated = Convert.ToBoolean(value);
								response.IsComplete = true;
							}
							break;
						case "Changes":
							changesReader = FolderChangesReader.GetOrCreate("Changes");
							response.Choices = changesReader.CreateAndRead(xmlReader.ReadSubtree());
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
