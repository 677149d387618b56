/*
 * Declares the internal list of numbered command codes, each member holding its own position from
 * 1 to 27.
 */
namespace AlsaVia
{
    /// <summary>
    /// Values are set one by one and run 1 to 27 with no gaps, so casting an integer in that range
    /// always yields a named member.
    /// </summary>
    internal enum CommandCode
    {
        Command1 = 1,
        Command2 = 2,
        Command3 = 3,
        Command4 = 4,
        Command5 = 5,
        Command6 = 6,
        Command7 = 7,
        Command8 = 8,
        Command9 = 9,
        Command10 = 10,
        Command11 = 11,
        Command12 = 12,
        Command13 = 13,
        Command14 = 14,
        Command15 = 15,
        Command16 = 16,
        Command17 = 17,
        Command18 = 18,
        Command19 = 19,
        Command20 = 20,
        Command21 = 21,
        Command22 = 22,
        Command23 = 23,
        Command24 = 24,
        Command25 = 25,
        Command26 = 26,
        Command27 = 27,
    }
}
