using System;

namespace AlsaVia
{
   /// <summary>
   /// Specifies that method should be made asynchronous.
   /// </summary>
   [AttributeUsage(AttributeTargets.Method)]
   internal class DualStyleAttribute : Attribute
   {
      /// <summary>
      /// Indicates whether method called by multithreaded compiler via multithreaded proxy should wait for the async result before calling the method and transfering result.
      /// </summary>
      public bool IgnoreReturnType;

      /// <summary>
      /// Indicates whether the asynchronous methods will conform to the event-based asynchronous pattern.
      /// </summary>
      public bool EventBasedStyle;

      /// <summary>
      /// Indicates whether use BeginX and EndX only.
      /// </summary>
      public bool OldStyleOnly;

      /// <summary>
      /// Indicates that the asynchronous methods will conform to both the EAP and APM asynchronous patterns.
      /// </summary>
      public bool BothStyles;

      /// <summary>
      /// Initializes a new instance of the DualStyleAttribute class.
      /// </summary>
      public DualStyleAttribute()
      {
         // All four styles start off. Users turn them on with named arguments on the attribute,
         // and any combination is accepted here without checks.
         IgnoreReturnType = false;
         EventBasedStyle = false;
         OldStyleOnly = false;
         BothStyles = false;
      }
   }
}
