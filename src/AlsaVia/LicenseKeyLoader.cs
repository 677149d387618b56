/*
 * Points licensing at this assembly's own file location and reports a rejection as false or as a
 * LicensingException.
 */
using System;
using System.Reflection;

namespace AlsaVia
{
	internal static class LicenseKeyLoader
	{ 
		public static bool TrySetLicenseKey()
		{
			String location;

			Assembly asm = Assembly.GetExecutingAssembly();

			location = asm.Location;
			try
			{
				Licensing.Key = "file://" + location;

				return true;
			}
			catch (InvalidOperationException exc)
			{
				// An empty message yields false, and any other message becomes a
				// LicensingException.
				if (exc.Message.Length != 0)
					throw new LicensingException(exc.Message);
				return false;
			}
		}
	}
}
