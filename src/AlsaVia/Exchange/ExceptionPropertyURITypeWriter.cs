/*
 * Writes an ExceptionPropertyURIType member through an XmlWriter as its colon-separated property
 * text. Each member maps to one fixed string, and the class keeps no state.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange {
  /// <summary>
  /// Writes an ExceptionPropertyURIType value as its schema text.
  /// </summary>

  internal class ExceptionPropertyURITypeWriter {
    public ExceptionPropertyURITypeWriter() {
    }
    public static void WriteEnumValue(System.Xml.XmlWriter writer, ExceptionPropertyURIType value) {
      // The switch runs on the copy e, while the exception message uses value. Both hold the same
      // member, so the result is the same as switching on value directly.
      ExceptionPropertyURIType e = value;
      switch (e) {
        default:
          // An unmatched value, such as a cast integer, throws here before any text is written.
          throw new System.ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
        // The member names drop the colon, so the text is spelled out per case. For example,
        // attachmentName writes "attachment:Name".
        case ExceptionPropertyURIType.attachmentName:
          writer.WriteValue("attachment:Name");
          // Each case ends with break instead of return. Since nothing follows the switch, the
          // method ends right after the single write either way.
          break;
        case ExceptionPropertyURIType.attachmentContentType:
          writer.WriteValue("attachment:ContentType");
          break;
        case ExceptionPropertyURIType.attachmentContent:
          writer.WriteValue("attachment:Content");
          break;
        case ExceptionPropertyURIType.recurrenceMonth:
          writer.WriteValue("recurrence:Month");
          break;
        case ExceptionPropertyURIType.recurrenceDayOfWeekIndex:
          writer.WriteValue("recurrence:DayOfWeekIndex");
          break;
        case ExceptionPropertyURIType.recurrenceDaysOfWeek:
          writer.WriteValue("recurrence:DaysOfWeek");
          break;
        case ExceptionPropertyURIType.recurrenceDayOfMonth:
          writer.WriteValue("recurrence:DayOfMonth");
          break;
        case ExceptionPropertyURIType.recurrenceInterval:
          writer.WriteValue("recurrence:Interval");
          break;
        case ExceptionPropertyURIType.recurrenceNumberOfOccurrences:
          writer.WriteValue("recurrence:NumberOfOccurrences");
          break;
        case ExceptionPropertyURIType.timezoneOffset:
          writer.WriteValue("timezone:Offset");
          break;
      }
    }
  }
}
