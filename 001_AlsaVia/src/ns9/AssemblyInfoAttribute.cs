using System;
using System.Reflection;
using ns9;

#if WINDOWS_STORE
[assembly: System.Reflection.AssemblyConfiguration("Debug")]
#if DEBUG
[assembly: AssemblyInfo("WindowsStore DEBUG")]
#else
[assembly: AssemblyInfo("WindowsStore RELEASE")]
#endif
#endif

namespace ns9
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
