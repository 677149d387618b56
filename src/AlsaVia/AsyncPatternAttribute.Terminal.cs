/*
 * Marker attribute for methods only, carrying four boolean flags that stay false unless set by
 * name where the attribute is applied.
 */
using System;

namespace AlsaVia
{
  [AttributeUsage(AttributeTargets.Method)]
  internal class AsyncPatternAttribute : Attribute
  {
    public bool IgnoreReturnType;
    public bool EventBasedStyle;
    public bool OldStyleOnly;
    public bool BothStyles;

    public AsyncPatternAttribute()
    {
      IgnoreReturnType = false;
      EventBasedStyle = false;
      OldStyleOnly = false;
      BothStyles = false;
    }
  }
}
