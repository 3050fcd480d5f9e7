using System.Reflection;

[assembly: AssemblyTitle("License Manager")]
[assembly: AssemblyProduct("License Manager")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
