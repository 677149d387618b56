/*
 * Maps "Create", "Delete" or "Update" onto the ItemsChoiceType1 members of the same names using
 * case-sensitive equality; other input or null throws InvalidOperationException.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class ItemChangeActionTypeParser
    {
        public static ItemsChoiceType1 ParseItemChangeActionType(string value)
        {
            string text;
            if ((text = value) != null)
            {
                if (text == "Create")
                {
                    return ItemsChoiceType1.Create;
                }
                if (!(text == "Delete"))
                {
                    if (text == "Update")
                    {
                        return ItemsChoiceType1.Update;
                    }
                }
                else
                {
                    return ItemsChoiceType1.Delete;
                }
            }
            // The message names ItemsChoiceType1, the returned enum, rather than the parser's own
            // name.
            throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'ItemsChoiceType1'.", value));
        }
    }
}
