/*
 * Keeps the state of the page being output (page, transform, bounds, layout view, style and
 * visibility rule) for subclasses that run each page through BeginPage, ResumePage and EndPage.
 * Named page parameters sit in a table keyed by name. The physical page number and page count are
 * registered at construction and compute their values from the current page. Link destinations and
 * named anchors are placed by mapping rectangles through the current writer's transform.
 */
using System;
using System.Resources;
using System.Reflection;
using System.Runtime.InteropServices;
using System.EnterpriseServices;
using Dalronia.Core;
using Dalronia.Drawing.Document.Faces;
using Dalronia.Drawing.Document;

namespace Dalronia.Drawing.Document.Faces
{
using Quadrilateral = Dalronia.Core.Quadrilateral;
	internal abstract class PageOutput
	{
		// the document-based parameters
		protected Page2 currentPage;
		protected Dalronia.Drawing.AffineMatrix currentContext;
		protected Dalronia.Core.Rectangle2 currentBounds;
		protected IDocumentView layout;
		protected OutlineLevel pageStyle;
		protected Dalronia.Drawing.Document.Content.IVisibilityRule currentCanvas;

		// overriden methods
		public abstract object BeginPage(Dalronia.Core.Rectangle2 bounds);
		public abstract void ResumePage(object state);
		public abstract void EndPage(object state);

		#region Dynamic objects

		/// <summary>
		/// Keyed by PageParameter.Name, so a later parameter with the same name replaces the
		/// earlier one.
		/// </summary>
		protected System.Collections.Hashtable parameters = new System.Collections.Hashtable();

		public PageOutput()
		{
			PageParameter created = new PhysicalPageNumber(this);
			parameters[created.Name] = created;
			created = new PhysicalPageCount(this);
			parameters[created.Name] = created;
		}

		/// <summary>
		/// Gives null for a name that was never registered.
		/// </summary>
		public PageParameter this[string name]
		{ 
			get { 
				return parameters[name] as PageParameter; 
			}
		}

		public void RegisterParameter(PageParameter parameter)
		{
			parameters[parameter.Name] = parameter;
		}

		#endregion

		#region Properties


		public Page2 CurrentPage { get { return currentPage; } }
		public ContentWriter CurrentDocument { 
			get {
				if (currentPage != null) return currentPage.Writer;
				return null; 
			} 
		}
		
		public Dalronia.Core.Rectangle2 Bounds { get { return currentBounds; } }
		public Dalronia.Drawing.AffineMatrix Context { get { return currentContext; } }
		public Dalronia.Drawing.Document.Content.IVisibilityRule Canvas { get { return currentCanvas; } }
		public OutlineLevel PageStyle { get { return pageStyle; } }
		
		public IDocumentView Layout
		{
			get { return layout; }
			set { layout = value; }
		}

		#endregion

		#region Usefull managers

		/// <summary>
		/// The destination's area is the bounds mapped through the current writer's transform, or
		/// null without bounds. The name is stored under ID.
		/// </summary>
		public Destination CreateIdElement(Dalronia.Core.Rectangle2 bounds, string name)
		{
			Destination element = new Destination(layout,
				bounds != null && CurrentDocument != null ? CurrentDocument.State.Transform.Transform(new Dalronia.Core.Quadrilateral(bounds)) : null,
				CurrentDocument.Level);
			element.Attributes["ID"] = name;

			return element;
		}

		public Destination CreateUriElement(Dalronia.Core.Rectangle2 bounds, string uri)
		{
			Destination element = new Destination(layout,
				bounds != null && CurrentDocument != null ? CurrentDocument.State.Transform.Transform(new Dalronia.Core.Quadrilateral(bounds)) : null,
				CurrentDocument.Level);
			element.Attributes["URI"] = uri;

			return element;
		}

		/// <summary>
		/// Does nothing without a layout, a current writer or bounds. The first call for a name
		/// creates the anchor on the layout's node, and later calls add more positions to that same
		/// anchor.
		/// </summary>
		public void AddPosition(string name, Dalronia.Core.Rectangle2 bounds)
		{
			if (this.layout != null &&
				this.CurrentDocument != null &&
				bounds != null) 
			{
				IDocumentNode node = this.layout.Node;

				NamedAnchor anchor = node.Properties[name] as NamedAnchor;
				if (anchor == null)
					node.Properties[name] = anchor = new NamedAnchor(node, name);
				anchor.Positions.Add(this.layout, this.CurrentDocument.State.Transform.Transform(bounds));
			}
		}

		public FontProvider Resources
		{
			// Reads through the current page, so a page must be set.
			get { return currentPage.Document.Resources; }
		}

		#endregion

		#region Physical number of pages support

		public void MarkPhysicalPageCount()
		{
			// Runs the page-count parameter's Changed handlers once. The key must match the name
			// set in PhysicalPageCount.
			this["#physical-number-of-pages"].IsTriggered = true;
		}

		#endregion

		#region New dynamic objects

		private class PhysicalPageNumber : PageParameter
		{
			PageOutput owner;
			
			public PhysicalPageNumber(PageOutput output)
			{
				this.owner = output;
				name = "#physical-page-number";
			}
			
			/// <summary>
			/// Ignores the enabled flag: the number is available whenever the current page is a
			/// PageBase.
			/// </summary>
			public override bool IsTriggered 
			{
				get
				{
					// Page numbers are one-based: PageNumber 0 reports 1. When not triggered, Value
					// is -1.
					return owner.currentPage != null && owner.currentPage is Dalronia.Drawing.Document.PageBase;
				}
			}
			
			public override object Value 
			{
				get
				{
					return IsTriggered ? 
						(object) (owner.currentPage.PageNumber+1) :
						(object) (-1);
				}
				// Writes are dropped, since the number always comes from the current page.
				set
				{}
			}
		}

		private class PhysicalPageCount : PageParameter
		{
			PageOutput owner;
			public PhysicalPageCount(PageOutput output)
			{
				this.owner = output;
				name = "#physical-number-of-pages";
			}
			public override object Value 
			{
				// Computed on each read, so it follows pages added later. For example, it gives 12
				// for a twelve-page document and -1 with no page.
				get {return owner.currentPage != null ? owner.currentPage.Document.Pages.Count : -1;}
				set {}
			}
		}
		#endregion 
	}
	internal abstract class PageParameter
	{
		protected string name;
		protected object rawValue;

		protected bool enabled;

		public delegate void ChangedHandler(PageParameter parameter);

		public string Name { get { return name; } }

		public event ChangedHandler Changed;

		public virtual bool IsTriggered 
		{
			get
			{
				return enabled;
			}
			set
			{
				// Assigns and tests in one step. Setting true runs the Changed handlers and then
				// clears the event, so each handler runs at most once. Setting false only stores
				// the flag.
				if (enabled = value)
					if (Changed != null)
					{
						Changed(this);
						Changed = null;
					}
			}
		}

		public virtual object Value
		{
			get
			{
				return rawValue;
			}
			set
			{
				this.rawValue = value;
			}
		}
	}
}
