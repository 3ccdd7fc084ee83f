/*
 * Groups a calc mode, a value list, key times and key splines under the names paint, values,
 * gradient and pattern. It also keeps opacity, fill rule and clip rule as unparsed string
 * attributes.
 */
namespace Dalronia.SVG
{
	using PatternSetting = Dalronia.SVG.KeySplinesAttribute;
	using GradientSetting = Dalronia.SVG.KeyTimesAttribute;
	using ValueList = Dalronia.SVG.ValueListAttribute;
	using PaintSetting = Dalronia.SVG.CalcModeAttribute;
	using Dalronia.Xml;

	internal class PaintAttributes
	{
		#region member vars
		internal PaintSetting paint;
		internal ValueList valueList;
		/// <summary>
		/// Through the aliases, gradient holds a KeyTimesAttribute, pattern a KeySplinesAttribute
		/// and paint a CalcModeAttribute.
		/// </summary>
		internal GradientSetting gradient;
		internal PatternSetting pattern;
		internal Dalronia.Xml.StringAttribute opacity;
		internal Dalronia.Xml.StringAttribute fillRule;
		internal Dalronia.Xml.StringAttribute clipRule;		
		#endregion		
		#region propertys
		public PaintSetting Paint
		{
			get{return this.paint;}
		}
		public ValueList Values
		{
			get{return this.valueList;}
		}
		public GradientSetting Gradient 
		{
			get{return this.gradient;}
		}
		public PatternSetting Pattern 
		{
			get{return this.pattern;}
		}
		public Dalronia.Xml.StringAttribute Opacity 
		{
			get{return this.opacity;}
		}
		public Dalronia.Xml.StringAttribute FillRule
		{
			get{return this.fillRule;}
		}
		public Dalronia.Xml.StringAttribute ClipRule
		{
			get{return this.clipRule;}
		}
		#endregion
	}
}
