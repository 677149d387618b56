using System;

namespace AlsaVia.TerminalEmulation
{
	// Provides data for the VirtualTerminalDataReceived event.
	[Serializable]
	public class DataReceivedEventArgs : EventArgs
	{
		// Raw data.
		private string _rawData;

		// Control characters stripped data.
		private string _strippedData;

		// Initializes a new instance of the DataReceivedEventArgs class.
		internal DataReceivedEventArgs(string rawData, string strippedData)
		{
			// Both strings are kept as passed; the stripped form is not recomputed from the raw
			// data.
			_rawData = rawData;
			_strippedData = strippedData;
		}

		// Gets the data with all control characters.
		public string RawData
		{
			get
			{
				return _rawData;
			}
		}

		// Gets the data with control characters stripped.
		public string StrippedData
		{
			get
			{
				return _strippedData;
			}
		}
	}
}
