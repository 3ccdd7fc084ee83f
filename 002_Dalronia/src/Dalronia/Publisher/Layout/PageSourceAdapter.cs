/*
 * Adapts a publishing context to IProcessingContext by tracking one current page: Open adds a page
 * and makes it current, Restore reselects a page by index, and Close writes it out. Source returns
 * that page, or null after Close.
 */
using Dalronia.Drawing;
using Dalronia.Publisher.Rendering;

namespace Dalronia.Publisher.Layout {
	using Box = Dalronia.BoundingBox;
	public class PageSourceAdapter : IProcessingContext {
		private Box defaultBox;
		private PublishingContext context;
		private Page page;
		private Log log;
		private PageBuilder parent;

		public PageSourceAdapter(Box defaultBox, PublishingContext context, Log log) {
			this.defaultBox = defaultBox;
			this.context = context;
			this.log = log;
		}

		int IProcessingContext.Open(Box box, IOwnable owner) {
			// A null box means the default; the result is the new page's index, e.g. 2 for the
			// third page.
			if (box == null) {
				box = defaultBox;
			}
			page = context.Pages.Add(box);
			if (owner != null) {
				owner.Source = page;
			}
			return context.Pages.Count - 1;
		}

		void IProcessingContext.Restore(int index, IOwnable owner) {
			page = context.Pages[index];
		}

		void IProcessingContext.Close(int index) {
			// Writes and disposes the page only when the context has a current page; the reference
			// is cleared either way.
			if (context.CurrentPage != null) {
				context.CurrentPage.WritePage(page);
				page.Dispose();
			}
			page = null;
		}

		GraphicsContext IProcessingContext.Source {
			get { 
				return page;
			}
		}

		public bool IsSingle {
			get {
				return true;
			}
		}

		public PublishingContext Factory {
			get {
				return context;
			}
		}

		public Log Log {
			get {
				return log;
			}
		}

		public PageBuilder Parent {
			get {
				return parent;
			}
			set {
				parent = value;
			}
		}

	}
}
