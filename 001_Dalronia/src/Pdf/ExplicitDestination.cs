namespace Dalronia.Pdf
{
	/// <summary>
	/// A destination given as an array: the page, then how it is shown (/XYZ, /Fit, /FitH ...)
	/// with its numbers.
	/// </summary>
	internal class ExplicitDestination : Destination
	{
		internal ExplicitDestination(PdfDirectObject obj)
			: base(obj)
		{
		}
	}
}
