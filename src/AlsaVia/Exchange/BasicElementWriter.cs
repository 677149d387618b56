using System.Xml;

namespace AlsaVia.Exchange
{
	#region Using Directives


	#endregion Using Directives

	/// <summary>
	/// Writes one apply-rules response as its wrapper element around the shared response status
	/// content, with nothing else added.
	/// </summary>
	internal class BasicElementWriter : ElementWriter<ApplyRulesResponse>	{
		private ResponseMessageSerializer2 responseSerializer;

		public BasicElementWriter(string elementName, string xmlNamespace)
			: base(elementName, xmlNamespace)
		{
			this.responseSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}

		/// <summary>
		/// Returns the one writer registered under "namespace/elementName", creating and
		/// registering it on first use, so later calls with the same pair reuse it.
		/// </summary>
		public static BasicElementWriter GetCached(string elementName, string xmlNamespace)
		{
			BasicElementWriter writer = NamespacedObjectRegistry.FindObject<BasicElementWriter>(xmlNamespace + "/" + elementName);
			if (writer == null)
			{
				writer = new BasicElementWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		public override void WriteXml(XmlWriter xmlWriter, ApplyRulesResponse response)
		{
			// A null element name writes the content inline with no wrapper; the end-element check
			// below must stay matched with this one.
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
