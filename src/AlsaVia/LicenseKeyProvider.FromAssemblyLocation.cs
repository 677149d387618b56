/*
 * Sets the licensing key to a file URI built from the executing assembly's location, returning
 * true on success.
 */
using AlsaVia;
using System;
using System.Reflection;


namespace AlsaVia
{
	internal static partial class LicenseKeyProvider
	{
		
		public static bool SetLicenseKeyFromLocation()
		{
			string location;
			Assembly executingAssembly = Assembly.GetExecutingAssembly();

			location = executingAssembly.Location;
			try
			{
				Licensing.Key = "file://" + location;
				return true;
			}
			catch (InvalidOperationException invalidOperationException1)
			{
				InvalidOperationException invalidOperationException = invalidOperationException1;

                // An InvalidOperationException that has a message is rethrown as LicenseException;
                // one with an empty message yields false.
                if (invalidOperationException.Message.Length != 0)
				{
					LicenseException licenseException = new LicenseException(invalidOperationException.Message);
					throw licenseException;
				}
				
				return false;
			}
		}
	}
}
