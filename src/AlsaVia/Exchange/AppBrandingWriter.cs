using System.Xml;

namespace AlsaVia.Exchange
{
	#region Using Directives


	#endregion Using Directives

	/// <summary>
	/// Writes a calendar-sync response: the status content, then four string children in a fixed
	/// order.
	/// </summary>
	internal class AppBrandingWriter : ElementWriter<CalendarSyncResponse>	{
		private ResponseMessageSerializer2 responseSerializer;

		public AppBrandingWriter(string elementName, string xmlNamespace)
			: base(elementName, xmlNamespace)
		{
			this.responseSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}

		public static AppBrandingWriter GetCached(string elementName, string xmlNamespace)
		{
			AppBrandingWriter writer = NamespacedObjectRegistry.FindObject<AppBrandingWriter>(xmlNamespace + "/" + elementName);
			if (writer == null)
			{
				writer = new AppBrandingWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		public override void WriteXml(XmlWriter xmlWriter, CalendarSyncResponse response)
		{
			if (this.ElementName != null)
			{
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			}
			this.responseSerializer.WriteContent(xmlWriter, response);
			// These four calls set the element order ImageBase64, EmailText, PortalText,
			// DisclaimerText, so reordering them changes the output. Null handling for each is
			// left to ValueWriter with Default2.
			ValueWriter.WriteString(xmlWriter, response.SyncState, "ImageBase64", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
			ValueWriter.WriteString(xmlWriter, response.Timestamp, "EmailText", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
			ValueWriter.WriteString(xmlWriter, response.Cursor, "PortalText", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
			ValueWriter.WriteString(xmlWriter, response.Token, "DisclaimerText", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
			if (this.ElementName != null)
			{
				xmlWriter.WriteEndElement();
			}
		}	}
}
