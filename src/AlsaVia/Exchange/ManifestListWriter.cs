using System.Xml;

namespace AlsaVia.Exchange
{
	#region Using Directives


	#endregion Using Directives

	/// <summary>
	/// Writes a chunked-data response: the status content, then each chunk as a base64 Manifest
	/// inside one Manifests element.
	/// </summary>
	internal class ManifestListWriter : ElementWriter<ChunkedDataResponse>	{
		private ResponseMessageSerializer2 responseSerializer;

		public ManifestListWriter(string elementName, string xmlNamespace)
			: base(elementName, xmlNamespace)
		{
			this.responseSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}

		public static ManifestListWriter GetCached(string elementName, string xmlNamespace)
		{
			ManifestListWriter writer = NamespacedObjectRegistry.FindObject<ManifestListWriter>(xmlNamespace + "/" + elementName);
			if (writer == null)
			{
				writer = new ManifestListWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		public override void WriteXml(XmlWriter xmlWriter, ChunkedDataResponse response)
		{
			if (this.ElementName != null)
			{
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			}
			this.responseSerializer.WriteContent(xmlWriter, response);
			// A null chunk array leaves out Manifests; an empty array still writes an empty
			// Manifests element.
			if (response.Chunks != null)
			{
				xmlWriter.WriteStartElement("m", "Manifests", "http://schemas.microsoft.com/exchange/services/2006/messages");
				byte[][] manifests = response.Chunks;
				// Chunks are written in array order, one Manifest per entry, so the output order
				// matches the array.
				for (int j = 0; j < manifests.Length; j++)
				{
					byte[] manifest = manifests[j];
					ValueWriter.WriteBase64(xmlWriter, manifest, "Manifest", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
				}
				xmlWriter.WriteEndElement();
			}
			if (this.ElementName != null)
			{
				xmlWriter.WriteEndElement();
			}
		}	}
}
