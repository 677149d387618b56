/*
 * Binds an inner IVerboseLogger to one object type and id, replacing the caller's values on each
 * Write, and can turn Verbose entries into Debug ones. Instances are built only through Create or
 * CreateWithDowngrade. These return null instead of a wrapper when no inner logger is given, so
 * callers must handle a null result.
 */
using System;

namespace AlsaVia
{
   class ScopedVerboseLogger: IVerboseLogger
   {  private readonly IVerboseLogger ilogWriter= null;
      private readonly int objectId;
      private readonly Type objectType;
      /// <summary>
      /// When true, writes at LogLevel.Verbose are passed on as LogLevel.Debug, and other levels
      /// are unchanged.
      /// </summary>
      private readonly Boolean alwaysDebug;

      /// <summary>
      /// The constructor is private, so the null check in CreateWithDowngrade ensures ilogWriter is
      /// never null, which lets Write and Level use it without a guard.
      /// </summary>
      private ScopedVerboseLogger(IVerboseLogger ilogWriter, Type objectType, int objectId, Boolean alwaysDebug)
      {  this.objectType= objectType;
         this.objectId=   objectId;
         this.ilogWriter= ilogWriter;
         this.alwaysDebug= alwaysDebug;
      }
      LogLevel IVerboseLogger.Level
      {  get { return this.ilogWriter.Level; }
         set { this.ilogWriter.Level= value; }
      }
      void IVerboseLogger.Write(LogLevel level, Type objectType, int objectId, string area, string message, byte[] buffer, int offset, int length)
      {  if (level==LogLevel.Verbose && alwaysDebug)
            level= LogLevel.Debug;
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
      void IVerboseLogger.Write(LogLevel level, Type objectType, int objectId, string area, string message)
      {  if (level==LogLevel.Verbose && alwaysDebug)
            level= LogLevel.Debug;
         this.ilogWriter.Write(
            level, 
            this.objectType, 
            this.objectId, 
            area, 
            message); 
      }
      /// <summary>
      /// Same as CreateWithDowngrade with the Verbose-to-Debug change turned off.
      /// </summary>
      public static IVerboseLogger Create(IVerboseLogger ilogWriter, Type objectType, int objectId)
      {  return CreateWithDowngrade(ilogWriter, objectType, objectId, false);
      }
      public static IVerboseLogger CreateWithDowngrade(IVerboseLogger ilogWriter, Type objectType, int objectId, Boolean alwaysDebug)
      {  if (ilogWriter==null) return null;
         return new ScopedVerboseLogger(ilogWriter, objectType, objectId, alwaysDebug);
      }
   }
}
