using System;
namespace AlsaVia.Net
{
    /// <summary>
    /// Represents a method that handles transfer problem detection events.
    /// </summary>
	public delegate void SftpBatchTransferProblemDetectedEventHandler(Object sender, SftpBatchTransferProblemDetectedEventArgs e);
}
