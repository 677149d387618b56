/*
 * Binds an IVerboseLogger to one object type and id, using them in place of the ones passed to
 * each Write, and can downgrade ReceiveSend entries to Send. Instances come only from Create and
 * CreateWithDowngrade, which return null rather than wrap a null writer, so the members never
 * check the writer for null. Create never turns the downgrade on.
 */
#region Using directives

using System;

#endregion

namespace AlsaVia
{
    #region ScopedLogger

    class ScopedLogger : IVerboseLogger
    {
        readonly IVerboseLogger _logWriter;
        readonly Type _objectType;
        readonly int _objectId;
        /// <summary>
        /// When true, Write logs ReceiveSend as Send; all other levels are unchanged.
        /// </summary>
        private readonly bool _clientOrServer;

        ScopedLogger(
            IVerboseLogger logWriter,
            Type objectType,
            int objectId,
            bool clientOrServer)
        {
            this._logWriter = logWriter;
            this._objectType = objectType;
            this._objectId = objectId;
            this._clientOrServer = clientOrServer;
        }

        #region Public properties

        LogLevel IVerboseLogger.Level
        {
            // Changes the level of the wrapped writer itself; this object keeps no level of its
            // own.
            set { this._logWriter.Level = value; }
            get { return this._logWriter.Level; }
        }

        void IVerboseLogger.Write(LogLevel level, Type objectType, int objectId,
                                  string area, string message, byte[] buffer,
                                  int offset, int length)
        {
            // Example: for a logger from CreateWithDowngrade(w, t, 5, true), Write(ReceiveSend, u,
            // 9, ...) reaches w as Write(Send, t, 5, ...).
            if (level == LogLevel.ReceiveSend && this._clientOrServer)
            {
                level = LogLevel.Send;
            }
            this._logWriter.Write(level, this._objectType, this._objectId,
                                  area, message, buffer, offset, length);
        }

        void IVerboseLogger.Write(LogLevel level, Type objectType, int objectId,
                                  string area, string message)
        {
            if (level == LogLevel.ReceiveSend && this._clientOrServer)
            {
                level = LogLevel.Send;
            }
            this._logWriter.Write(level, this._objectType, this._objectId,
                                  area, message);
        }
        #endregion

        public static IVerboseLogger Create(IVerboseLogger logWriter, Type objectType,
                                      int objectId)
        {
            return CreateWithDowngrade(logWriter, objectType, objectId, false);
        }

        public static IVerboseLogger CreateWithDowngrade(IVerboseLogger logWriter, Type objectType,
                                      int objectId, bool clientOrServer)
        {
            // A null writer gives a null result, so callers must check for it before logging.
            if (logWriter == null)
                return null;

            return new ScopedLogger(logWriter,
                              objectType, objectId, clientOrServer);
        }
    }
    #endregion
}
