/*
 * Maps the exact, case-sensitive strings "Best", "HTML" and "Text" to BodyTypeResponseType
 * members; any other input, null included, ends in InvalidOperationException.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class BodyTypeResponseTypeParser
    {
        public static BodyTypeResponseType ParseBodyTypeResponseType(string value)
        {
            string text;
            if ((text = value) != null)
            {
                if (text == "Best")
                {
                    return BodyTypeResponseType.Best;
                }
                // The negated test sends "HTML" to the else branch; a string that is neither
                // "HTML" nor "Text" falls through both ifs to the throw.
                if (!(text == "HTML"))
                {
                    if (text == "Text")
                    {
                        return BodyTypeResponseType.Text;
                    }
                }
                else
                {
                    return BodyTypeResponseType.HTML;
                }
            }
            throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'BodyTypeResponseType'.", value));
        }
    }
}
