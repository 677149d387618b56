/*
 * Writes a PermissionLevelType as XML text through XmlWriter.WriteValue. Each of the ten listed
 * members maps to a string spelled exactly as the member. Any other value throws
 * ArgumentOutOfRangeException before anything is written.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class PermissionLevelWriter
    {
        /// <summary>
        /// Writes only text at the writer's current position and never opens or closes an element
        /// or attribute. A rejected value leaves the writer untouched.
        /// </summary>
        public static void WritePermissionLevelValue(XmlWriter writer, PermissionLevelType value)
        {
            // These ten strings are the same ones CalendarPermissionLevelWriter writes, minus
            // FreeBusyTimeOnly and FreeBusyTimeAndSubjectAndLocation. The two free/busy levels
            // therefore have no text here.
            switch (value)
            {
                case PermissionLevelType.None:
                    writer.WriteValue("None");
                    return;
                case PermissionLevelType.Owner:
                    writer.WriteValue("Owner");
                    return;
                case PermissionLevelType.PublishingEditor:
                    writer.WriteValue("PublishingEditor");
                    return;
                case PermissionLevelType.Editor:
                    writer.WriteValue("Editor");
                    return;
                case PermissionLevelType.PublishingAuthor:
                    writer.WriteValue("PublishingAuthor");
                    return;
                case PermissionLevelType.Author:
                    writer.WriteValue("Author");
                    return;
                case PermissionLevelType.NoneditingAuthor:
                    writer.WriteValue("NoneditingAuthor");
                    return;
                case PermissionLevelType.Reviewer:
                    writer.WriteValue("Reviewer");
                    return;
                case PermissionLevelType.Contributor:
                    writer.WriteValue("Contributor");
                    return;
                case PermissionLevelType.Custom:
                    writer.WriteValue("Custom");
                    return;
                default:
                    // For example, a value cast from an integer that matches none of the ten cases
                    // produces a message containing that integer.
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }
}
