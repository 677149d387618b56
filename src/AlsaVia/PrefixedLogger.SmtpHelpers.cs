/*
 * Wraps another logger so every entry is attributed to a fixed owner type and id and, when a
 * prefix is set, carries that prefix before its message. With no inner logger, the level reads as
 * Off, setting it does nothing, and all writes are dropped.
 */
using System;

namespace AlsaVia
{
    internal class PrefixedLogger : IVerboseLogger
    {
        private readonly IVerboseLogger inner;
        private readonly string prefix;
        private readonly Type ownerType;
        private readonly int ownerId;

        public PrefixedLogger(IVerboseLogger innerLogger, Type type, int id, string messagePrefix)
        {
            ownerType = type;
            ownerId = id;
            inner = innerLogger;
            prefix = messagePrefix;
        }

        public LogLevel Level
        {
            get { return inner != null ? inner.Level : LogLevel.Off; }
            set { if (inner != null) inner.Level = value; }
        }

        public void Write(LogLevel level, Type objectType, int objectId, string area, string message)
        {
            if (inner != null)
            {
                if (prefix != null)
                {
                    // The objectType and objectId passed in are ignored in favour of the values
                    // fixed at construction.
                    inner.Write(level, ownerType, ownerId, area, prefix + message);
                    return;
                }
                inner.Write(level, ownerType, ownerId, area, message);
            }
        }

        public void Write(LogLevel level, Type objectType, int objectId, string area, string message, byte[] buffer,
            int offset,
            int length)
        {
            if (inner != null)
            {
                if (prefix != null)
                {
                    inner.Write(level, ownerType, ownerId, area, prefix + message, buffer, offset, length);
                    return;
                }
                inner.Write(level, ownerType, ownerId, area, message, buffer, offset, length);
            }
        }
    }
}
