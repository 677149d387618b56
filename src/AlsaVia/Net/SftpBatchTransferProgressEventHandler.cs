using System;
namespace AlsaVia.Net
{
    /// <summary>
    /// Represents the method that handles batch transfer progress events of a <see cref="Sftp"/> object.
    /// </summary>
    /// <remarks>
    /// The <see cref="SftpBatchTransferProgressEventHandler"/> handles the <see cref="Sftp.TransferProgressed"/> event.
    /// </remarks>
	public delegate void SftpBatchTransferProgressEventHandler(Object sender, SftpBatchTransferProgressEventArgs e);
}
