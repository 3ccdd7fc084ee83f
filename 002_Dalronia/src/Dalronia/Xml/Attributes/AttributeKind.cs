using System;
using System.Collections.Generic;
using System.Xml;

namespace Dalronia.Xml.Attributes
{
	using ConversionMode = Dalronia.Xml.Attributes.FillRule;
	/// <summary>
	/// Units and reference bases that a length attribute may be expressed in.
	/// </summary>
	public enum AttributeKind
	{
		/// <summary>
		/// No unit given.
		/// </summary>
		None,
		// Absolute
		Absolute,
		// Relative to Parent
		RelativeToParent,
		Scale,
		Factor,
		// Relative to X-Height
		XHeight,
		// Milimeters
		Millimeters,
		// Inches
		Inches,
		// Points
		Points,
		// Picas
		Picas,
		// Twips
		Twips,
		// Hundreeds of inch
		HundredthsOfInch,
		// Hundrees of mm
		HundredthsOfMillimeter,
		Original,
		// Ems 50% of line height character
		Ems,
		F,
		Percent,
		// Pixel
		Pixels,
		// The names the CSS unit code (UnitMath, CssAttributeParser, the length values) uses; UnitMath.GetFactor
		// reads its conversion table by these values: 1 mm, 2 cm, 3 pt, 4 px, 5 in, 6 pc, 8 rad, 9 deg, 10 grad,
		// 11 em, 12 ex (Percent and the kinds past 12 have no fixed factor).
		Millimeter = 1,
		Centimeter = 2,
		Relative = Centimeter,
		Inch = 5,
		Pica = 6,
		Radian = 8,
		Degree = 9,
		Grad = 10,
		Em = 11,
		Ex = 12,
		// Points, pixels and percent under the names the layout and drawing code gives them.
		Absolute2 = Scale,
		Absolute3 = Factor,
		Relative2 = Percent,
		Turn = 18,
		Number = 19,
		Proportional = 20,
		// An automatic measure (the Word layout skips it with None when it adds a measured
		// offset, SectionFormatter.8); nothing gives it yet (DECISION 6: a distinct value).
		Auto = 21
	}

	public interface IAttributeEvaluator
	{
		/// <summary>
		/// Returns the factor that converts a value from one kind to another.
		/// </summary>
		double GetScaledValue(AttributeKind from, AttributeKind to, object context);

		/// <summary>
		/// Converts an operand and reports through the out parameter the kind the result is
		/// expressed in.
		/// </summary>
		double GetOperandValue(AttributeKind source, AttributeKind target, ConversionMode mode, out AttributeKind to, object context);

		/// <summary>
		/// Picks the one attribute value out of the candidates that applies to the tag.
		/// </summary>
		IAttribute SelectAttribute(IAttribute[] candidates, Tag tag, object context);
	}

	/// <summary>
	/// Negative codes for attribute value types.
	/// </summary>
	internal static class ValueTypeCodes
	{
		/// <summary>
		/// Enumeration and Keyword share the value -6, so a switch on these constants cannot list
		/// both.
		/// </summary>
		public const int Enumeration = -6;
		public const int Length = -1;
		public const int String = -2;
		public const int Number = -3;
		public const int Color = -4;
		public const int List = -5;
		public const int Keyword = -6;
		public const int Uri = -7;
	}
}
