namespace Dalronia.Xml.Attributes
{
	/// <summary>
	/// The operators of a length expression ("+", "-", "*", "div", "mod").
	/// </summary>
	public enum FillRule
	{
		Add,
		Subtract,
		Multiply,
		Divide,
		Modulo
	}
}
