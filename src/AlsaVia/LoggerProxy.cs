/*
 * Forwards every IVerboseLogger call to an inner logger that can be replaced, so callers can keep
 * one object while the target is set or swapped through Logger. Each member reads Logger once into
 * a local and does nothing when it is null. With no inner logger, Level reports LogLevel.Off and
 * ignores assignments.
 */
using System;

namespace AlsaVia
{
   class LoggerProxy: IVerboseLogger
   {  private IVerboseLogger ilogWriter= null;
      public IVerboseLogger Logger
      {  get{ return this.ilogWriter; }
         set{ this.ilogWriter= value; }
      }
      
      public LoggerProxy() {
      }
      public LoggerProxy(IVerboseLogger ilogWriter)
      {  this.Logger= ilogWriter;
      }
      LogLevel IVerboseLogger.Level
      {  get{  IVerboseLogger ilog= this.Logger;
               if (ilog==null)
                  return LogLevel.Off;
               return ilog.Level;
            }
         set{  IVerboseLogger ilog= this.Logger;
               if (ilog==null) return;
               ilog.Level= value; 
            }
      }
      void IVerboseLogger.Write(LogLevel level, Type objectType, int objectId, string area, string message)
      {  IVerboseLogger ilog= this.Logger;
         if (ilog==null) return;
         ilog.Write(
            level, 
            objectType, 
            objectId, 
            area, 
            message); 
      }
      void IVerboseLogger.Write(LogLevel level, Type objectType, int objectId, string area, string message, byte[] buffer, int offset, int length)
      {  IVerboseLogger ilog= this.Logger;
         if (ilog==null) return;
         ilog.Write(
            level, 
            objectType, 
            objectId, 
            area, 
            message, 
            buffer, 
            offset, 
            length); 
      }
   }
}
