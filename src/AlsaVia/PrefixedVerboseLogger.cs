/*
 * Wraps another IVerboseLogger so every message it writes carries a fixed object type, object id
 * and optional text prefix. Both Write overloads ignore the objectType and objectId passed by the
 * caller and use the values given at construction instead. When a prefix is set, it is joined to
 * the front of the message: prefix "[ctl] " and message "open" become "[ctl] open". Writes are
 * dropped when the inner logger is null.
 */
using System;

namespace AlsaVia
{
   class PrefixedVerboseLogger: IVerboseLogger
   {  private readonly IVerboseLogger ilogWriter = null;

      /// <summary>
      /// When this is null, messages pass through unchanged.
      /// </summary>
      private readonly string logPrefix;
      
      private readonly Type   objectType;
      private readonly int    objectId;
             
      public PrefixedVerboseLogger(
         IVerboseLogger ilogWriter, 
         Type           objectType, 
         int            objectId,  
         string         logPrefix)
      {  this.objectType   = objectType;
         this.objectId     = objectId;
         this.ilogWriter   = ilogWriter;
         this.logPrefix    = logPrefix;
      }
      /// <summary>
      /// Reads and sets the inner logger's level directly, so a change made here affects every
      /// other user of that logger.
      /// </summary>
      public LogLevel Level
      {  get { return this.ilogWriter.Level; }
         set { this.ilogWriter.Level= value; }
      }
      public void Write(LogLevel level, Type objectType, int objectId, string area, string message)
      {  if (ilogWriter!=null)
         {  if (logPrefix!=null)
               ilogWriter.Write(
                  level, 
                  this.objectType, 
                  this.objectId, 
                  area,
                  this.logPrefix+ message); 
            else
               ilogWriter.Write(
                  level,
                  this.objectType, 
                  this.objectId, 
                  area, 
                  message); 
         }
      }
      public void Write(LogLevel level, Type objectType, int objectId, string area, string message, byte[] buffer, int offset, int length)
      {  if (this.ilogWriter!=null)
         {  if ( logPrefix!=null)
               this.ilogWriter.Write(
                  level, 
                  this.objectType, 
                  this.objectId, 
                  area, 
                  logPrefix+ message, 
                  buffer, 
                  offset, 
                  length); 
            else
               this.ilogWriter.Write(
                  level, 
                  this.objectType, 
                  this.objectId, 
                  area, 
                  message, 
                  buffer, 
                  offset, 
                  length); 
         }
      }
   }
}
