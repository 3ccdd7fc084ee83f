using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Dalronia.Tests")]
