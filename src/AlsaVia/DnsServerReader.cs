/*
 * Lists the DNS server addresses known to Windows. It calls GetNetworkParams twice: first to learn
 * the required buffer size, then to fill an unmanaged buffer. It then walks the linked address
 * entries in that buffer and frees the buffer on every path.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Net.Sockets;


namespace AlsaVia
{
	internal static class DnsServerReader
	{
		[System.Security.SecuritySafeCritical]
		public static string[] GetDnsServers()
		{
			// Any non-Windows platform gets a NotSupportedException.
			if (!OperatingSystem.IsWindows())
				throw new NotSupportedException("This method is not supported on Mono.");			

			int buflen = 0;
			NetworkParamsNative.GetNetworkParams(IntPtr.Zero, ref buflen);

			if (buflen == 0)
				throw new Exception("Unable to determine DNS servers.");

			IntPtr buffer = Marshal.AllocHGlobal(buflen);

			try
			{
				if (NetworkParamsNative.GetNetworkParams(buffer, ref buflen) != 0)
					throw new Exception("Unable to determine DNS servers.");

				var dnsServers = new List<string>();

				// In a 64-bit process the start offset is 128+4+128+4+8 = 272 bytes; in a 32-bit
				// process it is 268.
				var dnsAdressPtr = new IntPtr(buffer.ToInt64() +
                    128 + // skipping the host name
					4 +
					128 + // skipping the domain name
                    4 +
					IntPtr.Size); // skipping the current DNS server pointer

				// Each entry's address is added before its next pointer is followed, so the last
				// entry (whose next pointer is zero) is still included.
				while (dnsAdressPtr != IntPtr.Zero)
				{
					// the address string follows the pointer to the next entry
					string ipAdd = UnmanagedBuffer.ReadAnsiString(new IntPtr(dnsAdressPtr.ToInt64() + IntPtr.Size));

					var nextPtr = UnmanagedBuffer.ReadIntPtrAt(dnsAdressPtr, 0);

					dnsAdressPtr = nextPtr;

					dnsServers.Add(ipAdd);

				}

				return dnsServers.ToArray();
			}
			finally
			{
				Marshal.FreeHGlobal(buffer);
			}
		}
	}
}
