using System;

namespace AlsaVia
{
   /// <summary>
   /// Encapsulates a logger.
   /// </summary>
   /// <remarks>
   /// This class is used as an IVerboseLogger decorator that allows a logger to be assigned later. You can also
   /// use it as a decorator base class and a generic "anonymous" logger object.
   /// </remarks>
   internal class ForwardingLogger : IVerboseLogger
	{
      private IVerboseLogger innerLogger;
      
      /// <summary>
      /// Initializes a new instance of the ForwardingLogger class with no inner object.
      /// </summary>
      public ForwardingLogger()
      {
      }
      
      /// <summary>
      /// Initializes a new instance of the ForwardingLogger class wrapping an existing IVerboseLogger.
      /// </summary>
      /// <param name="logger">Inner logger to decorate.</param>
      public ForwardingLogger (IVerboseLogger logger)
      {
         Logger = logger;
      }

		/// <summary>
		/// Gets or sets the IVerboseLogger object wrapped/encapsulated by this ForwardingLogger object.
		/// </summary>
		/// <value>Encapsulated logger object.</value>
      public IVerboseLogger Logger
      {
			get
			{
				return this.innerLogger;
			}
			set
			{
				this.innerLogger = value;
			}
		}

      LogLevel IVerboseLogger.Level
      {
         get
         {
            // The property is read once into a local, so a concurrent reassignment cannot change
            // the target between the null check and the call.
            IVerboseLogger logger = this.Logger;
            // With no inner logger the level reads Off, and a level set meanwhile is dropped
            // rather than stored.
            return logger != null ? logger.Level : LogLevel.Off;
         }
         set
         {
            IVerboseLogger logger = this.Logger;
            if (logger == null) return;
            logger.Level = value;
         }
      }

      #region IVerboseLogger Members

      void AlsaVia.IVerboseLogger.Write (
         LogLevel level, Type objectType, int objectId, string area, string message)
      {
         // Messages written while no inner logger is assigned are discarded, not buffered for
         // later.
         IVerboseLogger logger = this.Logger;
         if (logger == null)
            return;
         logger.Write (level, objectType, objectId, area, message);
      }

      void AlsaVia.IVerboseLogger.Write (
         LogLevel level, Type objectType, int objectId, string area, string message, byte[] buffer, int offset, int length)
      {
         IVerboseLogger logger = this.Logger;
         if (logger == null)
            return;
         logger.Write (level, objectType, objectId, area, message, buffer, offset, length);
      }
      #endregion
   }
}
