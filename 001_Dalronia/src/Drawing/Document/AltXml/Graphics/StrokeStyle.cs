using System;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Document.AltXml.Resources;
using System.Drawing.Drawing2D;
using Dalronia.Core;

namespace Dalronia.Drawing.Document.AltXml.Graphics
{
using Rectangle2 = Dalronia.Core.Rectangle2;
	/// <summary>
	/// Stroke settings, taken from the pen, plus a counted reference to the paint entry in the
	/// cache.
	/// </summary>
	internal class StrokeStyle : System.IDisposable
	{
		public static StrokeStyle Create(PenStyle pen, ResourceCache cache, Rectangle2 bounds)
		{
			StrokeStyle @this = new StrokeStyle();
			IColor stroke = pen.Stroke;
			// Gradient paints are replaced by a copy fitted to the given bounds, which gets its own
			// cache entry, so the shared entry of the gradient is left as it is. Text passes null
			// bounds here.
			if (stroke.ColorSpace.Name == "GradientCS")
				stroke = (stroke as GradientFill).ClipTo(bounds,  GradientFill.Mapper);
			(@this.Paint = cache[stroke]).AddRef();
			@this.Width       = pen.Width;
			@this.DashPattern = pen.DashArray;
			@this.CapStyle    = pen.LineCap;
			@this.JoinStyle   = pen.LineJoin;
			@this.MiterLimit  = pen.MiterLimit;
			return @this;
		}

		public void Dispose()
		{
			if (Paint != null)
				Paint.Release();
			Paint = null;
		}

		internal ColorSpaceEntry   Paint;

		internal double                             Width;

		internal double[]                           DashPattern;

		internal System.Drawing.Drawing2D.LineCap   CapStyle;

		internal System.Drawing.Drawing2D.LineJoin  JoinStyle;

		internal double                             MiterLimit;
	}
}
