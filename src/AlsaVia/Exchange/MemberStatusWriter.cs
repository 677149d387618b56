/*
 * Writes a MemberStatusType as Unrecognized, Normal or Demoted through XmlWriter.WriteValue; other
 * values throw ArgumentOutOfRangeException before any text is written.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class MemberStatusWriter
    {
        public MemberStatusWriter()
        {
        }

        public static void WriteMemberStatus(XmlWriter writer, MemberStatusType value)
        {
            MemberStatusType current = value;
            switch (current)
            {
            default:
                {
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
                }
            // Unrecognized is a listed value written as "Unrecognized". It differs from the
            // default branch, which rejects values that have no case at all.
            case MemberStatusType.Unrecognized:
                {
                    writer.WriteValue("Unrecognized");
                    break;
                }
            case MemberStatusType.Normal:
                {
                    writer.WriteValue("Normal");
                    break;
                }
            case MemberStatusType.Demoted:
                {
                    writer.WriteValue("Demoted");
                    break;
                }
            }
        }
    }
}
