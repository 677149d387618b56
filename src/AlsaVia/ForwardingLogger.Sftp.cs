/*
 * An IVerboseLogger that tolerates a missing inner logger and passes every call to whichever one
 * is currently set. While none is set, Level reads as Off and writes and level changes are
 * dropped. Its members are explicit interface implementations, so they are reachable only through
 * IVerboseLogger.
 */
using System;

namespace AlsaVia
{
    internal class ForwardingLogger : IVerboseLogger
    {
        public ForwardingLogger()
        {
        }

        public ForwardingLogger(IVerboseLogger logger)
        {
            Logger = logger;
        }

        /// <summary>
        /// Can be replaced at any time through Logger, and each call uses whatever value is current
        /// at that moment.
        /// </summary>
        private IVerboseLogger logger;

        public IVerboseLogger Logger
        {
            get { return logger; }
            set { logger = value; }
        }

        LogLevel IVerboseLogger.Level
        {
            get { return Logger == null ? LogLevel.Off : Logger.Level; }
            set
            {
                if (Logger == null) return;
                Logger.Level = value;
            }
        }

        void IVerboseLogger.Write(LogLevel level, Type objectType, int objectId, string area, string message)
        {
            if (Logger == null) return;
            Logger.Write(level, objectType, objectId, area, message);
        }

        void IVerboseLogger.Write(LogLevel level, Type objectType, int objectId, string area, string message, byte[] buffer, int offset, int length)
        {
            if (Logger == null) return;
            Logger.Write(level, objectType, objectId, area, message, buffer, offset, length);
        }
    }
}
