/*
 * Wraps an SVG source as a one-page image. The constructor parses the source into an SVG element
 * tree using the svg options from the configuration and builds a renderer with the source's base
 * URI; page initialization sizes the page to the measured content and paints into it.
 */
namespace Dalronia.SVG
{
using Rectangle2 = Dalronia.Core.Rectangle2;
	using Dalronia.Drawing;
	using Dalronia.Drawing.Document;
	using Dalronia.Drawing.Document.Content;
	using Dalronia.Core;
	using Dalronia.Xml;
	internal class SvgImage : Image
	{
		private SvgElement document;
		private SvgRenderer renderer;
		public SvgImage(DocumentContext context, Dalronia.Core.Source source): base(context, source)
		{
			document = new SvgElement(source.CreateReader(
				new SvgXmlResolver(), new System.Security.Policy.Evidence(), context.Tracker), 
				context.Config.GetChild("svg") as SvgOptions, 
				context.Tracker);
			renderer = new SvgRenderer(document, context.Tracker, context.Resources);
			renderer.BaseURI = source.BaseUri;
			Page firstPage = new Page(this, 0);
			pages.Add(firstPage);
		}
		protected override void InitializePage(out Page2 destination, out Rectangle2 bounds, out AffineMatrix transform, out OutlineLevel level, out IVisibilityRule visibilityRule, Page page)
		{
			transform = new AffineMatrix(); level = new OutlineLevel();
			visibilityRule = null;
			double width;
			double height;
			// The measured width and height fix the page bounds at the origin, and the same bounds
			// are passed again to Paint.
			renderer.MeasureContent(out width, out height);
			destination = Document.CreatePage(bounds = new Rectangle2(0, 0, width, height));
			// Painting is bracketed by PushState and PopState of the same page, so the calls must stay
			// paired and in this order.
			destination.PushState(page);
			renderer.Paint(new ElementRenderer.PositionTarget(destination, bounds), bounds);
			destination.PopState(page);
		}
	}
}
