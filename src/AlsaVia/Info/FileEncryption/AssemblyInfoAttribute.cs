using System;
using System.Reflection;
using AlsaVia.Info.FileEncryption;

#if WINDOWS_STORE
[assembly: System.Reflection.AssemblyConfiguration("Debug")]
#if DEBUG
[assembly: AssemblyInfo("WindowsStore DEBUG")]
#else
[assembly: AssemblyInfo("WindowsStore RELEASE")]
#endif
#endif

namespace AlsaVia.Info.FileEncryption
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
