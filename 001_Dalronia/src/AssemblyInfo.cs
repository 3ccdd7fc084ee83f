using System.Reflection;

#region Общая информация о сборке
[assembly: AssemblyTitle("Dalronia.Xml2PDF.Server")]
[assembly: AssemblyCopyright("Copyright © Dalronia")]
#endregion
#region Сведения о версии сборки
[assembly: AssemblyVersion("1.2.34.0")]
#endregion
