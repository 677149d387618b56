/*
 * Carries the text of a response that was read, exposed read-only through Response.
 */
using AlsaVia.FileSystem;
using System;

namespace AlsaVia.Net
{
	[Serializable]
	public class SftpResponseReadEventArgs : EventArgs
	{
		private string _response;

		public SftpResponseReadEventArgs(string response)
		{
			_response = response;
		}

		public string Response { get { return _response; } }
	}
}
