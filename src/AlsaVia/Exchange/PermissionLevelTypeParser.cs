/*
 * Maps ten permission names, "None" through "Custom", onto PermissionLevelType using a string
 * switch. Each label spells its member name exactly, and unmatched text or null throws
 * InvalidOperationException.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class PermissionLevelTypeParser
    {
        public static PermissionLevelType ParsePermissionLevelType(string value)
        {
            string text = value;
            string key = text;
            if (key != null)
            {
                // Spelling and casing matter: "NoneditingAuthor" must arrive exactly so, and
                // "NonEditingAuthor" throws. "None" matches only the whole string, never a prefix
                // of it.
                switch (key)
                {
                    case "None":
                        return PermissionLevelType.None;
                    case "Owner":
                        return PermissionLevelType.Owner;
                    case "PublishingEditor":
                        return PermissionLevelType.PublishingEditor;
                    case "Editor":
                        return PermissionLevelType.Editor;
                    case "PublishingAuthor":
                        return PermissionLevelType.PublishingAuthor;
                    case "Author":
                        return PermissionLevelType.Author;
                    case "NoneditingAuthor":
                        return PermissionLevelType.NoneditingAuthor;
                    case "Reviewer":
                        return PermissionLevelType.Reviewer;
                    case "Contributor":
                        return PermissionLevelType.Contributor;
                    case "Custom":
                        // "Custom" parses like any other name; the method reads no permission
                        // details alongside it.
                        return PermissionLevelType.Custom;
                }
            }
            throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'PermissionLevelType'.", value));
        }
    }
}
