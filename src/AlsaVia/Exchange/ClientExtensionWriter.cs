using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	#region Using Directives


	#endregion Using Directives

	/// <summary>
	/// Writes one client extension as a series of child elements whose order is fixed by the order
	/// of the calls below.
	/// </summary>
	internal class ClientExtensionWriter : ElementWriter<ClientExtension>	{
		public ClientExtensionWriter(string elementName, string xmlNamespace)
			: base(elementName, xmlNamespace)
		{
		}

		public static ClientExtensionWriter GetCached(string elementName, string xmlNamespace)
		{
			ClientExtensionWriter writer = NamespacedObjectRegistry.FindObject<ClientExtensionWriter>(xmlNamespace + "/" + elementName);
			if (writer == null)
			{
				writer = new ClientExtensionWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		public override void WriteXml(XmlWriter xmlWriter, ClientExtension extension)
		{
			if (this.ElementName != null)
			{
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			}
			// Each boolean or enum child is written only when its guarding flag is set; when the
			// flag is clear the element is left out rather than written as false or a default
			// value.
			if (extension.IsMandatory)
			{
				ValueWriter.WriteBoolean(xmlWriter, extension.IsEnabled, "IsAvailable", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			}
			if (extension.IsReadOnly)
			{
				ValueWriter.WriteBoolean(xmlWriter, extension.IsVisible, "IsMandatory", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			}
			if (extension.IsLocked)
			{
				ValueWriter.WriteBoolean(xmlWriter, extension.IsDefault, "IsEnabledByDefault", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			}
			if (extension.HasProvidedTo)
			{
				ValueWriter.WriteEnum(xmlWriter, extension.ProvidedTo, "ProvidedTo", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			}
			if (extension.HasExtensionType)
			{
				ValueWriter.WriteEnum(xmlWriter, extension.ExtensionType, "Type", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			}
			if (extension.HasScope)
			{
				ValueWriter.WriteEnum(xmlWriter, extension.Scope, "Scope", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			}
			// These strings are written unconditionally with NameOnly options; null handling is
			// left to ValueWriter.
			ValueWriter.WriteString(xmlWriter, extension.ExtensionId, "MarketplaceAssetId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			ValueWriter.WriteString(xmlWriter, extension.Label, "MarketplaceContentMarket", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			ValueWriter.WriteString(xmlWriter, extension.Description, "AppStatus", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			ValueWriter.WriteString(xmlWriter, extension.Url, "Etoken", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			// A null rules array leaves out SpecificUsers; each entry becomes a String child, in
			// array order.
			if (extension.Rules != null)
			{
				xmlWriter.WriteStartElement("t", "SpecificUsers", "http://schemas.microsoft.com/exchange/services/2006/types");
				string[] users = extension.Rules;
				for (int j = 0; j < users.Length; j++)
				{
					string user = users[j];
					ValueWriter.WriteString(xmlWriter, user, "String", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
				}
				xmlWriter.WriteEndElement();
			}
			// The Manifest is written last, after SpecificUsers, so the element order must stay as
			// it is.
			ValueWriter.WriteBase64(xmlWriter, extension.Content, "Manifest", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (this.ElementName != null)
			{
				xmlWriter.WriteEndElement();
			}
		}	}
}
