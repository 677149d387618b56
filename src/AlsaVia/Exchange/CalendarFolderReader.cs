/*
 * Reads a calendar folder element into a CalendarPermission. SharingEffectiveRights and
 * PermissionSet are handled here. Every other element goes to a shared FolderBaseReader2, which
 * fills the folder fields of the same object. Like the other readers here, instances are shared
 * through ElementObjectRegistry.
 */
namespace AlsaVia.Exchange
{
	using System;
	using System.Xml;

	using AlsaVia.Exchange;

	/// <summary>
	/// Converts XML nodes to class objects. Backing code for web services.
	/// </summary>
	internal class CalendarFolderReader : ElementReader<CalendarPermission>
	{
		private FolderBaseReader2 folderReader;
		private CalendarPermissionSetReader permissionSetReader;
		
		public CalendarFolderReader(string elementName) :
			base(elementName)
		{
			// Fetched once rather than per element, because the default branch below calls it for
			// each unmatched element.
			folderReader = FolderBaseReader2.GetOrCreate(null);
		}
		
		public static CalendarFolderReader GetOrCreate(string elementName)
		{
			CalendarFolderReader reader = ElementObjectRegistry.FindElement<CalendarFolderReader>(elementName);
			if (reader == null)
			{
				reader = new CalendarFolderReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}


		public override void ReadContent(XmlReader xmlReader, CalendarPermission permission)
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
						case "SharingEffectiveRights":
							// An empty element leaves ReadAccess and IsReadAccessSet unchanged.
							// Otherwise Read moves onto the child text node, and its Value is
							// parsed.
							if (!xmlReader.IsEmptyElement)
							{
								xmlReader.Read();
								string value = xmlReader.Value;
								permission.ReadAccess = CalendarPermissionReadAccessTypeParser.ParseCalendarPermissionReadAccessType(value);
								permission.IsReadAccessSet = true;
							}
							break;
						case "PermissionSet":
							permissionSetReader = CalendarPermissionSetReader.GetOrCreate("PermissionSet");
							// The element's subtree is read into a new object that replaces any
							// earlier Levels.
							permission.Levels = permissionSetReader.CreateAndRead(xmlReader.ReadSubtree());
							SkipAttributesOfElement(xmlReader, "PermissionSet");
							break;
						default:
							folderReader.ReadFolder(xmlReader, permission);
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
