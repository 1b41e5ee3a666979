using System.Reflection;
using System.Runtime.CompilerServices;

// The build files do not generate these attributes, so they are written here. Utilities takes
// ApplicationVersion ("major.minor") from AssemblyVersion.
[assembly: AssemblyTitle("Soarer")]
[assembly: AssemblyProduct("Soarer for Windows")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
[assembly: InternalsVisibleTo("Soarer.Tests")]
