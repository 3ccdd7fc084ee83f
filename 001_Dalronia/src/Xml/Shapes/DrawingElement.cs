/*
 * Lets drawing elements in an XML tree be layered on each other and laid out. MergeFrom builds
 * override lists of attributes and children, and the Attributes and Children properties return
 * these instead of the base ones until Reset clears them. Arrange reads width and height from the
 * style, converts them to picas, enlarges the bounds and recurses into drawing children.
 */
using System.Collections;

using Core = Dalronia.Core;

namespace Dalronia.XML.Shapes {
	/// <summary>
	/// Реализует работу с атрибутами, свойствами стиля и часуи элементов.
	/// </summary>
	internal class DrawingElement: XmlTreeElement {

		public DrawingElement( QualifiedName name, IXmlNode node, ElementInfo info)
		    : base( name, node, info) {
		}

        public DrawingElement() {}

        /// <summary>
        ///  Производит слияние указанного визуального элемента с текущим
        /// </summary>
        /// <param name="source">
        /// Визуальный элемент который будет включен в текущий
        /// </param>
        public void MergeFrom( DrawingElement source)
        {
            // A null source leaves this element unchanged.
            if (source == null)
                return;

            if (source.Attributes != null)
            {
                ValueCollection _attributes = source.Attributes;
                ValueCollection _this = Attributes;
                // Own attributes are copied first, so for a key present in both elements the
                // current value wins and the source only adds keys missing here.
                mergedAttributes = new ValueCollection();

                foreach (DictionaryEntry entry in _this)
                    mergedAttributes.Add((QualifiedName)entry.Key, (IXmlValue)entry.Value);

                foreach (DictionaryEntry entry in _attributes)
                {
                    // A null lookup result is taken to mean the key is absent from the merged set.
                    if (mergedAttributes[(QualifiedName)entry.Key] == null)
                    {
                        mergedAttributes.Add((QualifiedName)entry.Key, (IXmlValue)entry.Value);
                    }
                }
            }

            if (source.Children != null)
            {
                NodeList _childElements = source.Children;
                NodeList _this = Children;
                // _this is read before mergedChildren is replaced, so a second merge builds on the
                // result of the first.
                mergedChildren = new NodeList();
                foreach (XmlTreeElement element in _this)
                    mergedChildren.Add(element);

                foreach (DrawingElement child in _childElements)
                {
                    bool flag = false;
                    foreach (DrawingElement this_child in _this)
                    {
                        // Names are compared by reference, so equal names held in distinct objects
                        // do not match. Every existing child with that name is merged with the
                        // source child, and an unmatched source child is appended.
                        if ((object)child.Name == (object)this_child.Name)
                        {
                            flag = true;
                            this_child.MergeFrom(child);
                        }
                    }
                    if (!flag)
                        mergedChildren.Add(child);
                }
            }
        }

		public virtual void Reset() {
			// Children are reset before the overrides are cleared, while Children still returns
			// the merged list, so children added by a merge are reset too.
			if( Children != null) {
				foreach( DrawingElement e in Children) {
					e.Reset();
				}
			}
			this.mergedAttributes = null;
			this.mergedChildren = null;
		}

        ValueCollection mergedAttributes = null;

		/// <summary>
		/// Возвращает коллекцию атрибутов XAML элемента.
		/// Сначала возвращает переопределенные в потомках.
		/// </summary>
		public override ValueCollection Attributes {
			get {
				// A null override means no merge has happened, so the base collection is returned.
				if( mergedAttributes == null)
					return base.Attributes;
				return mergedAttributes;
			}
		}
        NodeList mergedChildren = null;
        public override NodeList Children {
            get
            {
                if( mergedChildren == null)
                    return  base.Children;
                return mergedChildren; 
            }
        }

		public virtual void Arrange( Core.Rectangle2 bounds) {

			UnitLength width = Style.GetValue(VmlSchema.Width) as UnitLength;
			UnitLength height = Style.GetValue(VmlSchema.Height) as UnitLength;
			double x = double.NaN;
			double y = double.NaN;
			if( width != null) {
				if( width.Unit != LengthUnit.Pixel) {
					// With a link target in this subtree and a pica value above 1, the value is
					// truncated, e.g. 12.7 becomes 12. Otherwise it is converted to picas by
					// GetLength.
					if( width.Unit == LengthUnit.Pica && ContainsLinkTarget( this) && width.Value > 1)
						x = ( int) width.Value;
					else
						x = width.GetLength( LengthUnit.Pica, null);
				} else {
					// Pixel lengths are scaled by 0.7443, e.g. 100 gives 74.43.
					x = width.Value * 0.7443;
				}
			}
			if( height != null) {
				if( height.Unit != LengthUnit.Pixel) {
					if( height.Unit == LengthUnit.Pica && ContainsLinkTarget( this) && height.Value > 1)
						y = ( int) height.Value;
					else
						y = height.GetLength( LengthUnit.Pica, null);
				} else {
					y = height.Value * 0.7443;
				}
			}
			// NaN marks a missing style value. The bounds are only enlarged, never shrunk.
			if( !double.IsNaN( x)) {
				if( x > bounds.Width)
					bounds.Right = bounds.Left + x;
			}
			if( !double.IsNaN( y)) {
				if( y > bounds.Height)
					bounds.Top = bounds.Bottom + y;
			}
			// Only DrawingElement children are arranged, and each receives the bounds as adjusted
			// above.
			foreach( XmlTreeElement e in Children) {
				if( e is DrawingElement)
					((DrawingElement) e).Arrange( bounds);
			}
		}

        /// <summary>
        /// Searches depth-first and returns true at the first GradientSettings in the element or
        /// its descendants that has ImageData set.
        /// </summary>
        protected static bool ContainsLinkTarget(DrawingElement element)
        {
            if (element is GradientSettings)
            {
                if (((GradientSettings) element).ImageData != null)
                    return true;
            }
            foreach (DrawingElement child in element.Children)
                if (ContainsLinkTarget(child))
                    return true;
            return false;
        }
    }
}
