namespace AlsaVia.Net
{
    /// <summary>
    /// Represents a method that handles the custom parsing of list of result.
    /// </summary>
    public delegate void FtpItemParseEventHandler(object sender, FtpItemParseEventArgs e);
}
