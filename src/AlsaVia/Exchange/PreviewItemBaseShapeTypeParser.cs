/*
 * Parses "Default" or "Compact" into PreviewItemBaseShapeType by case-sensitive equality; other
 * text or null throws InvalidOperationException.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class PreviewItemBaseShapeTypeParser
    {
        public static PreviewItemBaseShapeType ParsePreviewItemBaseShapeType(string value)
        {
            string text;
            if ((text = value) != null)
            {
                if (text == "Default")
                {
                    return PreviewItemBaseShapeType.Default;
                }
                if (text == "Compact")
                {
                    return PreviewItemBaseShapeType.Compact;
                }
            }
            // The rejected input is echoed between the quotes, and is empty when the input was
            // null.
            throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'PreviewItemBaseShapeType'.", value));
        }
    }
}
