/*
 * Abstract base for elements that hold children: subclasses fill childElements while parsing,
 * Contents enumerates that list, and HasChildren reports the containsChildren flag.
 */
namespace Dalronia.SVG {
	using System.Xml;
	using System.Collections;

	internal abstract class ContainerElement : SvgElementBase {
		protected System.Collections.ArrayList childElements;
		protected bool containsChildren;

		protected ContainerElement(SvgElement document) : base(document) {}

		protected ContainerElement(SvgElement document, XmlReader reader) : base(document, reader) {}

		/// <summary>
		/// Requires a subclass to have created childElements, as ClipPathElement does in
		/// Initialize.
		/// </summary>
		public IEnumerator Contents {
			get {return childElements.GetEnumerator();}
		}

		public bool HasChildren {
			get {return containsChildren;}
		}
	}
}
