/*
 * Declares an assembly-level attribute that may be applied several times to attach free-form text
 * to the assembly's metadata.
 */
using System;
using System.Reflection;

using AlsaVia.Info.Ssh;

[assembly: AssemblyFileVersion("1.2.241.28")]
[assembly: AssemblyInfo("ßOff0ßAlsaVia (.NET Core and .NET Framework compatible version). <https://www.sample-vendor.example/edifact/AlsaVia/index.html>. Version 1.2.241.48")]
[assembly: AssemblyInfo("ßOff1ßSample Vendor Ltd and Jordan Sample. Â© 2002-2024 Sample Vendor Ltd, 2004-2024 Jordan Sample.")]
namespace AlsaVia.Info.Ssh
{

[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
class AssemblyInfoAttribute : Attribute
{
	/// <summary>
	/// The constructor stores nothing, so the text exists only in the metadata.
	/// </summary>
	public AssemblyInfoAttribute (string str)
	{
	}
}
}
