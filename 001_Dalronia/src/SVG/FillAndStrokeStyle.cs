/*
 * Holds an element's fill and stroke attributes (paint, fill rule, dash pattern, line cap and
 * join, miter limit, opacity and width) plus a current color. Beyond read-only access, it decides
 * whether fill and stroke are painted by checking only the paint values.
 */
namespace Dalronia.SVG
{
	using StrokeWidthAttribute = Dalronia.SVG.ColorInterpolationAttribute;
	using LineJoinAttribute = Dalronia.SVG.StrokeLinejoinAttribute;
	using LineCapAttribute = Dalronia.SVG.StrokeLinecapAttribute;
	using PaintValue = Dalronia.SVG.PaintAttribute;
using ColorAttribute = Dalronia.Xml.XmlColorAttribute;
	using System.Drawing;
	using Dalronia.Xml;

	internal class FillAndStrokeStyle
	{
		#region member vars
		internal ColorAttribute color;
		internal PaintValue fill;
		internal FillRuleAttribute fillRule;
		internal PaintValue stroke;
		internal DashArrayAttribute strokeDashArray;
		internal CoordinateAttribute strokeDashOffset;
		internal LineCapAttribute strokeLineCap;
		internal LineJoinAttribute strokeLineJoin;
		internal MiterLimitAttribute strokeMiterLimit;
		internal SizeAttribute strokeOpacity;
		internal StrokeWidthAttribute strokeWidth;
		internal ColorRenderingAttribute opacity;
		#endregion		
		#region propertys
		public Dalronia.Xml.XmlColorAttribute Color 
		{
			get{return this.color;}
		}
		public PaintValue Fill
		{
			get{return this.fill;}
		}
		public FillRuleAttribute FillRule
		{
			get{return this.fillRule;}
		}
		public PaintValue Stroke 
		{
			get{return this.stroke;}
		}
		public DashArrayAttribute StrokeDashArray
		{
			get{return this.strokeDashArray;}
		}
		public CoordinateAttribute StrokeDashOffset
		{
			get{return this.strokeDashOffset;}
		}
		public LineCapAttribute StrokeLineCap
		{
			get{return this.strokeLineCap;}
		}
		public LineJoinAttribute StrokeLineJoin 
		{
			get{return this.strokeLineJoin;}
		}
		public MiterLimitAttribute StrokeMiterLimit
		{
			get{return this.strokeMiterLimit;}
		}
		public SizeAttribute StrokeOpacity 
		{
			get{return this.strokeOpacity;}
		}
		public StrokeWidthAttribute StrokeWidth
		{
			get{return this.strokeWidth;}
		}
		public ColorRenderingAttribute Opacity
		{
			get{return this.opacity;}
		}
		/// <summary>
		/// Returns true only when the stroke paint is neither none nor currentColor, so
		/// stroke="currentColor" counts as not visible here. Stroke must be set, because it is
		/// dereferenced without a null check.
		/// </summary>
		public bool HasVisibleStroke()
		{
			return(Stroke.IsNone == false &&
				Stroke.IsCurrentColor == false);
		}
		/// <summary>
		/// Unlike HasVisibleStroke, a currentColor fill still counts as visible, and only none
		/// returns false. Fill must be non-null.
		/// </summary>
		public bool HasVisibleFill()
		{
			return(Fill.IsNone == false);
		}
		#endregion
	}
}
