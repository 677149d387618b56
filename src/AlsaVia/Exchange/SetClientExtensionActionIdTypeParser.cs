/*
 * Maps "Install", "Uninstall" or "Configure" onto SetClientExtensionActionIdType using
 * case-sensitive equality, and throws InvalidOperationException for any other input, including
 * null.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class SetClientExtensionActionIdTypeParser
    {
        public static SetClientExtensionActionIdType ParseSetClientExtensionActionIdType(string value)
        {
            string text;
            if ((text = value) != null)
            {
                if (text == "Install")
                {
                    return SetClientExtensionActionIdType.Install;
                }
                // "Uninstall" is compared whole and returns from the else branch, so it is never
                // read as "Install"; other text gets one more test against "Configure".
                if (!(text == "Uninstall"))
                {
                    if (text == "Configure")
                    {
                        return SetClientExtensionActionIdType.Configure;
                    }
                }
                else
                {
                    return SetClientExtensionActionIdType.Uninstall;
                }
            }
            throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'SetClientExtensionActionIdType'.", value));
        }
    }
}
