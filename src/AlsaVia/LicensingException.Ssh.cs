using System;

namespace AlsaVia
{
   /// <summary>
   /// Exception thrown due to insufficient license.
   /// </summary>
   internal class LicensingException : Exception
   {
      /// <summary>
      /// Initializes a new instance of the LicensingException class.
      /// </summary>
      /// <param name="message">Error message.</param>
      public LicensingException (string message)
         : base (message)
      {
      }
   }
}
