/*
 * Declares the Windows iphlpapi GetNetworkParams import; the private constructor keeps the class
 * from being instantiated.
 */
using System;
using System.Runtime.InteropServices;


namespace AlsaVia
{
	internal sealed class NetworkParamsNative
	{
		[DllImport("iphlpapi.dll", EntryPoint="GetNetworkParams", CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern int GetNetworkParams(IntPtr buffer, ref int bufferSize);
		
		private NetworkParamsNative()
		{
		}
	}
}
