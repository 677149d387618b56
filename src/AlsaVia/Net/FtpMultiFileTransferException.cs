/*
 * Marks an FtpException raised during a multi-file transfer, built by copying an existing
 * FtpException's message, status and details, and hidden from designers and IntelliSense.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace AlsaVia.Net
{
	[Serializable]
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class FtpMultiFileTransferException : FtpException
	{
		internal FtpMultiFileTransferException(FtpException source) : base(source)
		{
		}

		protected FtpMultiFileTransferException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
