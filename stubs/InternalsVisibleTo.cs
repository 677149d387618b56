// Stands in for the csproj's <InternalsVisibleTo Include="AlsaVia.Tests" /> item, which the SDK
// does not emit while GenerateAssemblyInfo is off.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("AlsaVia.Tests")]
