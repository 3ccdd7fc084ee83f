namespace Dalronia.Styling
{
	/// <summary>
	/// A border line as the style and spreadsheet readers keep it: the Word border line (type,
	/// size, space, shadow, colour) with the dash period its line style is drawn with (8 by
	/// default, longer for the medium dash-dot styles of a spreadsheet).
	/// </summary>
	internal class BorderFormat : Dalronia.Numbering.BorderLine
	{
		public double DashLength;
	}
}
