/*
 * Parses "HardDelete", "SoftDelete" or "MoveToDeletedItems" into DisposalType using case-sensitive
 * equality; unknown text or null throws InvalidOperationException.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class DisposalTypeParser
    {
        public static DisposalType ParseDisposalType(string value)
        {
            string text;
            if ((text = value) != null)
            {
                if (text == "HardDelete")
                {
                    return DisposalType.HardDelete;
                }
                // "SoftDelete" matches through the else branch below; a miss on both remaining
                // names drops to the throw.
                if (!(text == "SoftDelete"))
                {
                    if (text == "MoveToDeletedItems")
                    {
                        return DisposalType.MoveToDeletedItems;
                    }
                }
                else
                {
                    return DisposalType.SoftDelete;
                }
            }
            // Example: "Delete" matches none of the three and throws.
            throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'DisposalType'.", value));
        }
    }
}
