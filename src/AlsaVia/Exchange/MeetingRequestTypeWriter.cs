/*
 * Maps a MeetingRequestTypeType to fixed text and writes it with XmlWriter.WriteValue at the
 * writer's current position, leaving element or attribute boundaries to the caller. Seven values
 * have cases, and each writes its member name unchanged. Any other value throws
 * ArgumentOutOfRangeException before output.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class MeetingRequestTypeWriter
    {
        public MeetingRequestTypeWriter()
        {
        }

        public static void WriteMeetingRequestType(XmlWriter writer, MeetingRequestTypeType value)
        {
            MeetingRequestTypeType current = value;
            switch (current)
            {
            default:
                {
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
                }
            // None is accepted and written as "None", so only values absent from the case list
            // reach the throwing default branch.
            case MeetingRequestTypeType.None:
                {
                    writer.WriteValue("None");
                    break;
                }
            case MeetingRequestTypeType.FullUpdate:
                {
                    writer.WriteValue("FullUpdate");
                    break;
                }
            case MeetingRequestTypeType.InformationalUpdate:
                {
                    writer.WriteValue("InformationalUpdate");
                    break;
                }
            case MeetingRequestTypeType.NewMeetingRequest:
                {
                    writer.WriteValue("NewMeetingRequest");
                    break;
                }
            case MeetingRequestTypeType.Outdated:
                {
                    writer.WriteValue("Outdated");
                    break;
                }
            case MeetingRequestTypeType.SilentUpdate:
                {
                    writer.WriteValue("SilentUpdate");
                    break;
                }
            // PrincipalWantsCopy is the last case. C# does not require a switch to cover every
            // enum member, so a member without a case here throws at run time rather than failing
            // to compile.
            case MeetingRequestTypeType.PrincipalWantsCopy:
                {
                    writer.WriteValue("PrincipalWantsCopy");
                    break;
                }
            }
        }
    }
}
