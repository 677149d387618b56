using System.Xml;

namespace AlsaVia.Exchange
{
	#region Using Directives


	#endregion Using Directives

	/// <summary>
	/// Writes an import-items response as its wrapper around the shared response status content,
	/// with no other children.
	/// </summary>
	internal class PlainRecordWriter : ElementWriter<ImportItemsResponse>	{
		private ResponseMessageSerializer2 responseSerializer;

		public PlainRecordWriter(string elementName, string xmlNamespace)
			: base(elementName, xmlNamespace)
		{
			this.responseSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}

		/// <summary>
		/// Keyed by "namespace/elementName", so each pair gets one shared instance for the life of
		/// the registry.
		/// </summary>
		public static PlainRecordWriter GetCached(string elementName, string xmlNamespace)
		{
			PlainRecordWriter writer = NamespacedObjectRegistry.FindObject<PlainRecordWriter>(xmlNamespace + "/" + elementName);
			if (writer == null)
			{
				writer = new PlainRecordWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		public override void WriteXml(XmlWriter xmlWriter, ImportItemsResponse response)
		{
			if (this.ElementName != null)
			{
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			}
			this.responseSerializer.WriteContent(xmlWriter, response);
			if (this.ElementName != null)
			{
				xmlWriter.WriteEndElement();
			}
		}	}
}
