namespace Dalronia.Xml.ElementTree
{
	/// <summary>
	/// Type codes of the attribute values the FO property parsers test for. Name and Color are the
	/// codes of ObjectKind; Function is the code FunctionCall returns; Rect is the code of
	/// ClipRectAttribute, apart from every other kind.
	/// </summary>
	internal sealed class ValueKind
	{
		public const int Name = ObjectKind.Name;
		public const int Color = ObjectKind.Color;
		public const int Function = -10;
		public const int Rect = -11;

		private ValueKind() { }
	}
}
