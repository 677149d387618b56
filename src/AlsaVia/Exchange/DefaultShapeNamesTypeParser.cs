/*
 * Turns "IdOnly", "Default" or "AllProperties" into DefaultShapeNamesType by exact comparison, and
 * throws InvalidOperationException for anything else.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class DefaultShapeNamesTypeParser
    {
        public static DefaultShapeNamesType ParseDefaultShapeNamesType(string value)
        {
            string text;
            if ((text = value) != null)
            {
                if (text == "IdOnly")
                {
                    return DefaultShapeNamesType.IdOnly;
                }
                // "Default" returns from the else branch; other text is tested against
                // "AllProperties" and, failing that, falls out to the throw.
                if (!(text == "Default"))
                {
                    if (text == "AllProperties")
                    {
                        return DefaultShapeNamesType.AllProperties;
                    }
                }
                else
                {
                    return DefaultShapeNamesType.Default;
                }
            }
            // Null, or "default" in lower case, reaches here.
            throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'DefaultShapeNamesType'.", value));
        }
    }
}
