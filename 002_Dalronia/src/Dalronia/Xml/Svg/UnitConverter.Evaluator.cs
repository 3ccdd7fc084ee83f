namespace Dalronia.Xml.Svg
{
	using AttributeKind = Dalronia.Xml.Attributes.AttributeKind;
	using ConversionMode = Dalronia.Xml.Attributes.FillRule;

	/// <summary>
	/// The evaluator members the length expressions call: the unit factor comes from the
	/// conversion table (GetLength3), products and quotients of units from UnitMath's rules, and
	/// functions as the layout boxes evaluate them.
	/// </summary>
	partial class UnitConverter
	{
		public double GetScaledValue(AttributeKind from, AttributeKind to, object context)
		{
			return GetLength3(from, to, context);
		}

		public double GetOperandValue(AttributeKind source, AttributeKind target, ConversionMode mode, out AttributeKind to, object context)
		{
			return UnitMath.ConvertFallback(source, target, mode, out to, this, context);
		}

		public IAttribute SelectAttribute(IAttribute[] candidates, Tag tag, object context)
		{
			return UnitMath.EvaluateFunction(candidates, tag, this, context);
		}
	}
}
