/*
 * Writes a UserConfigurationResponse: shared response content, then the Configuration as an
 * m:UserConfiguration child when it is not null, with its body handed to
 * UserConfigurationSerializer.
 */
using System.Xml;
using System.Xml.Serialization;
namespace AlsaVia.Exchange 
{
	internal class UserConfigurationResponseSerializer : ElementWriter<UserConfigurationResponse> 
	{
		private ResponseMessageSerializer2 _rootNodeDef;
		private UserConfigurationSerializer userConfigurationSerializer_;

		public UserConfigurationResponseSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) 
		{
			// Created with a null name so its content merges into this element ahead of
			// UserConfiguration.
			_rootNodeDef = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}

		public static UserConfigurationResponseSerializer GetOrCreate(string elementName, string xmlNamespace)  
		{
			UserConfigurationResponseSerializer serializer = NamespacedObjectRegistry.FindObject<UserConfigurationResponseSerializer>(xmlNamespace + "/" + elementName);
			if (serializer == null) 
			{
				serializer = new UserConfigurationResponseSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(serializer);
			}
			return serializer;
		}

		public override void WriteXml(XmlWriter writer, UserConfigurationResponse response) 
		{
			if (ElementName != null) 
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			_rootNodeDef.WriteContent(writer, response);
			//UserConfiguration
			if (response.Configuration != null) 
			{
				// The element name is in the messages namespace, while UserConfigurationSerializer
				// writes the children inside it in the types namespace.
				userConfigurationSerializer_ = UserConfigurationSerializer.GetOrCreate("UserConfiguration", "http://schemas.microsoft.com/exchange/services/2006/messages");
				userConfigurationSerializer_.WriteXml(writer, response.Configuration);
			}
			if (ElementName != null) 
			{
				writer.WriteEndElement();
			}
		}
	}
}
