/*
 * Base for a chain of rendering stages, each wrapping the next. The constructor points the wrapped
 * stage's Next back at the new stage, and the Next setter pushes that root further down the chain,
 * so every inner stage ends up with the outermost stage as rootStage. Render walks inward to the
 * innermost stage, whose RenderContent processes child contexts through rootStage, so each child
 * re-enters the chain from the outside.
 */
using ContentNode = Dalronia.Xml.IDocumentElement;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Document;
using Dalronia.Drawing.Document.Faces;
using Dalronia.Drawing.Document.Rendering.Images;
using Dalronia.Core;
using Dalronia.Xml.FO.Formatting.Elements;
using Dalronia.Xml.FO.Borders;
using Dalronia.Xml.FO.Flow.Iterators;
using Dalronia.Xml.FO.Core.PageMasters;

namespace Dalronia.Xml.FO.Core.Formatting.Backgrounds
{
	internal abstract class FormattingStage : AreaRenderer
	{
		protected AreaRenderer rootStage;
		protected PageOutput output;
		protected AreaRenderer nextStage;

		public virtual AreaRenderer Next
		{
			get
			{
				// Returns the root stage, not the wrapped one; NextStage gives the wrapped one.
				return rootStage;
			}
			set
			{
				rootStage = value;
				if(nextStage != null)
					nextStage.Next = value;
			}
		}
		
		public virtual PageOutput Output
		{
			get
			{
				return output;
			}
		}

		public virtual void Render(AlignmentContext context, Point2D origin)
		{
			if(NextStage != null)
				NextStage.Render(context, origin);
			else
				RenderContent(context, origin);
		}
		public virtual void RenderContent(AlignmentContext context, Point2D origin)
		{
			if(context.Children != null)
				foreach(AlignmentContext child in context.Children)
					child.Process(rootStage, origin);
		}
		public virtual void ProcessNode(AlignmentContext context, Point2D origin)
		{
			if(context != null)
				context.Process(this, origin);
		}
		
		public virtual void BeginDocument(ContentNode node)
		{
			if(nextStage != null)
				nextStage.BeginDocument(node);
		}
		protected FormattingStage(PageOutput output, AreaRenderer next)
		{
			this.output = output;
			// rootStage starts as this and is replaced when an outer stage wraps this one and sets
			// its Next.
			rootStage = this;
			nextStage = next;
			if(nextStage != null)
				nextStage.Next = this;
		}
		
		public AreaRenderer NextStage
		{
			get
			{
				return nextStage;
			}
		}
	}
}
