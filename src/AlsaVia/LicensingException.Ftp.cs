/*
 * A plain exception type that only passes its message to the base Exception.
 */
using System;

namespace AlsaVia
{
   class LicensingException: Exception
   {
      public LicensingException(string msg)
         : base(msg)
      {
      }
   }
}
