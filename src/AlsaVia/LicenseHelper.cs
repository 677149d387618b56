using System;
using System.Reflection;

namespace AlsaVia
{
    internal static class LicenseHelper
    {
        public static bool TrySetLicenseKey()
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            string strCodeBase = asm.Location;
            try {
                Licensing.Key = "file://" + strCodeBase;
                return true;
            } catch (InvalidOperationException e) {
                // A non-empty message is rethrown as LicensingException; an empty one yields
                // false.
                if (e.Message.Length > 0) {
                    throw new LicensingException(e.Message);
                }
                return false;
            }
        }
    }
}
