using System;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;

namespace Dalronia.Xml {

#region RGB

	// An RGB color attribute with an alpha component
	internal class ColorAttribute : FO.IAttributeValue {
		protected double alpha, red, green, blue;

		/// <summary>
		/// Alpha comes first here, while RgbColor takes it last.
		/// </summary>
		public ColorAttribute(double a, double r, double g, double b) {
			alpha = a; red = r; green = g; blue = b;
		}
		public ColorAttribute(double r, double g, double b) {
			// Without an alpha the colour is fully opaque.
			alpha = 1; red = r; green = g; blue = b;
		}

		/// <summary>
		/// Creates an RGB color using the components and the opacity of this attribute
		/// </summary>
		public virtual IColor Create(FontProvider m) {
			return new RgbColor(red, green, blue, alpha);
		}
		/// <summary>
		/// Gets or sets the alpha component on the conceptual paint which is
		/// composited with the subject backdrop during the source painting operator.
		/// </summary>
		public double A {
			get { return alpha;}
			set {alpha = value;}
		}
		/// <summary>
		/// Gets or sets the red 0.0-1.0 component of this color.
		/// </summary>
		public double R {
			get { return red;}
			set {red = value;}
		}
		/// <summary>
		/// Gets or sets the green 0.0-1.0 component of this color.
		/// </summary>
		public double G {
			get { return green;}
			set {green = value;}
		}
		/// <summary>
		/// Gets or sets the blue 0.0-1.0 component of this color.
		/// </summary>
		public double B {
			get { return blue;}
			set {blue = value;}
		}

		/// <summary>
		/// Gets a transparent color (R = 0, G = 0, B = 0, A = 0)
		/// </summary>
		public static readonly ColorAttribute Transparent = new ColorAttribute(0, 0, 0, 0);

		int FO.IAttributeValue.Type {
			get {return ObjectKind.Color;}
		}
		FO.IAttributeValue FO.IAttributeValue.Resolve(IContext context) {
			return this;
		}
		/// <summary>
		/// A colour has no length, so every length query gives NaN with no unit.
		/// </summary>
		LengthValue FO.IAttributeValue.ToLength(IContext context, double reference) {
			return new LengthValue(double.NaN, LengthValue.LengthUnit.None);
		}
		LengthValue FO.IAttributeValue.ToLength(IContext context, PropertyName property) {
			return new LengthValue(double.NaN, LengthValue.LengthUnit.None);
		}
		LengthValue FO.IAttributeValue.ToLength(IContext context, PropertyName property, PropertyName name) {
			return new LengthValue(double.NaN, LengthValue.LengthUnit.None);
		}
		double FO.IAttributeValue.GetAbsolute(IContext context, PropertyName property) {
			return double.NaN;
		}
		/// <summary>
		/// Always false, even when other is this same instance.
		/// </summary>
		bool FO.IAttributeValue.HasSameUnit(FO.IAttributeValue other) {
			return false;
		}
		/// <summary>
		/// Gets whether this color attribute is transparent
		/// </summary>
		public bool IsTransparent {
			// Only an alpha of exactly 0 counts. Any positive alpha, however small, is not
			// transparent.
			get {return alpha == 0;}
		}
	}

#endregion
}
