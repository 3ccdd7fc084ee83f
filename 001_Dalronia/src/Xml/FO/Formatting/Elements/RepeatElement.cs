/*
 * Expands a "repeat" wrapper over a two-dimensional grid of length values. Load reads the x and y
 * min, max and step attributes, and checks that units agree and that each step moves from min
 * toward max. For every (x, y) point it clones the element and rewrites all attribute expressions
 * against a context holding the current loop values. It then loads the clone through the
 * ContainerElement path, so each copy's children land flat in the shared results list. The static
 * Load must run before parsing, because it registers the element and attribute names these methods
 * look up.
 */
using ExpressionAttribute = Dalronia.Xml.FO.IAttributeValue;
using ParseHandler = Dalronia.Xml.ElementTree.AttributeFactory;
using ParserFactory = Dalronia.Xml.FO.Formatting.FoFactory;
using ElementType = Dalronia.Xml.PropertyName;
using IElementFactory = Dalronia.Xml.FO.Formatting.ElementHandlerBase;
using System.Collections;
using System.Collections.Generic;

using Dalronia.Xml.FO.Attributes;
using Dalronia.Xml.ElementTree;

namespace Dalronia.Xml.FO.Formatting.Elements {
	internal class RepeatElement : ContainerElement {
		public RepeatElement(ElementType name, IXmlElement parent, ElementContext context, System.Xml.IXmlLineInfo lineInfo) : base(XslFoSchema.WrapperElement, parent, context, lineInfo) {	
		}
#region element
		private LengthValue xMin;
		private LengthValue xMax;
		private LengthValue xStep;
		private LengthValue yMin;
		private LengthValue yMax;
		private LengthValue yStep;
		public static ElementType RepeatName;
		public static ElementType XMinName;
		public static ElementType XMaxName;
		public static ElementType XStepName;
		public static ElementType YMinName;
		public static ElementType YMaxName;
		public static ElementType YStepName;
		/// <summary>
		/// Registers "repeat" and six attributes in the schema tables. Both mins and maxes default
		/// to 0 and both steps to 1, all unitless. The assigned names are null until this runs.
		/// </summary>
		public static void Load() {
			RepeatName = XslFoSchema.ElementTable["repeat", new RepeatElementFactory()];
			XMinName = XslFoSchema.AttributeTable["dalronia:x.min", new PropertyDescriptor2(new ParseHandler(AutoLengthParser.Parse), new LengthValue(0.0d, LengthValue.LengthUnit.None), true)];
			XMaxName = XslFoSchema.AttributeTable["dalronia:x.max", new PropertyDescriptor2(new ParseHandler(AutoLengthParser.Parse), new LengthValue(0.0d, LengthValue.LengthUnit.None), true)];
			XStepName = XslFoSchema.AttributeTable["dalronia:x.step", new PropertyDescriptor2(new ParseHandler(AutoLengthParser.Parse), new LengthValue(1.0d, LengthValue.LengthUnit.None), true)];
			YMinName = XslFoSchema.AttributeTable["dalronia:y.min", new PropertyDescriptor2(new ParseHandler(AutoLengthParser.Parse), new LengthValue(0.0d, LengthValue.LengthUnit.None), true)];
			YMaxName = XslFoSchema.AttributeTable["dalronia:y.max", new PropertyDescriptor2(new ParseHandler(AutoLengthParser.Parse), new LengthValue(0.0d, LengthValue.LengthUnit.None), true)];
			YStepName = XslFoSchema.AttributeTable["dalronia:y.step", new PropertyDescriptor2(new ParseHandler(AutoLengthParser.Parse), new LengthValue(1.0d, LengthValue.LengthUnit.None), true)];
		}
		/// <summary>
		/// A separate helper is needed because C# cannot call base.Load on another instance. This
		/// lets the original element run the container loading on each clone.
		/// </summary>
		private void LoadBase(System.Collections.IList results, Dalronia.Xml.ElementTree.Element parent, object data, Dalronia.Xml.Parsing.IParserContext loader) {
			base.Load(results, parent, data, loader);
		}
		public override void Load(System.Collections.IList results, Dalronia.Xml.ElementTree.Element parent, object data, Dalronia.Xml.Parsing.IParserContext loader) {
			// The min and max lookups pass NaN as the second argument of ToLength. The step
			// lookups pass max minus min.
			xMin = this[XMinName].ToLength((loader as ParserFactory).Resolver, double.NaN);
			xMax = this[XMaxName].ToLength((loader as ParserFactory).Resolver, double.NaN);
			xStep = this[XStepName].ToLength((loader as ParserFactory).Resolver, xMax.Value - xMin.Value);
			// The step always takes the unit of max, so the only unit checks that can fail below
			// are min against max.
			xStep.Unit = xMax.Unit;
			yMin = this[YMinName].ToLength((loader as ParserFactory).Resolver, double.NaN);
			yMax = this[YMaxName].ToLength((loader as ParserFactory).Resolver, double.NaN);
			yStep = this[YStepName].ToLength((loader as ParserFactory).Resolver, yMax.Value - yMin.Value);
			yStep.Unit = yMax.Unit;
			// A zero step would never end the loops, so it is rejected. A step pointing away from
			// max is rejected as well. If any value is NaN, the product comparison is false and
			// nothing is emitted.
			if (
				xMin.Unit == xMax.Unit &&
				xMax.Unit == xStep.Unit &&
				xStep.Value != 0.0d &&
				xStep.Value * (xMax.Value - xMin.Value) >= 0.0d &&
				yMin.Unit == yMax.Unit &&
				yMax.Unit == yStep.Unit &&
				yStep.Value != 0.0d &&
				yStep.Value * (yMax.Value - yMin.Value) >= 0.0d
			) {
				// Both ends are included. For min 0, max 10 and step 5, x is 0, 5 and 10; at 15,
				// (10-15)*5 is negative and the loop stops. For min 10, max 0 and step -5, x is
				// 10, 5 and 0.
				for (LengthValue x = xMin; (xMax.Value - x.Value)*xStep.Value >= 0.0d; x.Value += xStep.Value) {
					for (LengthValue y = yMin; (yMax.Value - y.Value)*yStep.Value >= 0.0d; y.Value += yStep.Value) {
						// A fresh context is built for every grid point. It exposes the current x
						// and y along with the bounds and steps under the names the attribute
						// expressions use.
						LengthContext context = new LengthContext();
						context.SetAttribute("x", (ExpressionAttribute)x);
						context.SetAttribute("xmin", (ExpressionAttribute)xMin);
						context.SetAttribute("xmax", (ExpressionAttribute)xMax);
						context.SetAttribute("xstep", (ExpressionAttribute)xStep);
						context.SetAttribute("y", (ExpressionAttribute)y);
						context.SetAttribute("ymin", (ExpressionAttribute)yMin);
						context.SetAttribute("ymax", (ExpressionAttribute)yMax);
						context.SetAttribute("ystep", (ExpressionAttribute)yStep);	
						RepeatElement copy = Clone() as RepeatElement;
						// Expressions are resolved on the clone, so the original keeps its
						// unresolved attributes for the next iteration.
						ResolveAttributes(copy, context, parent as FoElement);
						copy.LoadBase(results, parent, data, loader);
					}
				}
			}
		}
		/// <summary>
		/// Works bottom-up: children are resolved first, each with its own element as the stop
		/// point, so a child rewrites only itself. The top element then walks up its parent chain
		/// until it reaches stopAt. If stopAt is null, it walks to the root.
		/// </summary>
		private void ResolveAttributes(FoElement element, IContext context, FoElement stopAt) {
			if (element.Contents != null) {
				foreach (FoElement child in element.Contents) {
					ResolveAttributes(child, context, element);
				}
			}
			while (element != null && element != stopAt) {
				if (element.Attributes is AttributeCollection2) {
					// A new collection is built, and every entry holds the value its expression
					// resolves to in the context. It then replaces the element's attributes.
					// Elements whose attributes are not an AttributeCollection2 are left
					// unchanged.
					AttributeCollection2 attributes = new AttributeCollection2(XslFoSchema.AttributeTable);
					foreach (DictionaryEntry entry in (element.Attributes as AttributeCollection2).Attributes) {
						attributes[entry.Key as ElementType] = (entry.Value as ExpressionAttribute).Resolve(context);
					}
					element.Attributes = attributes;
				}
				element = element.Parent as FoElement;
			}
		}
		public class RepeatElementFactory : IElementFactory {
			FoElement IElementFactory.Parse(ElementType name, System.Xml.XmlReader reader, ParserFactory factory, FoElement parent, ElementContext context, System.Xml.IXmlLineInfo lineInfo) {
				RepeatElement element = new RepeatElement(name, parent, context, lineInfo);
				return factory.ParseElementContent(element, parent, null) as FoElement;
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
#endregion
	}
}
