/*
 * Defines twenty numbered reply codes, each equal in value to its number, plus None.
 */
namespace AlsaVia
{
    /// <summary>
    /// Numbered reply codes from 1 to 20.
    /// </summary>
    internal enum ReplyCode
    {
        /// <summary>
        /// Zero, the default of any unset ReplyCode field, reads as None.
        /// </summary>
        None = 0,
        Reply1 = 1,
        Reply2 = 2,
        Reply3 = 3,
        Reply4 = 4,
        Reply5 = 5,
        Reply6 = 6,
        Reply7 = 7,
        Reply8 = 8,
        Reply9 = 9,
        Reply10 = 10,
        Reply11 = 11,
        Reply12 = 12,
        Reply13 = 13,
        Reply14 = 14,
        Reply15 = 15,
        Reply16 = 16,
        Reply17 = 17,
        Reply18 = 18,
        Reply19 = 19,
        Reply20 = 20,
    }
}
