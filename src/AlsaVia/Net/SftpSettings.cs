/*
 * Holds SFTP client options. Most boolean switches are bits in one SftpOptions field, read and
 * written through HasOption and SetOption. Numeric settings are clamped in their setters, and enum
 * settings are checked by ArgumentValidator before they are stored. GetSshOptions turns four
 * switches into an SshOptions bitmask, GetOptions exposes the raw field, and Clone makes a shallow
 * copy with its use counter reset.
 */
using System;
using System.Security.Permissions;
using AlsaVia.FileSystem;

namespace AlsaVia.Net
{
	/// <summary>
	/// Used to set SFTP client options.
	/// </summary>
	[Serializable]
	public class SftpSettings : IFtpClientSettings, ICloneable
	{
		/// <summary>
		/// Creates new instance.
		/// </summary>
		public SftpSettings()
		{
			// Defaults are 28672-byte buffers and a queue length of 4 in both directions, plus
			// second-level time comparison. Enum settings not set here keep their zero value.
			SshParameters = new SshParameters();
			TimeComparisonGranularity = TimeComparisonType.Second;
			_uploadBufferSize = 28672;
			_downloadBufferSize = 28672;
			_uploadQueueLength = 4;
			_downloadQueueLength = 4;
		}

		internal SshOptions GetSshOptions()
		{
			SshOptions sshOptions = SshOptions.None;
			// Two of the four sources, EnableSignaturePadding and TryPasswordFirst, are plain
			// auto-properties outside _options. The other two are bits in _options.
			if (WaitForServerWelcomeMessage)
			{
				sshOptions |= SshOptions.WaitForServerWelcomeMessage;
			}
			if (TryPasswordFirst)
			{
				sshOptions |= SshOptions.TryPasswordFirst;
			}
			if (PostponeChannelClose)
			{
				sshOptions |= SshOptions.PostponeChannelClose;
			}
			if (EnableSignaturePadding)
			{
				sshOptions |= SshOptions.EnableSignaturePadding;
			}
			return sshOptions;
		}

		/// <summary>
		/// SSH-specific parameters.
		/// </summary>
		public SshParameters SshParameters { get; set; }

		internal SftpOptions GetOptions()
		{
			return _options;
		}

		internal void SetOptions(SftpOptions options)
		{
			_options = options;
		}

		private bool HasOption(SftpOptions option)
		{
			// Returns true only when every bit of option is set, so a combined mask needs all of
			// its bits.
			return (_options & option) == option;
		}

		private void SetOption(SftpOptions option, bool enabled)
		{
			// Sets or clears just the given bits and leaves the other options untouched. For
			// example, disabling UseLargeBuffers clears only that bit.
			if (enabled)
			{
				_options |= option;
				return;
			}
			_options &= ~option;
		}

		/// <summary>
		/// Clones the settings object.
		/// </summary>
		/// <returns>Copy of the current instance.</returns>
		public SftpSettings Clone()
		{
			// MemberwiseClone copies the fields shallowly, so the clone shares the same
			// SshParameters object as the original. The option bits and numeric fields are copied
			// by value.
			SftpSettings clone = (SftpSettings)base.MemberwiseClone();
			// The counter starts from 0 in each clone instead of inheriting the source's count.
			clone.useCount = 0;
			return clone;
		}

		/// <summary>
		/// The explicit interface form returns the same typed copy for callers that use ICloneable.
		/// </summary>
		object ICloneable.Clone()
		{
			return this.Clone();
		}

		public bool DisableSftp4
		{
			get
			{
				return HasOption(SftpOptions.DisableSftp4);
			}
			set
			{
				SetOption(SftpOptions.DisableSftp4, value);
			}
		}

		/// <summary>
		/// Do not queue file transfers.
		/// </summary>
		public bool DisableTransferQueue
		{
			get
			{
				return HasOption(SftpOptions.DisableTransferQueue);
			}
			set
			{
				SetOption(SftpOptions.DisableTransferQueue, value);
			}
		}

		/// <summary>
		/// Use large buffers for downloading and uploading.
		/// </summary>
		public bool UseLargeBuffers
		{
			get
			{
				return HasOption(SftpOptions.UseLargeBuffers);
			}
			set
			{
				SetOption(SftpOptions.UseLargeBuffers, value);
			}
		}

		/// <summary>
		/// Use read/write open mode when downloading files.
		/// </summary>
		public bool UseReadWriteModeForDownloads
		{
			get
			{
				return HasOption(SftpOptions.UseReadWriteModeForDownloads);
			}
			set
			{
				SetOption(SftpOptions.UseReadWriteModeForDownloads, value);
			}
		}

		public bool DisableProgressPercentage
		{
			get
			{
				return HasOption(SftpOptions.DisableProgressPercentage);
			}
			set
			{
				SetOption(SftpOptions.DisableProgressPercentage, value);
			}
		}

		public bool UseSmallPackets
		{
			get
			{
				return HasOption(SftpOptions.UseSmallPackets);
			}
			set
			{
				SetOption(SftpOptions.UseSmallPackets, value);
			}
		}

		public int UploadBufferSize
		{
			get
			{
				return _uploadBufferSize;
			}
			set
			{
				// Out-of-range values are clamped to 4096..49152 rather than rejected. For
				// example, 1000 is stored as 4096 and 100000 as 49152.
				_uploadBufferSize = Math.Min(Math.Max(4096, value), 49152);
			}
		}

		public int UploadQueueLength
		{
			get
			{
				return _uploadQueueLength;
			}
			set
			{
				// Values are clamped to 0..8. For example, -1 stores 0 and 20 stores 8.
				_uploadQueueLength = Math.Min(Math.Max(0, value), 8);
			}
		}

		public int DownloadBufferSize
		{
			get
			{
				return _downloadBufferSize;
			}
			set
			{
				// Uses the same 4096..49152 clamp as UploadBufferSize.
				_downloadBufferSize = Math.Min(Math.Max(4096, value), 49152);
			}
		}

		public int DownloadQueueLength
		{
			get
			{
				return _downloadQueueLength;
			}
			set
			{
				// Uses the same 0..8 clamp as UploadQueueLength.
				_downloadQueueLength = Math.Min(Math.Max(0, value), 8);
			}
		}

		/// <summary>
		/// Some SSH servers are sending a welcome message, wait until we receive it before sending anything.
		/// </summary>
		public bool WaitForServerWelcomeMessage
		{
			get
			{
				return HasOption(SftpOptions.WaitForServerWelcomeMessage);
			}
			set
			{
				SetOption(SftpOptions.WaitForServerWelcomeMessage, value);
			}
		}

		public bool PostponeChannelClose
		{
			get
			{
				return HasOption(SftpOptions.PostponeChannelClose);
			}
			set
			{
				SetOption(SftpOptions.PostponeChannelClose, value);
			}
		}

		/// <summary>
		/// This is not part of _options, so GetOptions and SetOptions neither report nor change it.
		/// GetSshOptions reads it directly.
		/// </summary>
		public bool EnableSignaturePadding { get; set; }

		public bool TryPasswordFirst { get; set; }

		public LinkFollowMode MultiFileLinkMode
		{
			get
			{
				return _multiFileLinkMode;
			}
			set
			{
				// An invalid value throws from the validator before the field is assigned, so the
				// previous setting is kept. The other three enum setters below use the same order.
				ArgumentValidator.ValidateLinkFollowMode(value, "value");
				_multiFileLinkMode = value;
			}
		}

		public FileModeMode MultiFileMoveMode
		{
			get
			{
				return _multiFileMoveMode;
			}
			set
			{
				ArgumentValidator.ValidateFileModeMode(value, "value");
				_multiFileMoveMode = value;
			}
		}

		public FileItemDateTimeType RestoreDateTime
		{
			get
			{
				return _restoreDateTime;
			}
			set
			{
				ArgumentValidator.ValidateItemDateTimes(value, "value");
				_restoreDateTime = value;
			}
		}

		public TimeComparisonType TimeComparisonGranularity
		{
			get
			{
				return _timeComparisonGranularity;
			}
			set
			{
				// The constructor assigns through this setter, so Second must pass this
				// validation.
				ArgumentValidator.ValidateTimeComparison(value, "value");
				_timeComparisonGranularity = value;
			}
		}

		public bool RecheckItemExistence { get; set; }

		public bool UsePosixRename { get; set; }

		public bool RaiseEventsFromCurrentThread { get; set; }

		public bool DisablePutFileZeroOffsetTruncate { get; set; }

		public bool DisableFxpStatWorkaround { get; set; }

		public bool DisablePathNormalization { get; set; }

		public bool TreatUnknownItemsAsFiles { get; set; }

		public bool DisableRealPathWorkaround { get; set; }

		public bool EnableBrokenRealPathWorkaround { get; set; }

		public bool LogChecksums { get; set; }

		public bool RevertSymlinkArguments { get; set; }

		private SftpOptions _options;

		private LinkFollowMode _multiFileLinkMode;

		private FileModeMode _multiFileMoveMode;

		private FileItemDateTimeType _restoreDateTime;

		private TimeComparisonType _timeComparisonGranularity;

		/// <summary>
		/// Excluded from serialization and reset to 0 by Clone.
		/// </summary>
		[NonSerialized]
		internal int useCount;

		private int _uploadBufferSize;

		private int _uploadQueueLength;

		private int _downloadBufferSize;

		private int _downloadQueueLength;
	}
}
