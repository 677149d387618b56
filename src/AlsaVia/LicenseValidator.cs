using System;
using System.Reflection;

namespace AlsaVia
{
   /// <summary>
   /// Utility class for checking whether the product is licensed.
   /// </summary>
   internal static class LicenseValidator
	{
      /// <summary>
      /// Sets the license key from the location of the executing assembly.
      /// </summary>
      /// <returns>True if licensed false if no license.</returns>
      public static bool SetLicenseKeyFromAssembly ()
      {
         String urlFile;
         Assembly assemblyInfo = Assembly.GetExecutingAssembly();
         urlFile = assemblyInfo.Location;
         try
         {
            // An InvalidOperationException with an empty message means "not licensed" and returns
            // false. Any other message is rethrown as LicensingException.
            Licensing.Key = @"file://" + urlFile;
            return true;
         }
         catch (InvalidOperationException ex)
         {
            if (ex.Message.Length != 0)
            {
               throw new LicensingException(ex.Message);
            }
            return false;
         }
      }
   }
}
