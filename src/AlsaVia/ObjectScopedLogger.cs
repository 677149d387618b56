/*
 * A decorator that tags every log entry with a fixed object type and id, ignoring the type and id
 * each caller passes, and can optionally log Info entries as Debug. Create is the only way to
 * build one, and it returns null for a null logger, so callers must allow a null result. Level
 * passes straight through, so setting it changes the shared inner logger.
 */
using System;

namespace AlsaVia
{
    internal class ObjectScopedLogger : IVerboseLogger
    {
        private readonly IVerboseLogger logger;
        private readonly Type objectType;
        private readonly int objectId;
        private readonly bool demoteInfoToDebug;

        private ObjectScopedLogger(IVerboseLogger logger, Type objectType, int objectId, bool demoteInfoToDebug)
        {
            this.logger = logger;
            this.objectType = objectType;
            this.objectId = objectId;
            this.demoteInfoToDebug = demoteInfoToDebug;
        }

        LogLevel IVerboseLogger.Level
        {
            get { return logger.Level; }
            set { logger.Level = value; }
        }

        void IVerboseLogger.Write(LogLevel level, Type objectType, int objectId, string area, string message, byte[] buffer, int offset, int length)
        {
            // Only Info is demoted; every other level, including Debug, passes through unchanged.
            if (level == LogLevel.Info && demoteInfoToDebug) level = LogLevel.Debug;
            logger.Write(level, this.objectType, this.objectId, area, message, buffer, offset, length);
        }

        void IVerboseLogger.Write(LogLevel level, Type objectType, int objectId, string area, string message)
        {
            if (level == LogLevel.Info && demoteInfoToDebug) level = LogLevel.Debug;
            logger.Write(level, this.objectType, this.objectId, area, message);
        }

        /// <summary>
        /// This overload keeps Info entries at Info.
        /// </summary>
        public static IVerboseLogger Create(IVerboseLogger logger, Type objectType, int objectId)
        {
            return Create(logger, objectType, objectId, false);
        }

        public static IVerboseLogger Create(IVerboseLogger logger, Type objectType, int objectId, bool demoteInfoToDebug)
        {
            return logger == null ? null : new ObjectScopedLogger(logger, objectType, objectId, demoteInfoToDebug);
        }
    }
}
