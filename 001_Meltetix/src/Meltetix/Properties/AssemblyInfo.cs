using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyTitle("lorviTo Meltetix")]
[assembly: AssemblyProduct("lorviTo Meltetix")]
[assembly: AssemblyVersion("1.4.0.0")]
[assembly: AssemblyFileVersion("1.4.0.0")]
[assembly: InternalsVisibleTo("Meltetix.Tests")]
