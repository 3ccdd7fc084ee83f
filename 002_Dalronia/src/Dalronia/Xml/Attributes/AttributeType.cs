namespace Dalronia.Xml.Attributes
{
	/// <summary>
	/// Type codes of attribute values (IAttribute.Type). Keyword values carry their keyword's
	/// number, and every keyword map gives "inherit" the number 0; the value classes give their
	/// own negative codes (LengthAttribute and NumberAttribute -1, StringAttribute -2).
	/// </summary>
	public static class AttributeType
	{
		public const int Inherit = 0;

		public const int Number = -1;

		public const int String = -2;
	}
}
