// The tests begin behind the licence checks through the library's internals. (The csproj's
// <InternalsVisibleTo> item is not emitted while GenerateAssemblyInfo is off, which it is because
// the parts bring assembly attributes of their own.)
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("AlsaVia.Tests")]
