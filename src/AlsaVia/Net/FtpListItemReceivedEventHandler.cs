namespace AlsaVia.Net
{
    /// <summary>
    /// Represents a method that handles the <see cref="FtpClient.ListItemReceived"/> event.
    /// </summary>
    public delegate void FtpListItemReceivedEventHandler(object sender, FtpListItemReceivedEventArgs e);
}
