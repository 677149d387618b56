/*
 * Holds the FTP client's settings on top of SslSettings. Boolean switches are bits of one
 * FtpOptions field, read and written through GetOption and SetOption. Enum and format settings are
 * checked on assignment before they are stored. The keep-alive intervals are stored in
 * milliseconds but exposed in seconds. Clone copies member-wise and zeroes usage. Two helper types
 * follow: one holds reflected FtpWebRequest methods, the other accepts only three checksum types.
 */
using AlsaVia.FileSystem;
using System;
using System.Reflection;

#pragma warning disable 1591

namespace AlsaVia.Net {

	[Serializable]
	public class FtpSettings: SslSettings, IFtpClientSettings, ICloneable {

		/// <summary>
		/// Each Boolean property below maps to one flag of this field, and all flags start clear.
		/// </summary>
		private FtpOptions options;
		private string as400ListingDateFormat;
		private FtpSecureUpgradeType sslUpgradeType;
		private LinkFollowMode multiFileLinkMode;
		private FileModeMode multiFileMoveMode;
		private FileItemDateTimeType restoreDateTime;
		private TimeComparisonType timeComparisonGranularity;
		private FtpChecksumType preferredChecksumType;
		internal Int32 keepAliveTransferIntervalMs;
		internal Int32 keepAliveIdleIntervalMs;
		/// <summary>
		/// Not serialized, and reset to 0 by Clone, so a copy never inherits the original's count.
		/// </summary>
		[NonSerialized]
		internal Int32 usage;

		/// <summary>
		/// Sets the defaults: upgrade Any, second-level time comparison, 30 s transfer and 120 s
		/// idle keep-alive, session reuse on, and SHA1 checksums. Other enum fields keep their zero
		/// values.
		/// </summary>
		public FtpSettings() {
			sslUpgradeType = FtpSecureUpgradeType.Any;
			timeComparisonGranularity = TimeComparisonType.Second;
			keepAliveTransferIntervalMs = 30000;
			keepAliveIdleIntervalMs = 120000;
			SslReuseSessions = true;
			PreferredChecksumType = FtpChecksumType.SHA1;
		}

		internal TlsParameters GetTlsParameters() {
			return ToParameters();
		}

		internal FtpOptions GetOptions() {
			return options;
		}

		internal void SetOptions(FtpOptions value) {
			options = value;
		}

		private Boolean GetOption(FtpOptions option) {
			// True only when every bit of option is set.
			return (options & option) == option;
		}

		private void SetOption(FtpOptions option, Boolean value) {
			if (value) options |= option;
			else options &= ~option;
		}

		/// <summary>
		/// MemberwiseClone is a shallow copy, including fields inherited from SslSettings. The new
		/// modifier hides the base Clone so that callers get an FtpSettings.
		/// </summary>
		public new FtpSettings Clone() {
			FtpSettings s = (FtpSettings) MemberwiseClone();
			s.usage = 0;
			return s;
		}

		/// <summary>
		/// Goes through the typed Clone so that the usage reset also happens here.
		/// </summary>
		Object ICloneable.Clone() {
			return Clone();
		}

		public Boolean DoNotSendSignals {
			get { return GetOption(FtpOptions.DoNotSendSignals); }
			set { SetOption(FtpOptions.DoNotSendSignals, value); }
		}

		public Boolean DoNotSendAbort {
			get { return GetOption(FtpOptions.DoNotSendAbort); }
			set { SetOption(FtpOptions.DoNotSendAbort, value); }
		}

		public Boolean KeepAliveDuringTransfer {
			get { return GetOption(FtpOptions.KeepAliveDuringTransfer); }
			set { SetOption(FtpOptions.KeepAliveDuringTransfer, value); }
		}

		public Boolean ForceSilentCcc {
			get { return GetOption(FtpOptions.ForceSilentCcc); }
			set { SetOption(FtpOptions.ForceSilentCcc, value); }
		}

		public Boolean ForceActiveCcc {
			get { return GetOption(FtpOptions.ForceActiveCcc); }
			set { SetOption(FtpOptions.ForceActiveCcc, value); }
		}

		public Boolean SendDataAsynchronously {
			get { return GetOption(FtpOptions.SendDataAsynchronously); }
			set { SetOption(FtpOptions.SendDataAsynchronously, value); }
		}

		public Boolean TimeoutAsynchronousMethods {
			get { return GetOption(FtpOptions.TimeoutAsynchronousMethods); }
			set { SetOption(FtpOptions.TimeoutAsynchronousMethods, value); }
		}

		public Boolean DoNotDetectFeatures {
			get { return GetOption(FtpOptions.DoNotDetectFeatures); }
			set { SetOption(FtpOptions.DoNotDetectFeatures, value); }
		}

		public Boolean IgnorePassiveModeAddress {
			get { return GetOption(FtpOptions.IgnorePassiveModeAddress); }
			set { SetOption(FtpOptions.IgnorePassiveModeAddress, value); }
		}

		public Boolean EnableMultipleBlockingCalls {
			get { return GetOption(FtpOptions.EnableMultipleBlockingCalls); }
			set { SetOption(FtpOptions.EnableMultipleBlockingCalls, value); }
		}

		public Boolean PauseBeforeUploadClose {
			get { return GetOption(FtpOptions.PauseBeforeUploadClose); }
			set { SetOption(FtpOptions.PauseBeforeUploadClose, value); }
		}

		public Boolean DisableInvalidPassiveModeAddressWorkaround {
			get { return GetOption(FtpOptions.DisableInvalidPassiveModeAddressWorkaround); }
			set { SetOption(FtpOptions.DisableInvalidPassiveModeAddressWorkaround, value); }
		}

		public Boolean EnableControlConnectionFlushing {
			get { return GetOption(FtpOptions.EnableControlConnectionFlushing); }
			set { SetOption(FtpOptions.EnableControlConnectionFlushing, value); }
		}

		public Boolean ConnectPassiveLater {
			get { return GetOption(FtpOptions.ConnectPassiveLater); }
			set { SetOption(FtpOptions.ConnectPassiveLater, value); }
		}

		public Boolean UseLargeBuffers {
			get { return GetOption(FtpOptions.UseLargeBuffers); }
			set { SetOption(FtpOptions.UseLargeBuffers, value); }
		}

		public Boolean ReuseControlConnectionSession {
			get { return GetOption(FtpOptions.ReuseControlConnectionSession); }
			set { SetOption(FtpOptions.ReuseControlConnectionSession, value); }
		}

		public Boolean ForceListHiddenFiles {
			get { return GetOption(FtpOptions.ForceListHiddenFiles); }
			set { SetOption(FtpOptions.ForceListHiddenFiles, value); }
		}

		public Boolean DisableProgressPercentage {
			get { return GetOption(FtpOptions.DisableProgressPercentage); }
			set { SetOption(FtpOptions.DisableProgressPercentage, value); }
		}

		/// <summary>
		/// The field changes only after EnumValidator's call returns, and the other enum setters
		/// follow the same order.
		/// </summary>
		public LinkFollowMode MultiFileLinkMode {
			get { return multiFileLinkMode; }
			set {
				EnumValidator.ValidateLinkFollowMode(value, "value");
				multiFileLinkMode = value;
			}
		}

		public FileModeMode MultiFileMoveMode {
			get { return multiFileMoveMode; }
			set {
				EnumValidator.ValidateFileModeMode(value, "value");
				multiFileMoveMode = value;
			}
		}

		public FileItemDateTimeType RestoreDateTime {
			get { return restoreDateTime; }
			set {
				EnumValidator.ValidateDateTimeFlags(value, "value");
				restoreDateTime = value;
			}
		}

		public TimeComparisonType TimeComparisonGranularity {
			get { return timeComparisonGranularity; }
			set {
				EnumValidator.ValidateTimeComparisonGranularity(value, "value");
				timeComparisonGranularity = value;
			}
		}

		public Boolean RecheckItemExistence { get; set; }

		public FtpChecksumType PreferredChecksumType {
			get { return preferredChecksumType; }
			set {
				ChecksumTypeValidator.Validate(value, "value");
				preferredChecksumType = value;
			}
		}

		/// <summary>
		/// Values below 30, including negative ones, become 30. Above 2147483, times 1000 would
		/// pass Int32.MaxValue (2147483647), so those values throw. 45 is stored as 45000 ms, and
		/// the getter divides back.
		/// </summary>
		public Int32 KeepAliveDuringTransferInterval {
			get { return keepAliveTransferIntervalMs / 1000; }
			set {
				if (value < 30) value = 30;
				if (value > 2147483) throw ArgumentChecks.CreateArgumentOutOfRange("value", value, "Argument is out of range of valid values.");
				keepAliveTransferIntervalMs = value * 1000;
			}
		}

		public Int32 KeepAliveDuringIdleInterval {
			get { return keepAliveIdleIntervalMs / 1000; }
			set {
				// Zero or a negative value is stored as 0, 1 to 29 becomes 30, and the same upper
				// limit applies.
				if (value <= 0) value = 0;
				else if (value < 30) value = 30;
				else if (value > 2147483) throw ArgumentChecks.CreateArgumentOutOfRange("value", value, "Argument is out of range of valid values.");
				keepAliveIdleIntervalMs = value * 1000;
			}
		}

		public Boolean ForceMdtmForGetFileDateTime { get; set; }

		public String UploadCommand { get; set; }

		public Boolean UseLegacyPaths { get; set; }

		public Boolean RaiseEventsFromCurrentThread { get; set; }

		public String As400ListingDateFormat {
			get { return as400ListingDateFormat; }
			set {
				if (value == null)
					as400ListingDateFormat = null;
				else {
					if (value.Length != 3) throw ArgumentChecks.CreateArgumentOutOfRange("value", value, "Invalid date format provided. Value should be in format 'YMD', 'DMY', 'MDY', etc.");

					// The weights are m=2, d=1 and y=4. Three letters sum to 7 only as 1+2+4, so
					// each letter must appear exactly once. "YMD" passes, while "MMY" (8) fails.
					// The value is stored in its original case.
					Int32 tokens = 0;
					foreach (Char c in value.ToLower(System.Globalization.CultureInfo.InvariantCulture))
						switch (c) {
							case 'm':
								tokens += 2;
								break;
							case 'd':
								tokens += 1;
								break;
							case 'y':
								tokens += 4;
								break;
							default:
								throw ArgumentChecks.CreateArgumentOutOfRange("value", value, "Invalid date format provided. Value should be in format 'YMD', 'DMY', 'MDY', etc.");
						}

					if (tokens != 7) throw ArgumentChecks.CreateArgumentOutOfRange("value", value, "Invalid date format provided. Value should be in format 'YMD', 'DMY', 'MDY', etc.");

					as400ListingDateFormat = value;
				}
			}
		}

		public Boolean DisableImplicitAs400NameFormat { get; set; }

		public FtpSecureUpgradeType SslUpgradeType {
			get { return sslUpgradeType; }
			set {
				// Only TLS, SSL and Any are accepted. Any other value, undefined casts included,
				// throws and leaves the setting unchanged.
				switch (value) {
					case FtpSecureUpgradeType.TLS:
					case FtpSecureUpgradeType.SSL:
					case FtpSecureUpgradeType.Any:
						sslUpgradeType = value;
						break;
					default:
						throw ArgumentChecks.CreateArgumentOutOfRange("value", value, "Unsupported upgrade type.");
				}
			}
		}

		public Boolean SslReuseSessions { get; set; }

		/// <summary>The deflate level (0-9) of MODE Z uploads.</summary>
		public Int32 CompressionLevel { get; set; } = 6;

		/// <summary>Whether OPTS MLST chooses the facts of machine listings; null means yes.</summary>
		public Boolean? EnableFactsNegotiation { get; set; }

		/// <summary>Whether the server's name is looked up before the connection instead of by the proxy.</summary>
		public Boolean AlwaysResolveServerName { get; set; }

	}

	/// <summary>
	/// Looks up the parameterless GetResponse and GetRequestStream methods once, when the type is
	/// first used. Each field is null if no such public method exists.
	/// </summary>
	internal sealed class FtpWebRequestMethods {

		private FtpWebRequestMethods() {
		}

		public static readonly MethodInfo GetResponseMethod = typeof(FtpWebRequest).GetMethod("GetResponse", new Type[0]);
		public static readonly MethodInfo GetRequestStreamMethod = typeof(FtpWebRequest).GetMethod("GetRequestStream", new Type[0]);

	}

	internal static class ChecksumTypeValidator {

		/// <summary>
		/// Returns for Crc, MD5 and SHA1 and throws for any other value, including numbers cast to
		/// the enum.
		/// </summary>
		public static void Validate(FtpChecksumType value, String paramName) {
			switch (value) {
				case FtpChecksumType.Crc:
				case FtpChecksumType.MD5:
				case FtpChecksumType.SHA1:
					return;
				default:
					throw ArgumentChecks.CreateArgumentOutOfRange(paramName, value, "Invalid enum value.");
			}
		}

	}

}

#pragma warning restore 1591
