namespace Dalronia.Publisher
{
	/// <summary>
	/// Зона глобального имен для пространства Publisher
	/// </summary>
	internal class NamespaceDoc
	{
	}
}
