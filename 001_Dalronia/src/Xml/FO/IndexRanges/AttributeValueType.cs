namespace Dalronia.Xml.FO.IndexRanges
{
	/// <summary>
	/// Keyword codes LineHeightLength tests on the line-height components: "normal" as
	/// SpacePropertySetParser stores it (its NormalKeyword), "force" as LengthRangeAttribute2.ParsePrecedence stores it
	/// and "retain" as LengthRangeAttribute2.ParseConditionality stores it.
	/// </summary>
	internal sealed class AttributeValueType
	{
		public const int Normal = 1;
		public const int Force = 3;
		public const int Retain = 2;

		private AttributeValueType() { }
	}
}
