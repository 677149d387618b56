using System;
using System.Xml;


namespace AlsaVia.Exchange
{
	#region Request_Obj(s)

	internal class ServerVersionInfoWriter: ElementWriter<SerializedOptions>
	{
		
		public ServerVersionInfoWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{}
		/// <summary>
		/// Writers are cached under the key namespace + "/" + element name, e.g.
		/// "ns/ServerVersionInfo"; a second call with the same pair returns the registered
		/// instance, so writers are shared and must not hold per-call state.
		/// </summary>
		public static ServerVersionInfoWriter GetOrCreate(string elementName, string xmlNamespace)
		{
			ServerVersionInfoWriter writer;
			writer = NamespacedObjectRegistry.FindObject<ServerVersionInfoWriter>(xmlNamespace + "/" + elementName);
			if (writer == null)
			{
				writer = new ServerVersionInfoWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}
		public override void WriteXml(System.Xml.XmlWriter writer, SerializedOptions value)
		{
			// A null ElementName makes the writer emit only the child content, letting a caller
			// embed it inside an element it has already opened; the matching end tag is likewise
			// skipped.
			if (ElementName != null)
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			// Each of the four version numbers is written only when its Is...Set flag is true, so
			// an unset number is left out rather than written as zero; order follows the schema
			// sequence MajorVersion, MinorVersion, MajorBuildNumber, MinorBuildNumber, and Version
			// must come after them.
			if (value.IsWidthSet)
			{
				ValueWriter.WriteInt(writer, value.Width, "MajorVersion", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			}
			if (value.IsHeightSet)
			{
				ValueWriter.WriteInt(writer, value.Height, "MinorVersion", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			}
			if (value.IsDepthSet)
			{
				ValueWriter.WriteInt(writer, value.Depth, "MajorBuildNumber", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			}
			if (value.IsCountSet)
			{
				ValueWriter.WriteInt(writer, value.Count, "MinorBuildNumber", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			}
			// Version is written unconditionally, whatever the four flags say.
			ValueWriter.WriteNullableString(writer, value.Label, "Version", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			if (ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
	}
	internal class TimeZoneWriter: ElementWriter<SerializedElementWithAttributes>
	{
		private TimeZoneDefinitionDetailsWriter timeZoneDefinitionWriter;
		
		public TimeZoneWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{}
		public static TimeZoneWriter GetOrCreate(string elementName, string xmlNamespace)
		{
			TimeZoneWriter writer;
			writer = NamespacedObjectRegistry.FindObject<TimeZoneWriter>(xmlNamespace + "/" + elementName);
			if (writer == null)
			{
				writer = new TimeZoneWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}
		public override void WriteXml(System.Xml.XmlWriter writer, SerializedElementWithAttributes value)
		{
			if (ElementName != null)
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			if (value.Value != null)
			{
				// The definition writer is fetched on each call and kept in a field, so concurrent
				// calls on this shared cached writer overwrite the same field; use a local if that
				// matters.
				timeZoneDefinitionWriter = TimeZoneDefinitionDetailsWriter.GetCached("TimeZoneDefinition", "http://schemas.microsoft.com/exchange/services/2006/types");
				timeZoneDefinitionWriter.WriteXml(writer, value.Value);
			}
			if (ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
	}
	internal class ConnectingSidWriter: ElementWriter<SerializedWrapperWithAttributes>
	{
		private UserIdWriter connectingSidWriter;
		
		public ConnectingSidWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{}
		public static ConnectingSidWriter GetOrCreate(string elementName, string xmlNamespace)
		{
			ConnectingSidWriter writer;
			writer = NamespacedObjectRegistry.FindObject<ConnectingSidWriter>(xmlNamespace + "/" + elementName);
			if (writer == null)
			{
				writer = new ConnectingSidWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}
		public override void WriteXml(System.Xml.XmlWriter writer, SerializedWrapperWithAttributes value)
		{
			if (ElementName != null)
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			if (value.Error != null)
			{
				// ConnectingSID content is taken from the member named Error; when it is null the
				// wrapper element is written empty (or nothing at all when ElementName is null).
				connectingSidWriter = UserIdWriter.Create("ConnectingSID", "http://schemas.microsoft.com/exchange/services/2006/types");
				connectingSidWriter.WriteXml(writer, value.Error);
			}
			if (ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
	}
	internal class ExchangeVersionWriter: ElementWriter<SerializedVersionedElement>
	{
		
		public ExchangeVersionWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{}
		public static ExchangeVersionWriter GetOrCreate(string elementName, string xmlNamespace)
		{
			ExchangeVersionWriter writer;
			writer = NamespacedObjectRegistry.FindObject<ExchangeVersionWriter>(xmlNamespace + "/" + elementName);
			if (writer == null)
			{
				writer = new ExchangeVersionWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}
		public override void WriteXml(System.Xml.XmlWriter writer, SerializedVersionedElement value)
		{
			if (ElementName != null)
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			// Version is always written, with no set flag guarding it.
			ValueWriter.WriteEnum(writer, value.Version, "Version", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			if (ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
	}
	internal class RolesWriter: ElementWriter<SerializedStringPair>
	{
		
		public RolesWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{}
		public static RolesWriter GetOrCreate(string elementName, string xmlNamespace)
		{
			RolesWriter writer;
			writer = NamespacedObjectRegistry.FindObject<RolesWriter>(xmlNamespace + "/" + elementName);
			if (writer == null)
			{
				writer = new RolesWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}
		public override void WriteXml(System.Xml.XmlWriter writer, SerializedStringPair value)
		{
			if (ElementName != null)
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			// A null list omits the UserRoles element entirely, while an empty list writes an
			// empty UserRoles element; the two cases produce different XML.
			if (value.Names != null)
			{
				// The prefix "t" is hard-coded here instead of being looked up for the namespace
				// as the outer element is.
				writer.WriteStartElement("t", "UserRoles", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach (string role in value.Names)
				{
					ValueWriter.WriteNullableString(writer, role, "Role", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
				}
				writer.WriteEndElement();
			}
			// Same rule as for UserRoles: null omits ApplicationRoles, empty writes it with no
			// Role children.
			if (value.Values != null)
			{
				writer.WriteStartElement("t", "ApplicationRoles", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach (string role in value.Values)
				{
					ValueWriter.WriteNullableString(writer, role, "Role", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
				}
				writer.WriteEndElement();
			}
			if (ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
	}
	internal class StringListWriter: ElementWriter<SerializedStringList>
	{
		
		public StringListWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{}
		public static StringListWriter GetOrCreate(string elementName, string xmlNamespace)
		{
			StringListWriter writer;
			writer = NamespacedObjectRegistry.FindObject<StringListWriter>(xmlNamespace + "/" + elementName);
			if (writer == null)
			{
				writer = new StringListWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}
		public override void WriteXml(System.Xml.XmlWriter writer, SerializedStringList value)
		{
			if (ElementName != null)
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			// A null or empty list both yield the wrapper alone with no String children.
			if (value.Items != null)
			{
				foreach (string item in value.Items)
				{
					ValueWriter.WriteNullableString(writer, item, "String", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
				}
			}
			if (ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
	}
	
	#endregion
}
