/*
 * Passes every log call to an inner IVerboseLogger that can be set or replaced after construction,
 * so the logging target can change while callers keep the same object. With no inner logger set,
 * writes are dropped, setting Level does nothing, and Level reads as Int32.MaxValue cast to
 * LogLevel. The interface members are implemented explicitly, so callers reach them only through
 * an IVerboseLogger reference.
 */
#region Using directives

using System;

#endregion

namespace AlsaVia
{
    #region ForwardingLogger

    internal class ForwardingLogger : IVerboseLogger
    {
        private IVerboseLogger _logWriter;

        #region Constructors and Destructors

        public ForwardingLogger()
        {
        }

        public ForwardingLogger(IVerboseLogger logWriter)
        {
            Logger = logWriter;
        }

        #endregion

        #region Public properties

        public IVerboseLogger Logger
        {
            set { _logWriter = value; }
            get { return _logWriter; }
        }

        #endregion

        #region Public methods

        LogLevel IVerboseLogger.Level
        {
            set
            {
                // Reading Logger once into a local keeps the null check and the call on the same
                // instance even if Logger is reassigned between them.
                var logger = Logger;
                if (logger != null)
                    logger.Level = value;
            }
            get
            {
                var writer = Logger;

                return writer != null
                           ? writer.Level
                           : (LogLevel)Int32.MaxValue;
            }
        }

        void IVerboseLogger.Write(LogLevel level, Type objectType, int objectId,
                                  string area, string message)
        {
            var logger = Logger;
            if (logger == null)
                return;

            logger.Write(level, objectType, objectId, area, message);
        }

        void IVerboseLogger.Write(LogLevel level, Type objectType, int objectId,
                                  string area, string message, byte[] buffer,
                                  int offset, int length)
        {
            var logger = Logger;
            if (logger == null)
                return;

            logger.Write(level, objectType, objectId, area, message,
                         buffer, offset, length);
        }

        #endregion
    }
    #endregion
}
