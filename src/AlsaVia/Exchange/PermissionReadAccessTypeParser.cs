/*
 * Reads "None" or "FullDetails" into PermissionReadAccessType by exact equality, and throws
 * InvalidOperationException for any other string or null.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class PermissionReadAccessTypeParser
    {
        public static PermissionReadAccessType ParsePermissionReadAccessType(string value)
        {
            string text;
            if ((text = value) != null)
            {
                if (text == "None")
                {
                    return PermissionReadAccessType.None;
                }
                if (text == "FullDetails")
                {
                    return PermissionReadAccessType.FullDetails;
                }
            }
            // Example: "fulldetails" differs in case and throws.
            throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'PermissionReadAccessType'.", value));
        }
    }
}
