/*
 * Writes a DelegateFolderPermissionLevelType as XML text spelled like the member, covering five
 * listed members. Any other value throws ArgumentOutOfRangeException before anything is written.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class DelegateFolderPermissionWriter
    {
        /// <summary>
        /// The five strings it can write are a subset of those PermissionLevelWriter writes. The
        /// enums are separate types, though, so one cannot be passed to the other method.
        /// </summary>
        public static void WriteDelegateFolderPermissionLevel(XmlWriter writer, DelegateFolderPermissionLevelType value)
        {
            switch (value)
            {
                case DelegateFolderPermissionLevelType.None:
                    writer.WriteValue("None");
                    return;
                case DelegateFolderPermissionLevelType.Editor:
                    writer.WriteValue("Editor");
                    return;
                case DelegateFolderPermissionLevelType.Reviewer:
                    writer.WriteValue("Reviewer");
                    return;
                case DelegateFolderPermissionLevelType.Author:
                    writer.WriteValue("Author");
                    return;
                case DelegateFolderPermissionLevelType.Custom:
                    writer.WriteValue("Custom");
                    return;
                default:
                    // The writer is untouched on this path, so a failed call adds no partial text.
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }
}
