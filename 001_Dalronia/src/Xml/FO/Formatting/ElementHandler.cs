/*
 * Holds the parsing and layout settings for one FO element name: whether children are wrapped, the
 * text and whitespace settings, and optional delegates that build boxes and content cursors. Parse
 * either creates the element directly through the factory or first wraps it in a TableColumn and
 * parses its content. The layout methods call the filters when they are set and fall back to
 * defaults otherwise.
 */
using ElementName = Dalronia.Xml.PropertyName;
using Area = Dalronia.Xml.PropertyName;
using System.Xml;

using Dalronia.Unicode;

using Dalronia.Xml.FO.Borders;
using Dalronia.Xml.FO.Formatting.Elements;
using Dalronia.Xml.FO.Flow.Iterators;

namespace Dalronia.Xml.FO.Formatting
{
	internal class ElementHandler : ElementHandlerBase
	{
		private Area elementName;
		private bool allowsText;
		private bool wrapChildren;
		private UnitKind whitespaceMode;
		private InlineFilter inlineFilter;
		private AreaFilter areaFilter;
		/// <summary>
		/// Leaves both filters null, so CreateBox returns null and CreateCursor returns a plain
		/// ContentIterator.
		/// </summary>
		public ElementHandler(Area name)
		{
			elementName = name;
			allowsText = false;
			wrapChildren = false;
			whitespaceMode = UnitKind.None;
		}
		public ElementHandler(Area name, bool textAllowed, bool wrap, UnitKind whitespace, AreaFilter areaHandler, InlineFilter inlineHandler)
		{
			elementName = name;
			allowsText = textAllowed;
			wrapChildren = wrap;
			whitespaceMode = whitespace;
			areaFilter = areaHandler;
			inlineFilter = inlineHandler;
		}
		public virtual FoElement Parse(Area name, XmlReader reader, FoFactory factory, FoElement parent, ElementContext context, IXmlLineInfo lineInfo)
		{
			if(wrapChildren)
				return factory.ParseElementContent(new TableColumn(name,parent,context,lineInfo), parent, null) as FoElement;
			return factory.CreateElement(name, parent, null) as FoElement;
		}
		public virtual AlignmentContext CreateBox(FoElement element, AlignmentContext context, LayoutState state)
		{
			if(areaFilter != null)
				return areaFilter.Invoke(element,context,state);
			return null;  // Default implementation doesn't perform any changes
		}
		public virtual ContentCursor CreateCursor(FoElement element, ContentCursor cursor, LayoutState state)
		{
			if(inlineFilter != null)
				return inlineFilter.Invoke(element,cursor,state);
			// Without a filter the incoming cursor is ignored and a fresh iterator over the
			// element is returned.
			return new ContentIterator(element);
		}
		public UnitKind GetUnitKind(FoElement element)
		{
			return whitespaceMode;
		}
		/// <summary>
		/// Reports the flag passed as textAllowed; IsInlineLevel likewise reports the wrap flag,
		/// and GetUnitKind ignores its element argument.
		/// </summary>
		public virtual bool IsBlockLevel(FoElement element)
		{
			return allowsText;
		}
		public virtual bool IsInlineLevel(FoElement element)
		{
			return wrapChildren;
		}
		public Area ElementName
		{
			get
			{
				return elementName;
			}
		}
		public delegate AlignmentContext AreaFilter(FoElement element, AlignmentContext context, LayoutState state);
		public delegate ContentCursor InlineFilter(FoElement element, ContentCursor cursor, LayoutState state);
	}
}
