/*
 * Length expression that evaluates its operand and returns the absolute value, so an operand of -3
 * yields 3. Equality and hashing defer wholly to the operand, so two abs nodes match exactly when
 * their operands do.
 */
namespace Dalronia.Xml.Attributes.ColumnWidth
{
	using ValueWriter = Dalronia.TextBuilder;
	using LengthExpression = Dalronia.Xml.Attributes.LengthAttribute;
public class Abs : LengthExpression
{
	private readonly LengthExpression operand;
	public Abs(LengthExpression operand)
	{
		this.operand = operand;
	}
	public override double GetLength(AttributeKind kind, IAttributeEvaluator evaluator, object state)
	{
		return System.Math.Abs(operand.GetLength(kind, evaluator, state));
	}
	public override double GetLengthWithUnit(out AttributeKind kind, IAttributeEvaluator evaluator, object state)
	{
		// The unit reported through kind is the operand's own; only the sign of the number
		// changes.
		return System.Math.Abs(operand.GetLengthWithUnit(out kind, evaluator, state));
	}
	public override void ToString(ValueWriter writer)
	{
		writer.Append<LengthExpression>("abs({0})", operand);
	}
	public bool Equals(Abs Abs)
	{
		if (object.ReferenceEquals(Abs, null))
		{
			return false;
		}
		if (object.ReferenceEquals(Abs, this))
		{
			return true;
		}
		return operand.Equals(Abs.operand);
	}
	public override bool Equals(object obj)
	{
		return Equals(obj as Abs);
	}
	public override bool Equals(LengthExpression other)
	{
		// Any other length type fails the cast, becomes null and so compares unequal.
		return Equals(other as Abs);
	}
	public override int GetHashCode()
	{
		return operand.GetHashCode();
	}
	public override string ToString()
	{
		ValueWriter writer = new ValueWriter();
		ToString(writer);
		return writer.ToString();
	}
}
}
