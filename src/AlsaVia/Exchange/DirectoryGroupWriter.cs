/*
 * Writes a FederatedGroup's properties as a fixed sequence of child elements in the types
 * namespace, with an optional wrapper around them. The element names are fixed strings chosen here
 * and are not taken from the property names: Id is written as Alias, DisplayName as CalendarUrl,
 * Email as DisplayName, and so on down the list. Some entries are controlled by separate boolean
 * flags on the group, and the order of the calls sets the order of the children in the output.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class DirectoryGroupWriter : ElementWriter<FederatedGroup>
	{
		public DirectoryGroupWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
		}

		public static DirectoryGroupWriter GetOrCreate(string elementName, string xmlNamespace)
		{
			var obj = NamespacedObjectRegistry.FindObject<DirectoryGroupWriter>(xmlNamespace + "/" + elementName);
			if (obj == null)
			{
				obj = new DirectoryGroupWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(obj);
			}
			return obj;
		}

		public override void WriteXml(XmlWriter writer, FederatedGroup group)
		{
			if (base.ElementName != null)
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(base.XmlNamespace), base.ElementName, base.XmlNamespace);
			}
			// Each call pairs a property with a literal element name. Renaming a property does not
			// change the output, but editing these strings or reordering these lines does.
			ValueWriter.WriteString(writer, group.Id, "Alias", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(writer, group.DisplayName, "CalendarUrl", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(writer, group.Email, "DisplayName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(writer, group.Alias, "ExternalDirectoryObjectId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			// GroupType is written only when IsEnabled is true. The flag and the written value are
			// two separate properties.
			if (group.IsEnabled)
			{
				ValueWriter.WriteEnum(writer, group.GroupType, "GroupType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			ValueWriter.WriteString(writer, group.Description, "InboxUrl", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			// Each boolean or date below is controlled by a different flag: AllowExternal controls
			// IsMember, which is written from IsHidden; IsArchived controls IsPinned, written from
			// RequiresApproval; and IsDeleted controls JoinDate, written from CreatedOn.
			if (group.AllowExternal)
			{
				ValueWriter.WriteBoolean(writer, group.IsHidden, "IsMember", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (group.IsArchived)
			{
				ValueWriter.WriteBoolean(writer, group.RequiresApproval, "IsPinned", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (group.IsDeleted)
			{
				ValueWriter.WriteDateTime(writer, group.CreatedOn, "JoinDate", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			// The last four string elements are written whether or not any of the flags above are
			// set.
			ValueWriter.WriteString(writer, group.Owner, "LegacyDn", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(writer, group.Location, "PeopleUrl", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(writer, group.Phone, "PhotoUrl", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(writer, group.Website, "SmtpAddress", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (base.ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
	}
}
