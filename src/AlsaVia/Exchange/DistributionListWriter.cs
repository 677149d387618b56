/*
 * Serializes a ContactRecord as distribution-list XML. It writes shared item content through an
 * ItemWriter, then DisplayName and FileAs, an optional ContactSource, and a Members list whose
 * entries go through MemberWriter. GetOrCreate shares one instance per namespace and element name
 * through NamespacedObjectRegistry. A null element name leaves out the wrapping element.
 */
using System;
using System.Xml;

using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
	internal class DistributionListWriter : ElementWriter<ContactRecord>
	{
		ItemWriter itemWriter;
		MemberWriter memberWriter;
		
		public DistributionListWriter(String elementName, String xmlNamespace) : base(elementName, xmlNamespace)
		{
			// The nested ItemWriter gets a null element name, the same value WriteXml here treats
			// as meaning no wrapper element.
			this.itemWriter = ItemWriter.Create(null, xmlNamespace);
		}
		
		public static DistributionListWriter GetOrCreate(String elementName, String xmlNamespace)
		{
			// The key joins namespace and name with a slash. A null elementName concatenates as
			// empty, so the key becomes the namespace followed by "/".
			DistributionListWriter instance = NamespacedObjectRegistry.FindObject<DistributionListWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
            	instance  = new DistributionListWriter(elementName, xmlNamespace);
            	NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
		}
		
		public override void WriteXml(XmlWriter writer, ContactRecord contact)
        {
            if (base.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(base.XmlNamespace), base.ElementName, base.XmlNamespace);
            }
            this.itemWriter.WriteXml(writer, contact);
            ValueWriter.WriteNullableString(writer, contact.DisplayName, "DisplayName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteNullableString(writer, contact.FileAs, "FileAs", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // ContactSource is written only when IsSourceSet is true, so an unset Source3 produces
            // no element.
            if (contact.IsSourceSet)
            {
                ValueWriter.WriteEnum(writer, contact.Source3, "ContactSource", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // A null Members collection writes nothing. An empty one still writes an empty
            // t:Members element, because the start and end calls surround the loop.
            if (contact.Members != null)
            {
                writer.WriteStartElement("t", "Members", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (MemberEntry item in contact.Members)
                {
                    this.memberWriter = MemberWriter.GetOrCreate("Member", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.memberWriter.WriteXml(writer, item);
                }
                writer.WriteEndElement();
            }
            if (base.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
	}
}
