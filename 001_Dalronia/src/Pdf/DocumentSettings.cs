namespace Dalronia.Pdf
{
	/// <summary>
	/// The settings a document keeps (Document.Settings). No caller reads a setting yet.
	/// </summary>
	internal sealed class DocumentSettings
	{
	}
}
