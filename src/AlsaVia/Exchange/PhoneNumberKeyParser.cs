/*
 * Converts a phone number key to PhoneNumberKeyType through one static switch whose labels match
 * the member names exactly. The class keeps no state, and any unlisted or null input throws
 * InvalidOperationException.
 */
using System;

namespace AlsaVia.Exchange
{
    // Parses strings to PhoneNumberKeyType enums
    internal class PhoneNumberKeyParser
    {
        public PhoneNumberKeyParser() { }

        /// <summary>
        /// The value is compared as given, so leading or trailing spaces, or a change in case, make
        /// even a valid key fail.
        /// </summary>
        public static PhoneNumberKeyType ParsePhoneNumberKey(string value)
        {
            switch (value)
            {
                case "AssistantPhone":
                    return PhoneNumberKeyType.AssistantPhone;
                case "BusinessFax":
                    return PhoneNumberKeyType.BusinessFax;
                // Numbered variants are separate keys: "BusinessPhone" and "BusinessPhone2" return
                // different members, and "BusinessPhone1" or "BusinessPhone3" throws.
                case "BusinessPhone":
                    return PhoneNumberKeyType.BusinessPhone;
                case "BusinessPhone2":
                    return PhoneNumberKeyType.BusinessPhone2;
                case "Callback":
                    return PhoneNumberKeyType.Callback;
                case "CarPhone":
                    return PhoneNumberKeyType.CarPhone;
                case "CompanyMainPhone":
                    return PhoneNumberKeyType.CompanyMainPhone;
                case "HomeFax":
                    return PhoneNumberKeyType.HomeFax;
                case "HomePhone":
                    return PhoneNumberKeyType.HomePhone;
                case "HomePhone2":
                    return PhoneNumberKeyType.HomePhone2;
                // "Isdn" uses only an initial capital, so "ISDN" does not match.
                case "Isdn":
                    return PhoneNumberKeyType.Isdn;
                case "MobilePhone":
                    return PhoneNumberKeyType.MobilePhone;
                case "OtherFax":
                    return PhoneNumberKeyType.OtherFax;
                case "OtherTelephone":
                    return PhoneNumberKeyType.OtherTelephone;
                case "Pager":
                    return PhoneNumberKeyType.Pager;
                case "PrimaryPhone":
                    return PhoneNumberKeyType.PrimaryPhone;
                case "RadioPhone":
                    return PhoneNumberKeyType.RadioPhone;
                case "Telex":
                    return PhoneNumberKeyType.Telex;
                // The label is "TtyTddPhone" with that mixed casing; "TTYTDDPhone" or "TtyPhone"
                // reaches the default branch.
                case "TtyTddPhone":
                    return PhoneNumberKeyType.TtyTddPhone;
                // C# forbids duplicate case labels, so adding a key that already exists fails at
                // compile time.
                default:
                    throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'PhoneNumberKeyType'.", value));
            }
        }
    }
}
