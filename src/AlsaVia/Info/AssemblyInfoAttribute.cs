using System.Reflection;

using System.Security;

// General Information about an assembly is controlled through the following
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.

// General Information
[assembly: AssemblyTitle("AlsaVia")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("Release")]
[assembly: AssemblyCompany("")]
[assembly: AssemblyProduct("AlsaVia")]
[assembly: AssemblyCopyright("Copyright <30> 2005 Example Author")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

[assembly: AllowPartiallyTrustedCallers]

namespace AlsaVia.Info {
	class AssemblyInfoAttribute : System.Attribute {
		public AssemblyInfoAttribute( string str ){}
	}
}
