/*
 * Writes log entries only when a Logger is set and its Level is at or below the entry's level.
 */
namespace AlsaVia.Net
{
	partial class Imap
	{
        #region Logging

		internal void Log(LogLevel level, string area, string message, byte[] data, int offset, int count)
        {
			if (Logger != null && Logger.Level <= level)
				Logger.Write(level, GetType(), InstanceId, area, message, data, offset, count);
		}

		internal void Log(LogLevel level, string area, string format, params object[] args)
		{
			if (Logger != null && Logger.Level <= level)
			{
				string msg;

				// Without arguments the text is logged as it stands, so braces in messages such as
				// exception text are not read as format items.
				if (args == null || args.Length == 0)
					msg = format;
				else
					msg = string.Format(format, args);
					
				Logger.Write(level, GetType(), InstanceId, area, msg);
			}
		}

        #endregion
    }
}
