using System;
using System.IO;

namespace AlsaVia
{
   /// <summary>
   /// Stream base class that runs cleanup code when disposed.
   /// </summary>
   internal abstract class CleanupStream : Stream, IDisposable
   {
      protected CleanupStream ()
      {
      }

      /// <summary>
      /// Called when the stream is being disposed.
      /// </summary>
      protected virtual void OnDisposing ()
      {
      }

      /// <summary>
      /// OnDisposing runs only on an explicit Dispose, never from a finalizer, and before the base
      /// Stream closes.
      /// </summary>
      protected override void Dispose (bool disposing)
      {
         if (disposing)
         {
            OnDisposing ();
         }
         base.Dispose (disposing);
      }
   }
}
