/*
 * Writes a PermissionActionType as the XML text "None", "Owned" or "All", matching the member's
 * name. Any other value throws ArgumentOutOfRangeException and writes nothing.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class PermissionActionWriter
    {
        /// <summary>
        /// Emits only text, so the caller must open and close the element or attribute around it.
        /// </summary>
        public static void WritePermissionActionValue(XmlWriter writer, PermissionActionType value)
        {
            switch (value)
            {
                case PermissionActionType.None:
                    writer.WriteValue("None");
                    return;
                case PermissionActionType.Owned:
                    writer.WriteValue("Owned");
                    return;
                case PermissionActionType.All:
                    writer.WriteValue("All");
                    return;
                default:
                    // The message shows a member name, or a number for a cast value that names no
                    // member.
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }
}
