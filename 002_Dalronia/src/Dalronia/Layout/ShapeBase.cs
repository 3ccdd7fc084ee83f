/*
 * Base for shapes that render through one fixed renderer sequence: begin, load, geometry,
 * transforms, scaling, effects, stroke, fill, drawing, post-processing and end. GetBounds runs
 * only the loading and geometry steps and returns the resulting viewport.
 */
using System;
using Dalronia.Xml;
using Dalronia.Drawing;
using Dalronia.Xml.Attributes;
using Dalronia.Drawing.Graphics;
using Dalronia.Layout.Attributes;

namespace Dalronia.Layout
{
	using LayoutRect = Dalronia.BoundingBox;
	internal class ShapeBase : LayoutBox
	{
		public ShapeBase(Dalronia.Xml.QualifiedName qualifiedName, Dalronia.Xml.IXmlNode parentNode, Dalronia.Xml.XmlTree lineInfo) : base(qualifiedName, parentNode, lineInfo)
		{
			;
		}

		protected override void LoadView(SvgRenderer renderer)
		{
		}

		public override void Render(SvgRenderer renderer)
		{
			renderer.Begin(this);
			Load(renderer);
			// Geometry sets the viewport that ScaleToViewport uses, so it must come after Load and
			// before scaling.
			DefineGeometry(renderer);
			renderer.ApplyTransformAttributes();
			renderer.ScaleToViewport();
			renderer.ApplyEffects();
			renderer.ApplyStroke();
			renderer.ApplyFill();
			renderer.DrawPath();
            renderer.DrawBackground();
            renderer.DrawTextElement();
            renderer.RunPostProcessing();
			renderer.End(this);
			WarnPixelScale(renderer);
		}

		protected virtual void DefineGeometry(SvgRenderer renderer)
		{
			// Subclasses must override this; otherwise Render and GetBounds throw after Begin has
			// been called.
			throw new InvalidOperationException();
		}

		public virtual LayoutRect GetBounds(SvgRenderer renderer)
		{
			renderer.Begin(this);
			Load(renderer);
			DefineGeometry(renderer);
			// The viewport is read before End is called.
			LayoutRect r_bds = renderer.Viewport; 
			renderer.End(this);
			return r_bds;
		}
	}
}
