/*
 * Writes a phone number key to an XmlWriter as one of nineteen literal strings equal to the member
 * names, chosen by a single switch. A value matching no case throws ArgumentOutOfRangeException
 * and writes nothing.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class PhoneNumberKeyWriter
	{
		public static void WritePhoneNumberKey(XmlWriter writer, PhoneNumberKeyType value)
		{
			PhoneNumberKeyType phoneNumberKeyType = value;
			switch (phoneNumberKeyType)
			{
			case PhoneNumberKeyType.AssistantPhone:
				writer.WriteValue("AssistantPhone");
				return;
			case PhoneNumberKeyType.BusinessFax:
				writer.WriteValue("BusinessFax");
				return;
			case PhoneNumberKeyType.BusinessPhone:
				writer.WriteValue("BusinessPhone");
				return;
			// BusinessPhone and BusinessPhone2 are separate values with separate literals; the 2
			// is part of the written text, and HomePhone2 follows the same pattern.
			case PhoneNumberKeyType.BusinessPhone2:
				writer.WriteValue("BusinessPhone2");
				return;
			case PhoneNumberKeyType.Callback:
				writer.WriteValue("Callback");
				return;
			case PhoneNumberKeyType.CarPhone:
				writer.WriteValue("CarPhone");
				return;
			case PhoneNumberKeyType.CompanyMainPhone:
				writer.WriteValue("CompanyMainPhone");
				return;
			case PhoneNumberKeyType.HomeFax:
				writer.WriteValue("HomeFax");
				return;
			case PhoneNumberKeyType.HomePhone:
				writer.WriteValue("HomePhone");
				return;
			case PhoneNumberKeyType.HomePhone2:
				writer.WriteValue("HomePhone2");
				return;
			case PhoneNumberKeyType.Isdn:
				writer.WriteValue("Isdn");
				return;
			case PhoneNumberKeyType.MobilePhone:
				writer.WriteValue("MobilePhone");
				return;
			case PhoneNumberKeyType.OtherFax:
				writer.WriteValue("OtherFax");
				return;
			// OtherTelephone is spelled out in full, unlike the other Phone keys, and is written
			// exactly that way.
			case PhoneNumberKeyType.OtherTelephone:
				writer.WriteValue("OtherTelephone");
				return;
			case PhoneNumberKeyType.Pager:
				writer.WriteValue("Pager");
				return;
			case PhoneNumberKeyType.PrimaryPhone:
				writer.WriteValue("PrimaryPhone");
				return;
			case PhoneNumberKeyType.RadioPhone:
				writer.WriteValue("RadioPhone");
				return;
			case PhoneNumberKeyType.Telex:
				writer.WriteValue("Telex");
				return;
			// TtyTddPhone is the last accepted key; a member added to the enum without a case here
			// goes to the throw.
			case PhoneNumberKeyType.TtyTddPhone:
				writer.WriteValue("TtyTddPhone");
				return;
			default:
				throw new System.ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
			}
		}
	}
}
