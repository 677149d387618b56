namespace AlsaVia.FileSystem
{
	/// <summary>
	/// The settings FTP, SFTP and FileTransferClient share (IFtpClient.Settings).
	/// </summary>
	public interface IFtpClientSettings
	{
		bool UseLargeBuffers { get; set; }

		bool DisableProgressPercentage { get; set; }

		LinkFollowMode MultiFileLinkMode { get; set; }

		FileModeMode MultiFileMoveMode { get; set; }

		FileItemDateTimeType RestoreDateTime { get; set; }

		TimeComparisonType TimeComparisonGranularity { get; set; }

		bool RecheckItemExistence { get; set; }

		bool RaiseEventsFromCurrentThread { get; set; }
	}
}
