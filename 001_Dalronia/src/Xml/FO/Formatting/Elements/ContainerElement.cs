/*
 * Turns a wrapper element into a flat sequence of its children's loaded results. The nested
 * factory parses the element's content into a ContainerElement and reports it as neither block nor
 * inline, with no box or cursor of its own. At load time, Load forwards each child into the shared
 * results list, so the container itself disappears from the output unless it contributed nothing.
 */
using ParserFactory = Dalronia.Xml.FO.Formatting.FoFactory;
using ElementType = Dalronia.Xml.PropertyName;
using IElementFactory = Dalronia.Xml.FO.Formatting.ElementHandlerBase;
using System;
using System.Xml;

namespace Dalronia.Xml.FO.Formatting.Elements {
	internal class ContainerElement : FoElement {
		public ContainerElement(ElementType name, IXmlElement parent, ElementContext context, System.Xml.IXmlLineInfo lineInfo) : base(name, parent, context, lineInfo) {
		}
		/// <summary>
		/// The count taken before the children load shows whether any of them added a result. If
		/// none did, one placeholder FoElement named WrapperAnchorElement is appended so the
		/// container still leaves a mark. That placeholder has this container as its parent and its
		/// line info, and its context is taken from loader.CurrentRoot.
		/// </summary>
		public override void Load(System.Collections.IList results, Dalronia.Xml.ElementTree.Element parent, object data, Dalronia.Xml.Parsing.IParserContext loader) {
			int i = results.Count;
			if (contents != null) {
				// Each entry of contents is cast to FoElement, so an entry of any other type
				// throws InvalidCastException here.
				foreach (FoElement child in contents) {
					child.Load(results, parent, data, loader);
				}
			}
			if (i == results.Count) {
				results.Add(new FoElement(XslFoSchema.WrapperAnchorElement, this, loader.CurrentRoot as ElementContext, this));
			}
		}
		/// <summary>
		/// Every read creates a new factory instance.
		/// </summary>
		public static IElementFactory Factory {
			get {
				return new ContainerElementFactory();
			}
		}
		private class ContainerElementFactory : IElementFactory {
			/// <summary>
			/// The name argument goes to the new element, but ElementName below reports
			/// WrapperElement for every element this factory handles.
			/// </summary>
			FoElement IElementFactory.Parse(ElementType name, System.Xml.XmlReader reader, ParserFactory factory, FoElement parent, ElementContext context, System.Xml.IXmlLineInfo lineInfo) {
				return factory.ParseElementContent(new ContainerElement(name, parent, context, lineInfo), parent, null) as FoElement;
			}
			Flow.Iterators.AlignmentContext IElementFactory.CreateBox(FoElement element, Flow.Iterators.AlignmentContext parent, Flow.Iterators.LayoutState state) {
				return null;
			}
			Flow.Iterators.ContentCursor IElementFactory.CreateCursor(FoElement element, Flow.Iterators.ContentCursor cursor, Flow.Iterators.LayoutState state) {
				return null;
			}
			Unicode.UnitKind IElementFactory.GetUnitKind(FoElement element) {
				return Unicode.UnitKind.None;
			}
			bool IElementFactory.IsBlockLevel(FoElement element) {
				return false;
			}
			bool IElementFactory.IsInlineLevel(FoElement element) {
				return false;
			}
			ElementType IElementFactory.ElementName {
				get {
					return XslFoSchema.WrapperElement;
				}
			}
		}
	}
}
