/*
 * Writes a UMMailboxTranscriptionEnabledSetting member through an XmlWriter as its text, which
 * equals the member name. For example, Enabled writes "Enabled".
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange {
	/// <summary>
	/// Writes a UMMailboxTranscriptionEnabledSetting value as its schema text.
	/// </summary>
	
	internal class UMMailboxTranscriptionEnabledSettingWriter {
		public UMMailboxTranscriptionEnabledSettingWriter() {}
		public static void WriteEnumValue(System.Xml.XmlWriter writer, UMMailboxTranscriptionEnabledSetting value) {
			switch (value) {
				default:
					// An unmatched value throws before anything is written.
					throw new System.ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
				case UMMailboxTranscriptionEnabledSetting.Disabled:
					writer.WriteValue("Disabled");
					return;
				case UMMailboxTranscriptionEnabledSetting.Enabled:
					writer.WriteValue("Enabled");
					return;
				// Unknown is a real member and is written as the text "Unknown", not skipped.
				case UMMailboxTranscriptionEnabledSetting.Unknown:
					writer.WriteValue("Unknown");
					return;
			}
		}
	}
}
