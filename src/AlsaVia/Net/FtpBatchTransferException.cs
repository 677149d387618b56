/*
 * Exception for batch transfer failures that wraps an FtpException, keeping its message, copied
 * data entries and status, and supports serialization.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace AlsaVia.Net
{
	[Serializable]
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class FtpBatchTransferException : FtpException
	{
		internal FtpBatchTransferException(FtpException ex)
			: base(ex)
		{ }

		protected FtpBatchTransferException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	}
}
