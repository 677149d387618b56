namespace AlsaVia.Net
{
    /// <summary>
    /// Represents a method that handles the FtpClient.DebugEvent.
    /// </summary>
    public delegate void FtpTlsDebugEventHandler(object sender, FtpTlsDebugEventArgs e);
}
