/*
 * Writes an IconIndexType as its text form through XmlWriter.WriteValue, with one case per
 * accepted value that passes a fixed string literal. The literals match the member names character
 * for character. They fall into mail, SMS, appointment and task groups, plus Default, PostItem and
 * OutlookDefaultForContacts. The caller supplies a writer already positioned inside the element or
 * attribute that should hold the value. Any unmatched value throws ArgumentOutOfRangeException
 * without writing.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class IconIndexWriter
    {
        /// <summary>
        /// The constructor does nothing and the class has no fields, so WriteIconIndex is static
        /// and needs no instance.
        /// </summary>
        public IconIndexWriter()
        {
        }

        public static void WriteIconIndex(XmlWriter writer, IconIndexType value)
        {
            // current is a copy of the enum value, so the switch and the exception message both
            // work on the same value.
            IconIndexType current = value;
            switch (current)
            {
            // Any value without a case ends here, including a member later added to IconIndexType
            // but not listed below. Such a value throws instead of being written as an empty or
            // numeric string.
            default:
                {
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
                }
            // Each literal is independent of the member name. Renaming an enum member therefore
            // keeps the written text, while editing a literal changes what the output document
            // receives.
            case IconIndexType.Default:
                {
                    writer.WriteValue("Default");
                    break;
                }
            case IconIndexType.PostItem:
                {
                    writer.WriteValue("PostItem");
                    break;
                }
            // The plain mail states come first; the signed, encrypted and Irm variants that follow
            // each write their own distinct string, one per value.
            case IconIndexType.MailRead:
                {
                    writer.WriteValue("MailRead");
                    break;
                }
            case IconIndexType.MailUnread:
                {
                    writer.WriteValue("MailUnread");
                    break;
                }
            case IconIndexType.MailReplied:
                {
                    writer.WriteValue("MailReplied");
                    break;
                }
            case IconIndexType.MailForwarded:
                {
                    writer.WriteValue("MailForwarded");
                    break;
                }
            case IconIndexType.MailEncrypted:
                {
                    writer.WriteValue("MailEncrypted");
                    break;
                }
            // The text keeps the mixed casing Smime exactly, so MailSmimeSigned writes
            // "MailSmimeSigned", not an all-capitals form.
            case IconIndexType.MailSmimeSigned:
                {
                    writer.WriteValue("MailSmimeSigned");
                    break;
                }
            case IconIndexType.MailEncryptedReplied:
                {
                    writer.WriteValue("MailEncryptedReplied");
                    break;
                }
            case IconIndexType.MailSmimeSignedReplied:
                {
                    writer.WriteValue("MailSmimeSignedReplied");
                    break;
                }
            case IconIndexType.MailEncryptedForwarded:
                {
                    writer.WriteValue("MailEncryptedForwarded");
                    break;
                }
            case IconIndexType.MailSmimeSignedForwarded:
                {
                    writer.WriteValue("MailSmimeSignedForwarded");
                    break;
                }
            case IconIndexType.MailEncryptedRead:
                {
                    writer.WriteValue("MailEncryptedRead");
                    break;
                }
            case IconIndexType.MailSmimeSignedRead:
                {
                    writer.WriteValue("MailSmimeSignedRead");
                    break;
                }
            case IconIndexType.MailIrm:
                {
                    writer.WriteValue("MailIrm");
                    break;
                }
            case IconIndexType.MailIrmForwarded:
                {
                    writer.WriteValue("MailIrmForwarded");
                    break;
                }
            case IconIndexType.MailIrmReplied:
                {
                    writer.WriteValue("MailIrmReplied");
                    break;
                }
            // The four Sms cases keep Sms in mixed case, matching their member names; for example
            // SmsDelivered writes "SmsDelivered".
            case IconIndexType.SmsSubmitted:
                {
                    writer.WriteValue("SmsSubmitted");
                    break;
                }
            case IconIndexType.SmsRoutedToDeliveryPoint:
                {
                    writer.WriteValue("SmsRoutedToDeliveryPoint");
                    break;
                }
            case IconIndexType.SmsRoutedToExternalMessagingSystem:
                {
                    writer.WriteValue("SmsRoutedToExternalMessagingSystem");
                    break;
                }
            case IconIndexType.SmsDelivered:
                {
                    writer.WriteValue("SmsDelivered");
                    break;
                }
            // OutlookDefaultForContacts sits between the SMS and appointment groups, but as with
            // every case, its place in the switch has no effect on matching.
            case IconIndexType.OutlookDefaultForContacts:
                {
                    writer.WriteValue("OutlookDefaultForContacts");
                    break;
                }
            case IconIndexType.AppointmentItem:
                {
                    writer.WriteValue("AppointmentItem");
                    break;
                }
            case IconIndexType.AppointmentRecur:
                {
                    writer.WriteValue("AppointmentRecur");
                    break;
                }
            case IconIndexType.AppointmentMeet:
                {
                    writer.WriteValue("AppointmentMeet");
                    break;
                }
            case IconIndexType.AppointmentMeetRecur:
                {
                    writer.WriteValue("AppointmentMeetRecur");
                    break;
                }
            // The literal keeps the capital NY suffix as it stands, so this value writes
            // "AppointmentMeetNY".
            case IconIndexType.AppointmentMeetNY:
                {
                    writer.WriteValue("AppointmentMeetNY");
                    break;
                }
            case IconIndexType.AppointmentMeetYes:
                {
                    writer.WriteValue("AppointmentMeetYes");
                    break;
                }
            case IconIndexType.AppointmentMeetNo:
                {
                    writer.WriteValue("AppointmentMeetNo");
                    break;
                }
            case IconIndexType.AppointmentMeetMaybe:
                {
                    writer.WriteValue("AppointmentMeetMaybe");
                    break;
                }
            // AppointmentMeetCancel and AppointmentMeetInfo are separate values with separate
            // strings; each Meet variant writes its full member name.
            case IconIndexType.AppointmentMeetCancel:
                {
                    writer.WriteValue("AppointmentMeetCancel");
                    break;
                }
            case IconIndexType.AppointmentMeetInfo:
                {
                    writer.WriteValue("AppointmentMeetInfo");
                    break;
                }
            // The four task cases end the switch; a task icon value outside them reaches default
            // and throws.
            case IconIndexType.TaskItem:
                {
                    writer.WriteValue("TaskItem");
                    break;
                }
            case IconIndexType.TaskRecur:
                {
                    writer.WriteValue("TaskRecur");
                    break;
                }
            case IconIndexType.TaskOwned:
                {
                    writer.WriteValue("TaskOwned");
                    break;
                }
            case IconIndexType.TaskDelegated:
                {
                    writer.WriteValue("TaskDelegated");
                    break;
                }
            }
        }
    }
}
