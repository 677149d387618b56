namespace AlsaVia.Net
{
    /// <summary>
    /// Represents a method that handles the <see cref="FtpClient.ResponseRead"/> event.
    /// </summary>
    public delegate void FtpResponseReadEventHandler(object sender, FtpResponseReadEventArgs e);
}
