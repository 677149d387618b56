using System;
using System.Reflection;

namespace AlsaVia.Net
{
	/// <summary>
	/// Checks made before a connection uses its settings.
	/// </summary>
	internal static class SocketErrorMessages
	{
		/// <summary>
		/// Throws T (message, status) when the TLS parameters allow no protocol version.
		/// </summary>
		public static void EnsureValid<T>(TlsParameters parameters, NetConnectionExceptionStatus status) where T : Exception
		{
			if ((parameters.Version & TlsVersion.Any) == 0)
				throw (T)Activator.CreateInstance(typeof(T), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
					new object[] { "No TLS/SSL protocol version is allowed.", status }, null);
		}
	}
}
