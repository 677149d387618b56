using System;
using System.Net;
using System.Net.Sockets;

namespace AlsaVia.Net
{
	/// <summary>
	/// Host name and address helpers of the control connection: an IP literal is taken as it is,
	/// a name is looked up through DNS.
	/// </summary>
	internal static class DnsHelper
	{
		/// <summary>The end point of an IP literal host, or null for a host name.</summary>
		public static IPEndPoint TryParseEndPoint(string host, int port)
		{
			IPAddress address;
			if (host != null && IPAddress.TryParse(host.Trim('[', ']'), out address))
				return new IPEndPoint(address, port);
			return null;
		}

		public static IAsyncResult BeginGetHostEntry(string host, AsyncCallback callback)
		{
			return Dns.BeginGetHostEntry(host, callback, null);
		}

		public static IPHostEntry EndGetHostEntry(IAsyncResult asyncResult)
		{
			return Dns.EndGetHostEntry(asyncResult);
		}

		public static string GetSocketErrorMessage(SocketException exception)
		{
			return exception.Message;
		}
	}

	/// <summary>Checks of connection arguments that end in the client's own exception type.</summary>
	internal static class ParameterValidator
	{
		public static IPEndPoint ParseIPAddress(string host, int port)
		{
			return DnsHelper.TryParseEndPoint(host, port);
		}

		/// <summary>TLS parameters must allow at least one protocol version.</summary>
		public static void ValidateTlsParameters<T>(TlsParameters parameters, FtpExceptionStatus status) where T : Exception
		{
			if (parameters.Version == TlsVersion.None)
				throw (T)Activator.CreateInstance(typeof(T), "TLS/SSL parameters allow no protocol version.", status);
		}
	}
}
