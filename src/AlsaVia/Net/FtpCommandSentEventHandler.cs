namespace AlsaVia.Net
{
    /// <summary>
    /// Represents a method that handles the <see cref="FtpClient.CommandSend"/> event.
    /// </summary>
    public delegate void FtpCommandSentEventHandler(object sender, FtpCommandSentEventArgs e);
}
