using System;
using System.Reflection;

namespace AlsaVia
{
	internal static class LicenseActivator
	{
		/// <summary>
		/// Returns false only when assignment fails with an empty message; any other message is
		/// rethrown as LicenseKeyException.
		/// </summary>
		public static bool ApplyLicenseFile()
		{
			string location = Assembly.GetExecutingAssembly().Location;
			try
			{
				Licensing.Key = "file://" + location;
				return true;
			}
			catch (InvalidOperationException ex)
			{
				if (ex.Message.Length != 0)
				{
					throw new LicenseKeyException(ex.Message);
				}
				return false;
			}
		}
	}
}
