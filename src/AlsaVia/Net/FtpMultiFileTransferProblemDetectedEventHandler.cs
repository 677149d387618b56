namespace AlsaVia.Net
{
    /// <summary>
    /// Represents a method that handles the AsyncProblemDetected event raised during an async multiple file transfer.
    /// </summary>
    public delegate void FtpMultiFileTransferProblemDetectedEventHandler(object sender, FtpMultiFileTransferProblemDetectedEventArgs e);
}
