/*
 * Writes a phone-call identifier element whose only child is Id, taken from profile.DisplayName
 * and placed in the types namespace. The class keeps no state beyond what its base holds.
 * GetOrCreate returns a registered instance for a namespace and element name when one exists.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	//-----------------------------------------------------------------------------
	// This is an class that represents an Exchange message element:
	//
	//	<define name="type.PhoneCallIdType">
	// 		<element name="t:Id">
	//			<ref name="type.string"/>
	//		</element>                                        
	// 	</define>
	//-----------------------------------------------------------------------------
	internal class PhoneCallIdSerializer : ElementWriter<UserProfile>
	{
		//- CONSTRUCTORS ---------------------------------------------------------------
		public PhoneCallIdSerializer(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
		}

		public static PhoneCallIdSerializer GetOrCreate(string elementName, string xmlNamespace)
		{
			// PhoneCallIdHolderSerializer requests the name PhoneCallId in the messages namespace,
			// so that pair forms the key it reuses.
			PhoneCallIdSerializer genericClass = NamespacedObjectRegistry.FindObject<PhoneCallIdSerializer>(xmlNamespace + "/" + elementName);
			if (genericClass == null)
				{
				genericClass = new PhoneCallIdSerializer(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(genericClass);
				}
			return genericClass;
		}

		//- METHODS ---------------------------------------------------------------
		public override void WriteXml(XmlWriter xmlWriter, UserProfile profile)
			{
			if (this.ElementName != null)
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			// Written with WriteOptions.NameOnly, unlike the Default2 used by most sibling writes.
			// The profile must be non-null, because DisplayName is read without a check.
			ValueWriter.WriteString(xmlWriter, profile.DisplayName, "Id", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			if (this.ElementName != null)
				xmlWriter.WriteEndElement();
			}
	} // End of PhoneCallIdSerializer
} // End of namespace
