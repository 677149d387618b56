/*
 * A logger decorator that fixes the object type and id of each entry and puts a constant prefix in
 * front of each message; for example, prefix "[1] " and message "open" give "[1] open". It
 * tolerates a null inner logger: Level reads as Off and writes are dropped. A null prefix leaves
 * messages unchanged. Its members are public, so they can be called on the class directly as well
 * as through the interface.
 */
using System;

namespace AlsaVia
{
    internal class PrefixedLogger : IVerboseLogger
    {
        public PrefixedLogger(IVerboseLogger logger, Type objectType, int objectId, string prefix)
        {
            this.objectType = objectType;
            this.objectId = objectId;
            this.logger = logger;
            this.prefix = prefix;
        }

        private readonly IVerboseLogger logger;
        private readonly string prefix;
        private readonly Type objectType;
        private readonly int objectId;

        public LogLevel Level
        {
            get { return logger != null ? logger.Level : LogLevel.Off; }
            set { if (logger != null) logger.Level = value; }
        }

        /// <summary>
        /// The objectType and objectId arguments are ignored in favour of the values captured at
        /// construction.
        /// </summary>
        public void Write(LogLevel level, Type objectType, int objectId, string area, string message)
        {
            if (logger != null)
                if (prefix != null) logger.Write(level, this.objectType, this.objectId, area, prefix + message);
                else logger.Write(level, this.objectType, this.objectId, area, message);
        }

        public void Write(LogLevel level, Type objectType, int objectId, string area, string message, byte[] buffer, int offset, int length)
        {
            if (logger != null)
                if (prefix != null) logger.Write(level, this.objectType, this.objectId, area, prefix + message, buffer, offset, length);
                else logger.Write(level, this.objectType, this.objectId, area, message, buffer, offset, length);
        }
    }
}
