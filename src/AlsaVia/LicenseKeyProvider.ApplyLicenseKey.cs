/*
 * Sets the license key to a file URI of the executing assembly and returns true. An
 * InvalidOperationException is rethrown as LicensingException, or the method returns false if the
 * exception has no message.
 */
using System;
using System.Reflection;

namespace AlsaVia
{
	internal static partial class LicenseKeyProvider
	{
		public static bool ApplyLicenseKey()
		{
			Assembly executingAssembly=Assembly.GetExecutingAssembly();
			string location=executingAssembly.Location;
			
			try
			{
				Licensing.Key="file://"+location;
				
				return true;
			}
			catch(InvalidOperationException ex)
			{
				if(ex.Message.Length!=0)
				{
					throw new LicensingException(ex.Message);
				}
				return false;
			}
		}
	}
}
