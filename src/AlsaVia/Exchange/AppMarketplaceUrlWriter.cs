using System.Xml;

namespace AlsaVia.Exchange
{
	#region Using Directives


	#endregion Using Directives

	/// <summary>
	/// Writes an attachment-data response: the status content, then its content id as the
	/// AppMarketplaceUrl element.
	/// </summary>
	internal class AppMarketplaceUrlWriter : ElementWriter<AttachmentDataResponse>	{
		private ResponseMessageSerializer2 responseSerializer;

		public AppMarketplaceUrlWriter(string elementName, string xmlNamespace)
			: base(elementName, xmlNamespace)
		{
			this.responseSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}

		public static AppMarketplaceUrlWriter GetCached(string elementName, string xmlNamespace)
		{
			AppMarketplaceUrlWriter writer = NamespacedObjectRegistry.FindObject<AppMarketplaceUrlWriter>(xmlNamespace + "/" + elementName);
			if (writer == null)
			{
				writer = new AppMarketplaceUrlWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		public override void WriteXml(XmlWriter xmlWriter, AttachmentDataResponse response)
		{
			if (this.ElementName != null)
			{
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			}
			this.responseSerializer.WriteContent(xmlWriter, response);
			// Written with no null check here; what a null content id produces is decided by
			// ValueWriter with the Default2 options.
			ValueWriter.WriteString(xmlWriter, response.ContentId, "AppMarketplaceUrl", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
			if (this.ElementName != null)
			{
				xmlWriter.WriteEndElement();
			}
		}	}
}
