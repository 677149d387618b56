/*
 * Writes a FlaggedForActionType as XML text through XmlWriter.WriteValue. Each of the eleven
 * listed members becomes a string spelled exactly as the member, capitals included. Any other
 * value throws ArgumentOutOfRangeException before any write.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class FlaggedForActionWriter
    {
        /// <summary>
        /// Writes text only, at the writer's current position, and never opens or closes an element
        /// or attribute. If the value is rejected, the writer is not touched.
        /// </summary>
        public static void WriteFlaggedForActionValue(XmlWriter writer, FlaggedForActionType value)
        {
            switch (value)
            {
                // Any is a regular member here and is written literally as "Any"; it is not
                // expanded into the other flags.
                case FlaggedForActionType.Any:
                    writer.WriteValue("Any");
                    return;
                case FlaggedForActionType.Call:
                    writer.WriteValue("Call");
                    return;
                case FlaggedForActionType.DoNotForward:
                    writer.WriteValue("DoNotForward");
                    return;
                case FlaggedForActionType.FollowUp:
                    writer.WriteValue("FollowUp");
                    return;
                // The all-capitals member name is carried over unchanged, so the text is "FYI".
                case FlaggedForActionType.FYI:
                    writer.WriteValue("FYI");
                    return;
                case FlaggedForActionType.Forward:
                    writer.WriteValue("Forward");
                    return;
                case FlaggedForActionType.NoResponseNecessary:
                    writer.WriteValue("NoResponseNecessary");
                    return;
                case FlaggedForActionType.Read:
                    writer.WriteValue("Read");
                    return;
                case FlaggedForActionType.Reply:
                    writer.WriteValue("Reply");
                    return;
                case FlaggedForActionType.ReplyToAll:
                    writer.WriteValue("ReplyToAll");
                    return;
                case FlaggedForActionType.Review:
                    writer.WriteValue("Review");
                    return;
                default:
                    // Also catches integers cast to the enum that match no case; the message then
                    // contains the number rather than a name.
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }
}
