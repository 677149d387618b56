/*
 * Reports an exception together with the session id and the module type it was raised in. All
 * three values are set once by the internal constructor, and the private setters keep them
 * read-only to handlers.
 */
using System;

namespace AlsaVia.Net.Servers
{
   public class ErrorEventArgs : EventArgs
   {
      private Int32 sessionId;
      private Type moduleType;
      private Exception error;

      internal ErrorEventArgs(Int32 id, Type type, Exception exception)
      {
         SessionId = id;
         ModuleType = type;
         Error = exception;
      }

      public Int32 SessionId
      {
         get
         {
            return sessionId;
         }
         private set
         {
            sessionId = value;
         }
      }

      public Type ModuleType
      {
         get
         {
            return moduleType;
         }
         private set
         {
            moduleType = value;
         }
      }

      public Exception Error
      {
         get
         {
            return error;
         }
         private set
         {
            error = value;
         }
      }
   }
}
