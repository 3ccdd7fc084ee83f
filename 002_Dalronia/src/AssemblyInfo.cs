using System.Reflection;

[assembly: AssemblyVersion("2.1.2.200")]
