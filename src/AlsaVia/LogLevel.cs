namespace AlsaVia
{
    /// <summary>
    /// Severity rises with the numeric value, from Trace at -2 to Error at 3; Off is above all.
    /// Information and Warn are the other parts' names for Info and Warning.
    /// </summary>
    public enum LogLevel
    {
        Trace = -2,
        Verbose = -1,
        Debug = 0,
        Info = 1,
        Warning = 2,
        Error = 3,
        Off = 4,
        Information = Info,
        Command = Info,
        Response = Info,
        Warn = Warning,
        Disabled = Off
    }
}
