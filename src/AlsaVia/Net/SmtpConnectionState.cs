/*
 * Immutable record of whether a connection is up, plus a native error code; ConnectedState is the
 * shared instance for success with code 0. Connection and Connected return the same field, and
 * Connection is hidden from editors.
 */
using System;
using System.ComponentModel;

namespace AlsaVia.Net
{
	[Serializable]
	public class SmtpConnectionState
	{
		internal static readonly SmtpConnectionState ConnectedState = new SmtpConnectionState(true, 0);
		private readonly bool _connected;
		private readonly int _errorCode;
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		public bool Connection
		{
			get
			{
				return this._connected;
			}
		}
		public bool Connected
		{
			get
			{
				return this._connected;
			}
		}
		public int NativeErrorCode
		{
			get
			{
				return this._errorCode;
			}
		}
		internal SmtpConnectionState(bool connected, int errorCode)
		{
			this._connected = connected;
			this._errorCode = errorCode;
		}
	}
}
