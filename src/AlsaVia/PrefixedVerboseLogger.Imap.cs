/*
 * Wraps a logger so that every message carries a fixed object type, object id and optional text
 * prefix before it is passed on.
 */
using System;

namespace AlsaVia
{
	internal class PrefixedVerboseLogger : IVerboseLogger
	{ 
		readonly IVerboseLogger logger;
		readonly String prefix; 
		readonly Type objectType;
		readonly int objectId;
		  
		/// <summary>
		/// A null prefix leaves messages unchanged, and a null logger makes both Write overloads do
		/// nothing.
		/// </summary>
		public PrefixedVerboseLogger(IVerboseLogger logger, Type objectType, Int32 objectId, String prefix)
		{
			this.objectType = objectType;
			this.objectId = objectId;

			this.logger = logger;
			this.prefix = prefix;
		}

		public LogLevel Level
		{
			get { return this.logger.Level; }
			set { this.logger.Level = value; }
		}

		/// <summary>
		/// The objectType and objectId arguments are ignored in favour of the values fixed at
		/// construction.
		/// </summary>
		public void Write(LogLevel level, Type objectType, int objectId, string area, String message)
		{
			if (this.logger == null)
				return;
			 
			if (this.prefix != null)
			{
				// Example: prefix "S1: " with message "LOGIN" sends "S1: LOGIN".
				this.logger.Write(level, this.objectType, this.objectId, area, this.prefix + message);
			}
			else 
				this.logger.Write(level, this.objectType, this.objectId, area, message);
		} 

		public void Write(LogLevel level, Type objectType, int objectId, string area, String message, 
                          byte[] buffer, int offset, int length)
		{
			if (this.logger == null)
				return;
			 
			if (this.prefix != null)
			{
				// The buffer, offset and length pass through untouched, and only the message text
				// gets the prefix.
				this.logger.Write(level, this.objectType, this.objectId, area, this.prefix + message, buffer, offset, length);
			}
			else 
				this.logger.Write(level, this.objectType, this.objectId, area, message, buffer, offset, length);
		}
	}
}
