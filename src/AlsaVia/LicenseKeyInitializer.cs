/*
 * Points the licensing key at the executing assembly's own file, given as a file URL, and reports
 * whether the assignment succeeded.
 */
using System;
using System.Security.Policy;
using System.Reflection;

namespace AlsaVia
{
   static class LicenseKeyInitializer
   {
      public static Boolean TrySetLicenseKey()
      {
         String   licenseFile;
         Assembly thisCode= Assembly.GetExecutingAssembly();
         licenseFile= thisCode.Location;
         try
         {
            Licensing.Key= "file://"+ licenseFile;
            return true;
         }
         catch (InvalidOperationException x)
         {
           // An empty message gives false; a non-empty one is rethrown as a LicensingException.
           if (x.Message.Length!=0)
              throw new LicensingException(x.Message);
            return false;
         }
      }
   }
}
