using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyVersion("1.0.2696.29167")]
