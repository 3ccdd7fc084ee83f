namespace Dalronia.Xml2PDF
{
	/// <summary>
	/// Зона глобального имен для пространства Xml2Pdf
	/// </summary>
	internal class NamespaceDoc
	{
	}
}
