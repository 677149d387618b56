/*
 * Wraps an IVerboseLogger so that every write carries the object type and id fixed at construction
 * and, when a prefix is given, has that prefix put before its message. The objectType and objectId
 * arguments of each Write are ignored in favour of the stored ones; level, area and any buffer
 * slice pass through unchanged. Reading or setting Level goes straight to the wrapped writer.
 */
#region Using directives

using System;

#endregion

namespace AlsaVia
{
    #region PrefixedLogger

    class PrefixedLogger : IVerboseLogger
    {
        readonly IVerboseLogger _logWriter;
        readonly string _prefix;
        readonly Type _objectType;
        readonly int _objectId;

        /// <summary>
        /// The writer may be null; writes then do nothing, and Level reads as Off.
        /// </summary>
        public PrefixedLogger(
            IVerboseLogger logWriter,
            Type objectType,
            int objectId,
            string prefix)
        {
            this._objectType = objectType;
            this._objectId = objectId;
            this._logWriter = logWriter;
            this._prefix = prefix;
        }

        #region Public properties

        public LogLevel Level
        {
            set { if (this._logWriter != null) this._logWriter.Level = value; }
            get { return this._logWriter != null ? this._logWriter.Level : LogLevel.Off; }
        }

        public void Write(LogLevel level, Type objectType, int objectId,
                          string area, string message)
        {
            if (this._logWriter != null)
            {
                // Example: with prefix "[rx] " and message "open", the wrapped writer receives
                // "[rx] open"; with a null prefix it receives "open" as is.
                if (this._prefix != null)
                    this._logWriter.Write(level, this._objectType, this._objectId,
                                          area, this._prefix + message);
                else
                    this._logWriter.Write(level, this._objectType, this._objectId,
                                          area, message);
            }
        }

        public void Write(LogLevel level, Type objectType, int objectId,
                          string area, string message, byte[] buffer,
                          int offset, int length)
        {
            // Same substitution as the text-only Write; the buffer, offset and length are
            // forwarded without being checked here.
            if (this._logWriter != null)
            {
                if (this._prefix != null)
                    this._logWriter.Write(level, this._objectType, this._objectId, area,
                                  this._prefix + message, buffer, offset, length);
                else
                    this._logWriter.Write(level, this._objectType, this._objectId,
                                          area, message, buffer, offset, length);
            }
        }

        #endregion
    }
    #endregion
}
