/*
 * Writes a DelegatePermissions object as an element that holds one permission-level child for each
 * folder whose matching Is...Set flag is true. The six checks run in a fixed order, so children
 * appear as calendar, tasks, inbox, contacts, notes, then journal. Each level is written as an
 * enum value in the types namespace. Instances come from GetOrCreate, which caches them by
 * namespace and element name.
 */
using System.Xml;
using System.Xml.Serialization;
namespace AlsaVia.Exchange 
{
	internal class DelegatePermissionsSerializer : ElementWriter<DelegatePermissions> 
	{
		public DelegatePermissionsSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) 
		{
		}

		public static DelegatePermissionsSerializer GetOrCreate(string elementName, string xmlNamespace)  
		{
			// The lookup key is the namespace, a slash, then the element name: "ns" and
			// "DelegatePermissions" give "ns/DelegatePermissions", and a null name gives "ns/".
			DelegatePermissionsSerializer serializer = NamespacedObjectRegistry.FindObject<DelegatePermissionsSerializer>(xmlNamespace + "/" + elementName);
			if (serializer == null) 
			{
				serializer = new DelegatePermissionsSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}

		public override void WriteXml(XmlWriter writer, DelegatePermissions permissions) 
		{
			if (ElementName != null) 
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			// A level whose flag is false is left out entirely, so a permissions object with no
			// flags set yields an empty element.
			if (permissions.IsCalendarSet) 
			{
				ValueWriter.WriteEnum(writer, permissions.CalendarLevel, "CalendarFolderPermissionLevel", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (permissions.IsTasksSet) 
			{
				ValueWriter.WriteEnum(writer, permissions.TasksLevel, "TasksFolderPermissionLevel", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (permissions.IsInboxSet) 
			{
				ValueWriter.WriteEnum(writer, permissions.InboxLevel, "InboxFolderPermissionLevel", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (permissions.IsContactsSet) 
			{
				ValueWriter.WriteEnum(writer, permissions.ContactsLevel, "ContactsFolderPermissionLevel", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (permissions.IsNotesSet) 
			{
				ValueWriter.WriteEnum(writer, permissions.NotesLevel, "NotesFolderPermissionLevel", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (permissions.IsJournalSet) 
			{
				ValueWriter.WriteEnum(writer, permissions.JournalLevel, "JournalFolderPermissionLevel", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (ElementName != null) 
			{
				writer.WriteEndElement();
			}
		}
	}
}
