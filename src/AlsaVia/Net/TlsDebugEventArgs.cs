using System;

namespace AlsaVia.Net
{
	public class TlsDebugEventArgs : EventArgs
	{
		private readonly TlsDebugEventGroup group;
		private readonly TlsDebugEventSource source;
		private readonly string message;
		private readonly byte[] rawData;

		public TlsDebugEventArgs(TlsDebugEventGroup group, TlsDebugEventSource source, string message, byte[] rawData)
		{
			this.group = group;
			this.source = source;
			this.message = message;
			this.rawData = rawData;
		}

		public TlsDebugEventGroup Group { get { return group; } }

		public TlsDebugEventSource Source { get { return source; } }

		public string Message { get { return message; } }

		/// <summary>
		/// A copy of the raw data of the event, or null when it has none.
		/// </summary>
		public byte[] GetRawData()
		{
			return rawData == null ? null : (byte[])rawData.Clone();
		}
	}
}
