/*
 * Writes a DictionaryURIType member through an XmlWriter as its colon-separated property text.
 * Each member maps to exactly one fixed string, and the class keeps no state.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange {
	/// <summary>
	/// Writes a DictionaryURIType value as its schema text.
	/// </summary>
	
	internal class DictionaryURITypeWriter {
		public DictionaryURITypeWriter() {}
		/// <summary>
		/// The text cannot be produced from the member name, because the names drop the colons. For
		/// example, contactsPhysicalAddressStreet writes "contacts:PhysicalAddress:Street", with
		/// two colons, while contactsPhoneNumber writes "contacts:PhoneNumber", with one.
		/// </summary>
		public static void WriteEnumValue(System.Xml.XmlWriter writer, DictionaryURIType value) {
			switch (value) {
				// A value with no case, such as a number cast to the enum, throws
				// ArgumentOutOfRangeException naming the value parameter, and nothing reaches the
				// writer.
				default:
					throw new System.ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
				case DictionaryURIType.itemInternetMessageHeader:
					writer.WriteValue("item:InternetMessageHeader");
					return;
				case DictionaryURIType.contactsImAddress:
					writer.WriteValue("contacts:ImAddress");
					return;
				case DictionaryURIType.contactsPhysicalAddressStreet:
					writer.WriteValue("contacts:PhysicalAddress:Street");
					return;
				case DictionaryURIType.contactsPhysicalAddressCity:
					writer.WriteValue("contacts:PhysicalAddress:City");
					return;
				case DictionaryURIType.contactsPhysicalAddressState:
					writer.WriteValue("contacts:PhysicalAddress:State");
					return;
				case DictionaryURIType.contactsPhysicalAddressCountryOrRegion:
					writer.WriteValue("contacts:PhysicalAddress:CountryOrRegion");
					return;
				case DictionaryURIType.contactsPhysicalAddressPostalCode:
					writer.WriteValue("contacts:PhysicalAddress:PostalCode");
					return;
				case DictionaryURIType.contactsPhoneNumber:
					writer.WriteValue("contacts:PhoneNumber");
					return;
				case DictionaryURIType.contactsEmailAddress:
					writer.WriteValue("contacts:EmailAddress");
					return;
				case DictionaryURIType.distributionlistMembersMember:
					writer.WriteValue("distributionlist:Members:Member");
					return;
			}
		}
	}
}
