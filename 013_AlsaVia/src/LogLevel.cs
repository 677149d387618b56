namespace AlsaVia
{
    /// <summary>
    /// Severity rises with the numeric value, from Debug at 0 to Error at 3.
    /// </summary>
    internal enum LogLevel
    {
        Debug = 0,
        Info = 1,
        Warning = 2,
        Error = 3
    }
}
