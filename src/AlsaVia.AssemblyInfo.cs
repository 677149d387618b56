using System.Reflection;
using System.Runtime.CompilerServices;

// Information about this assembly is defined by the following attributes.
// Change them to the values specific to your project.
[assembly: AssemblyTitle("AlsaVia.ZipArchive")]
[assembly: AssemblyProduct("AlsaVia")]
[assembly: AssemblyDescription("Adiciona a capacidade de descompactar arquivos zip")]
[assembly: AssemblyConfiguration("Release")]
[assembly: AssemblyCompany("AlsaVia")]
[assembly: AssemblyCopyright("(c) 2007, Sample Developer (developer1@mail.example)\n(c) 2012, Other Developer (developer2@mail.example)")]
[assembly: AssemblyTrademark("http://www.gnu.org/licenses/lgpl.html")]
[assembly: AssemblyCulture("")]

// The assembly version has following format :
//
// Major.Minor.Build.Revision
[assembly: AssemblyVersion("1.2.241.28")]
