namespace Dalronia.Xml.FO.Flow.Iterators
{
	/// <summary>
	/// Keyword codes LayoutHelper reads from display-align (AlignmentAttribute: auto 1, before 2,
	/// center 3, after 4) and relative-position (PositionParser: relative 2); inherit is the code
	/// of Values.Inherit.
	/// </summary>
	internal enum ShiftType
	{
		Inherit = 0,
		Auto = 1,
		Start = 2,
		Middle = 3,
		End = 4,
		Relative = 2
	}
}
