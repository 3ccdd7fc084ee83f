/*
 * Resolves the formatting properties of one layout area, CurrentNode, by reading typed attribute
 * values from its Element. For many properties it defers to CurrentNode.Parent.Properties when the
 * area has no element. The class is also the IContext in which those attribute expressions are
 * evaluated: ToLength and ToNumber calls pass this, and the context answers named dimensions
 * through DimensionCalculators, named functions through FunctionFactories, and em lengths through
 * the current font size. The static constructor fills both tables once, with static calculators
 * and with factories that bind instance functions to a given BlockProperties. Invalid values are
 * reported as warnings through the renderer's Progress tracker and replaced by a fallback value.
 */
using ImageMarker = Dalronia.Xml.INamedAttribute;
using ExpressionFunction = Dalronia.Xml.AttributeFunction;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using IArea = Dalronia.Xml.FO.Flow.Iterators.AlignmentContext;
namespace Dalronia.Xml.FO.Flow.Iterators
{
	using System;
	using System.Collections;
	using Dalronia.Xml.FO.Formatting;

	/// <summary>
	/// Implements IContext so that an instance can be handed to ToLength, ToNumber and Resolve on
	/// attribute values. Those calls then see this area's font size, its named dimensions and its
	/// expression functions.
	/// </summary>
	internal class BlockProperties
		: IContext
	{
		/// <summary>
		/// Produces an ExpressionFunction bound to one BlockProperties instance. Entries in
		/// FunctionFactories are static, so the binding to a particular area happens only when
		/// GetFunction invokes the factory with this.
		/// </summary>
		public delegate ExpressionFunction ResolverFactory(BlockProperties target);
		/// <summary>
		/// Computes a named dimension from an area and the renderer options, returning Double.NaN
		/// when no suitable ancestor exists. Entries are stored in DimensionCalculators and invoked
		/// by IContext.GetNumber.
		/// </summary>
		public delegate double DimensionCalculator(IArea current, FoOptions config);
		/// <summary>
		/// The area whose properties are resolved. It is set once by the constructor. Most getters
		/// read its Element, and many climb its Parent chain.
		/// </summary>
		protected IArea CurrentNode;
		/// <summary>
		/// Supplies Config for option values, Progress for warnings, and IsOddPage for the Clear
		/// and Float resolution.
		/// </summary>
		private global::Dalronia.Xml.FO.Core.PageMasters.FoDocumentRenderer renderer;
		/// <summary>
		/// Returned by LetterSpacing when the letter-spacing attribute is null or its Type is 1,
		/// instead of building a new FuzzyNumber on each call.
		/// </summary>
		private static readonly global::Dalronia.Core.FuzzyNumber DefaultLetterSpacing = global::Dalronia.Core.FuzzyNumber.Create(0, Int32.MaxValue, true);
		/// <summary>
		/// A shared fallback context. GetFunction consults it before FunctionFactories,
		/// FindAttribute delegates to it, and Resolve uses it for every unit except Em.
		/// </summary>
		private static readonly global::Dalronia.Xml.ElementTree.LengthContext DefaultLengthContext = new global::Dalronia.Xml.ElementTree.LengthContext();
		/// <summary>
		/// Maps each of the five function PropertyNames declared below to a ResolverFactory. It is
		/// filled in the static constructor and read only by GetFunction.
		/// </summary>
		private static readonly Hashtable FunctionFactories;
		/// <summary>
		/// These function names are interned in the NameTable of BuiltinFunctions.FunctionNames, so
		/// they act as the same keys that expression parsing hands to GetFunction.
		/// </summary>
		public static readonly PropertyName LabelEnd = BuiltinFunctions.FunctionNames.NameTable["label-end"];
		public static readonly PropertyName BodyStart = BuiltinFunctions.FunctionNames.NameTable["body-start"];
		public static readonly PropertyName FromParent = BuiltinFunctions.FunctionNames.NameTable["from-parent"];
		public static readonly PropertyName FromPageMasterRegion = BuiltinFunctions.FunctionNames.NameTable["from-page-master-region"];
		public static readonly PropertyName ProportionalColumnWidth = BuiltinFunctions.FunctionNames.NameTable["proportional-column-width"];
		/// <summary>
		/// Maps each of the six dimension names below to a static DimensionCalculator. It is filled
		/// in the static constructor and read by IContext.GetNumber.
		/// </summary>
		private static readonly Hashtable DimensionCalculators;
		/// <summary>
		/// A private name table for the dimension names. Each getter below passes one of these
		/// names as the second argument of ToLength, and IContext.GetNumber finds the matching
		/// calculator by that name.
		/// </summary>
		private static readonly NameTable DimensionNames = new NameTable();
		public static readonly PropertyName WidthOfParentBlock = DimensionNames["width-of-parent-block"];
		public static readonly PropertyName HeightOfParentBlock = DimensionNames["height-of-parent-block"];
		public static readonly PropertyName InlineProgressionDimOfParentBlock = DimensionNames["ip-dim-of-parent-block"];
		public static readonly PropertyName InlineProgressionDimOfParentArea = DimensionNames["ip-dim-of-parent-area"];
		public static readonly PropertyName InlineProgressionDimOfRefArea = DimensionNames["ip-dim-of-ref-area"];
		public static readonly PropertyName BlockProgressionDimOfParentBlock = DimensionNames["bp-dim-of-parent-block"];
		/// <summary>
		/// Climbs from the parent to the nearest TableLayout. While that table's columnUnit is NaN,
		/// the call only adds args[0] to the table's running columnWidths and returns 0 pt. Once
		/// columnUnit is known, it returns columnUnit times the resolved argument; for example, a
		/// unit of 12.5 and an argument resolving to 3 give 37.5 pt. Without CurrentNode, without
		/// arguments or without a table ancestor, it returns NaN pt.
		/// </summary>
		private IAttributeValue ProportionalColumnWidthFunction(params IAttributeValue[] args)
		{
			if(CurrentNode != null && args.Length > 0)
			{
				// The search begins at the parent, so an area that is itself a TableLayout does
				// not count as its own table.
				IArea current = CurrentNode.Parent;
				while(current != null && (!(current is global::Dalronia.Xml.FO.IndexRanges.TableLayout)))
					current = current.Parent;

				if(current != null)
				{
					global::Dalronia.Xml.FO.IndexRanges.TableLayout blockArea = 
						(global::Dalronia.Xml.FO.IndexRanges.TableLayout)current;
					// NaN marks the collecting pass. In this pass, the table's state is changed as
					// a side effect of evaluating the expression.
					if(Double.IsNaN(blockArea.columnUnit))
					{
						if(blockArea.columnWidths != null)
						{
							// Wraps the previous total and the new argument in an Add expression,
							// then resolves it against this context straight away. As a result,
							// columnWidths holds the resolved sum rather than a growing expression
							// tree.
							blockArea.columnWidths =
								new BinaryExpression(
								blockArea.columnWidths,
								args[0],
								BinaryExpression.BinaryOperator.Add);
							blockArea.columnWidths =
								blockArea.columnWidths.Resolve(this);
						}
						else
						{
							blockArea.columnWidths = args[0];
						}
						// During the collecting pass, the function contributes a zero length
						// rather than a width.
						return new LengthValue(0, LengthValue.LengthUnit.Point);
					}

					// The argument is resolved with BlockProgressionDimOfParentBlock as its
					// relative base, and only its Value is used, so its unit is dropped before
					// multiplying.
					return new LengthValue(
						(double)blockArea.columnUnit *
						((LengthValue)args[0].ToLength(
						this,
						BlockProgressionDimOfParentBlock)).Value,
						LengthValue.LengthUnit.Point);
				}
			}
			// Reached when CurrentNode is null, no argument is given or no TableLayout ancestor
			// exists.
			return new LengthValue(
				Double.NaN,
				LengthValue.LengthUnit.Point);
		}
		/// <summary>
		/// Returns the EndOffset of the nearest List ancestor (starting from the parent) as a point
		/// length, or NaN pt when there is none. Its arguments are ignored.
		/// </summary>
		private IAttributeValue BodyStartFunction(params IAttributeValue[] args) {
			if(CurrentNode != null) {
				IArea current = CurrentNode.Parent;
				while(current != null && (!(current is global::Dalronia.Xml.FO.IndexRanges.List))) {
					current = current.Parent;
				}
				if(current != null) {
					return new LengthValue(
						((global::Dalronia.Xml.FO.IndexRanges.List)current).EndOffset,
						LengthValue.LengthUnit.Point);
				}
			}
			return new LengthValue(
				Double.NaN,
				LengthValue.LengthUnit.Point);
		}
		/// <summary>
		/// Mirrors BodyStartFunction but returns the list's StartOffset. Arguments are ignored, and
		/// the result is NaN pt when no List ancestor exists.
		/// </summary>
		private IAttributeValue LabelEndFunction(params IAttributeValue[] args)
		{
			if(CurrentNode != null)
			{
				IArea current = CurrentNode.Parent;
				while(current != null && (!(current is global::Dalronia.Xml.FO.IndexRanges.List)))
					current = current.Parent;

				if(current != null)
				{
					return new LengthValue(((global::Dalronia.Xml.FO.IndexRanges.List)current).StartOffset,
						LengthValue.LengthUnit.Point);
				}
			}
			return new LengthValue(
				Double.NaN,
				LengthValue.LengthUnit.Point);
		}
		/// <summary>
		/// Looks up the writing-mode or reference-orientation attribute of the enclosing Region's
		/// element. The first argument must be a Name.
		/// </summary>
		private IAttributeValue FromPageMasterRegionFunction(params IAttributeValue[] args)
		{
			if(CurrentNode != null && args.Length > 0)
			{
				// Unlike the list and table functions, this search starts at CurrentNode itself,
				// so an area that is a Region answers from its own element.
				IArea current = CurrentNode;
				while(current != null && (!(current is global::Dalronia.Xml.FO.Layout.Columns.Region)))
					current = current.Parent;

				if(current != null)
				{
					global::Dalronia.Xml.FO.Layout.Columns.Region region =
						(global::Dalronia.Xml.FO.Layout.Columns.Region)current;

					global::Dalronia.Xml.ElementTree.Name name = args[0] as global::Dalronia.Xml.ElementTree.Name;
					if(name != null)
					{
						// Only these two names are recognised. Any other name, a non-Name argument
						// or a missing Region falls through to the unitless NaN below.
						switch(name.ToString()) {
							case "writing-mode":
								return region.Element[XslFoSchema.WritingModeAttribute];
							case "reference-orientation":
								return region.Element[XslFoSchema.ReferenceOrientationAttribute];
						}
					}
				}
			}
			// The fallback here has unit None, unlike the Point unit used by the list and table
			// functions.
			return new LengthValue(
				Double.NaN,
				LengthValue.LengthUnit.None);
		}
		/// <summary>
		/// Resolves a small fixed set of property names against the parent area, or against
		/// geometry derived from it. The first argument must be a Name. Unknown names, non-Name
		/// arguments and empty argument lists all give a unitless NaN.
		/// </summary>
		private IAttributeValue FromParentFunction(params IAttributeValue[] args)
		{
			if(CurrentNode != null && args.Length > 0)
			{
				global::Dalronia.Xml.ElementTree.Name name = args[0] as global::Dalronia.Xml.ElementTree.Name;
				if(name != null)
				{
					switch(name.ToString())
					{
						// Reads FontSize directly from the parent area and returns it as points.
						case "font-size":
							return new LengthValue(CurrentNode.Parent.FontSize,
								LengthValue.LengthUnit.Point);
						// Returns the parent's Color attribute value itself rather than a length.
						// Without a parent, the case breaks out to the unitless NaN.
						case "color":
							if(CurrentNode.Parent != null)
								return CurrentNode.Parent.Element[XslFoSchema.Color];
							break;
						case "start-indent":
						{
							IArea table = FindReferenceArea();
							// The indent is measured from the nearest area with IsFloating set, and is
							// 0 when there is none. Note that CurrentNode.Parent.Placement is
							// dereferenced without a null check.
							double indent =
								(table != null && table.Placement != null)
									? (table.Placement.OuterArea.Start -
										CurrentNode.Parent.Placement.FinalArea.Start)
									: 0;
							return new LengthValue(
								indent,
								LengthValue.LengthUnit.Point);
						}
						// Same computation as start-indent, using the End edges of the floating
						// area's OuterArea and the parent's FinalArea.
						case "end-indent":
						{
							IArea table = FindReferenceArea();
							double indent =
								(table != null && table.Placement != null)
									? (table.Placement.OuterArea.End -
										CurrentNode.Parent.Placement.FinalArea.End)
									: 0;
							return new LengthValue(
								indent,
								LengthValue.LengthUnit.Point);
						}
						case "margin-bottom":
						{
							// The parent plays the role named table here, and its own parent
							// supplies the FlowRange. Without a parent, grandParent is null and
							// the result is 0.
							IArea table = CurrentNode.Parent;
							IArea grandParent = table != null ? table.Parent : null;
							// The margin is the difference between the grandparent's FlowRange and the
							// parent's ContentArea on the same side. It is 0 when there is no
							// grandparent.
							double margin =
								((grandParent != null)
									? (grandParent.FlowRange.Bottom -
										table.ContentArea.Bottom)
									: 0);
							return new LengthValue(
								margin,
								LengthValue.LengthUnit.Point);
						}
						case "margin-top":
						{
							IArea table = CurrentNode.Parent;
							IArea grandParent = table != null ? table.Parent : null;
							double margin =
								((grandParent != null)
									? (grandParent.FlowRange.Top -
										table.ContentArea.Top)
									: 0);
							return new LengthValue(
								margin,
								LengthValue.LengthUnit.Point);
						}
						case "margin-left":
						{
							IArea table = CurrentNode.Parent;
							IArea grandParent = table != null ? table.Parent : null;
							double margin =
								((grandParent != null)
									? (grandParent.FlowRange.Left -
										table.ContentArea.Left)
									: 0);
							return new LengthValue(
								margin,
								LengthValue.LengthUnit.Point);
						}
						case "margin-right":
						{
							IArea table = CurrentNode.Parent;
							IArea grandParent = table != null ? table.Parent : null;
							double margin =
								((grandParent != null)
									? (grandParent.FlowRange.Right -
										table.ContentArea.Right)
									: 0);
							return new LengthValue(
								margin,
								LengthValue.LengthUnit.Point);
						}
						// The result is the FlowRange.MainExtent of the parent, or of a higher
						// ancestor when the second argument asks to climb.
						case "inline-progression-dimension":
						{
							IArea table = CurrentNode.Parent;
							// A percent second argument is used as a count of levels to climb, not
							// as a percentage. For example, 2% climbs two ancestors above the
							// parent before reading FlowRange.MainExtent.
							if(args.Length > 1 && args[1] is LengthValue)
							{
								LengthValue levels =
									(LengthValue)args[1];
								if(levels.Unit == LengthValue.LengthUnit.Percent)
									for(int value = (int)levels.Value;
										table != null && value > 0;
										value--, table = table.Parent)
									{}
							}

							// If the climb runs past the root, table becomes null and the result
							// is NaN pt.
							return new LengthValue(
								(table != null)
									? (table.FlowRange.MainExtent)
									: Double.NaN,
								LengthValue.LengthUnit.Point);
						}
					}
				}
			}
			// Shared fallback for every path that does not return above, including the color case
			// without a parent.
			return new LengthValue(
				Double.NaN,
				LengthValue.LengthUnit.None);
		}
		/// <summary>
		/// Returns the nearest ancestor, not counting CurrentNode, whose IsFloating is set, or null if
		/// there is none.
		/// </summary>
		private IArea FindReferenceArea()
		{
			IArea current = CurrentNode.Parent;
			while(current != null &&
				(!current.IsFloating))
				current = current.Parent;

			return current;
		}
		/// <summary>
		/// Many members dereference CurrentNode and renderer without checking for null, so both are
		/// expected to be non-null. The expression functions and the static calculators are the
		/// members that test CurrentNode first.
		/// </summary>
		public BlockProperties(IArea current,
			global::Dalronia.Xml.FO.Core.PageMasters.FoDocumentRenderer process)
		{
			CurrentNode = current;
			renderer = process;
		}

		/// <summary>
		/// Exposes the renderer given to the constructor.
		/// </summary>
		public global::Dalronia.Xml.FO.Core.PageMasters.FoDocumentRenderer
			Context
		{
			get
			{
				return renderer;
			}
		}

		/// <summary>
		/// The renderer's options. LineHeight reads NormalLineHeight from them, and
		/// InlineProgressionLength and GetWordSpacing pass them to the static dimension
		/// calculators.
		/// </summary>
		public FoOptions
			Configuration
		{
			get
			{
				return renderer.Config;
			}
		}

		/// <summary>
		/// Records a warning with source "FO", located at CurrentNode.Element, in the same tracker
		/// used by the property getters.
		/// </summary>
		public void AddWarning(string message)
		{
			Diagnostics.Warnings.Add(new global::Dalronia.Core.Warning(message, "FO", 
				ErrorLocation.Create(CurrentNode.Element)));
		}

		/// <summary>
		/// Computes a baseline shift in points from the element's baseline-shift attribute. Type 1
		/// gives 0. Types 2 and 3 give a negative and a positive shift taken from font metrics, or,
		/// without a font, -0.3 and 0.7 times fontsize; at fontsize 10 that is -3 and 7. Any other
		/// Type is resolved as a length relative to fontsize, and a NaN result warns and gives 0.
		/// Without an element the shift is 0.
		/// </summary>
		public double GetBaselineShift(double fontsize, double dominantBaselineHeight)
		{
			global::Dalronia.Xml.FO.Formatting.Elements.FoElement element = CurrentNode.Element;
			if(element == null)
				return 0;

			IAttributeValue shift = CurrentNode.Element[XslFoSchema.BaselineShiftAttribute];
			// The switch lists default first, but C# picks case labels by value, so Types 1, 2 and
			// 3 never reach the default branch.
			switch(shift.Type)
			{
				default:
				{
					double value = ((LengthValue)shift.ToLength(this, fontsize)).GetPoints();
					if(!Double.IsNaN(value))
						return value;
					else
					{
						Diagnostics.Warnings.Add(new global::Dalronia.Core.Warning(
							"Invalid baseline-shift value.",
							"FO",
							ErrorLocation.Create(element)));
						return 0;
					}
				}
				case 1:
					return 0;
				// The metric used depends on BlockProgression.IsHorizontal: StemV when horizontal
				// and XHeight otherwise, each scaled by dominantBaselineHeight.
				case 2:
				{
					global::Dalronia.Drawing.Fonts.IFont font = element.Font2;
					if(font != null)
					{
						if(CurrentNode.BlockProgression.IsHorizontal)
							return -dominantBaselineHeight *
								font.Metrics.GetStemV();
						else
							return -dominantBaselineHeight *
								font.Metrics.GetXHeight();
					}
					else
						return -fontsize * 0.3;
				}
				// The metric used here is ItalicAngle when horizontal and StemH otherwise, each
				// scaled by dominantBaselineHeight.
				case 3:
				{
					global::Dalronia.Drawing.Fonts.IFont font = element.Font2;
					if(font != null)
					{
						if(CurrentNode.BlockProgression.IsHorizontal)
							return dominantBaselineHeight *
								font.Metrics.GetItalicAngle();
						else
							return dominantBaselineHeight *
								font.Metrics.GetStemH();
					}
					else
						return fontsize * 0.7;
				}
			}
		}

		/// <summary>
		/// Builds the ScaledLength for the area's text from the dominant-baseline attribute, and
		/// adds a baseline distance to addScale, which callers can accumulate across calls. Areas
		/// that are not FormattingObjects, or that have no element, get the incoming font back
		/// unchanged and leave addScale untouched.
		/// </summary>
		public global::Dalronia.Xml.FO.Borders.ScaledLength
			ApplyGlyphOrientation(global::Dalronia.Xml.FO.Borders.ScaledLength font, ref double addScale)
		{
			FormattingObject current = CurrentNode as FormattingObject;
			global::Dalronia.Xml.FO.Formatting.Elements.FoElement element = CurrentNode.Element;
			if(element == null || current == null)
				return font;

			// The same attribute drives two things: a MetricKey used for the addScale distance,
			// and the Type used by the switch below.
			IAttributeValue orientation = element[XslFoSchema.DominantBaselineAttribute];
			global::Dalronia.Drawing.Fonts.MetricKey style =
				global::Dalronia.Xml.FO.Attributes.AlignmentParser.ToVerticalAlignment(orientation);
			// The distance is added only when the key is not None and the element has a Font2.
			// Otherwise addScale keeps its incoming value.
			if(style != global::Dalronia.Drawing.Fonts.MetricKey.None)
			{
				global::Dalronia.Drawing.Fonts.IFont fret =
					element.Font2;
				if(fret != null)
					addScale +=
						fret.Metrics.GetDistance(style,
							global::Dalronia.Core.BaselineMode.Latin,
							this.CurrentNode.BlockProgression.IsVertical);
			}
			// Types 1, 18 and 19 are handled explicitly, and every other Type builds a new
			// ScaledLength from the text's glyph direction.
			switch(orientation.Type)
			{
				default:
				{
					global::Dalronia.Xml.FO.Borders.TextDirection direction =
						default(global::Dalronia.Xml.FO.Borders.TextDirection);
					// Set when at least one shaped glyph in the range exists. The loop does not
					// stop at the first glyph, so the direction comes from the last glyph that has
					// one.
					bool onlyValidChar = false;
					// When EndIndex is below StartIndex the range is empty, no glyph is seen, and
					// the angle falls back to 0 below.
					if(element.EndIndex >= element.StartIndex)
					{
						for(int i = element.StartIndex; i <= element.EndIndex; i++)
						{
							global::Dalronia.Unicode.TextShaper.Glyph uniData = current.Shaper[i];
							if(uniData.HasGlyph())
							{
								// The angle is BidiLevel times 90; for example, a last glyph at
								// level 1 gives 90 and one at level 2 gives 180.
								direction = new global::Dalronia.Xml.FO.Borders.TextDirection(
									uniData.BidiLevel * 90,
									current.BlockProgression);
								onlyValidChar = true;
							}
						}
					}
					if(!onlyValidChar)
					{
						direction = new global::Dalronia.Xml.FO.Borders.TextDirection(
							0, current.BlockProgression);
					}

					global::Dalronia.Drawing.Fonts.IFontMetrics style2 = null;
					// Prefers the metrics of current.Font2 and falls back to the metrics carried
					// by the incoming font.
					if(current.Font == null)
					{
						style2 = font.Source;
					}
					else
					{
						style2 = current.Font.Metrics;
					}

					return new global::Dalronia.Xml.FO.Borders.ScaledLength(direction, style2, style, current.FontSize);
				}
				// With Type 1, a new ScaledLength is built only if addScale was changed to a
				// nonzero value, either here or by an earlier call.
				case 1:
					if(addScale != 0)
						return new global::Dalronia.Xml.FO.Borders.ScaledLength(font, current.FontSize);
					return font;
				// Type 18 returns the font untouched even when addScale is nonzero.
				case 18:
					return font;
				// Type 19 always rescales to the current font size.
				case 19:
					return new global::Dalronia.Xml.FO.Borders.ScaledLength(font, current.FontSize);
			}
		}

		/// <summary>
		/// The Type code of DisplayAlignAttribute. Areas without an element ask Parent.Properties,
		/// which applies the same test, so the value comes from the nearest ancestor that has an
		/// element. Several getters below inherit the same way.
		/// </summary>
		public int PositionType
		{
			get
			{
				return (CurrentNode.Element == null) ?
					CurrentNode.Parent.Properties.PositionType :
					CurrentNode.Element[XslFoSchema.DisplayAlignAttribute].Type;
			}
		}

		/// <summary>
		/// The Type code of RelativeAlignAttribute, inherited through the parent chain when there
		/// is no element.
		/// </summary>
		public int DisplayAlign
		{
			get
			{
				return (CurrentNode.Element == null) ?
					CurrentNode.Parent.Properties.DisplayAlign :
					CurrentNode.Element[XslFoSchema.RelativeAlignAttribute].Type;
			}
		}

		/// <summary>
		/// Builds the min/opt/max triple for the block-progression dimension. The basis is the
		/// Height property for horizontal block progression and Width otherwise. A component whose
		/// attribute has Type 1, or which resolves to NaN, uses the basis; NaN also adds a warning.
		/// Lengths are resolved relative to BlockProgressionDimOfParentBlock.
		/// </summary>
		public global::Dalronia.Xml.FO.Borders.LengthSpec BlockProgressionDimension
		{
			get	
			{
				global::Dalronia.Xml.FO.Formatting.Elements.FoElement element = CurrentNode.Element;
				// The basis may itself be NaN, for example when the Height attribute's Type is 1,
				// so NaN components are possible and the clamping below handles them.
				double height = CurrentNode.BlockProgression.IsHorizontal ? Height : Width;
				if(element != null)
				{
					double min, opt, max;
					IAttributeValue attribute = element[XslFoSchema.BlockProgressionDimensionMinimumAttribute];
					if(attribute.Type == 1)
					{
						min = height;
					}
					else
					{
						min = ((LengthValue)attribute.ToLength(this,
							BlockProgressionDimOfParentBlock)).GetPoints();
						if(Double.IsNaN(min))
						{
							Diagnostics.Warnings.Add(new global::Dalronia.Core.Warning(
								"Invalid block-progression-dimension.minimum value.",
								"FO",
								ErrorLocation.Create(element)));
							min = height;
						}
					}
					attribute = element[XslFoSchema.BlockProgressionDimensionOptimumAttribute];
					if(attribute.Type == 1)
					{
						opt = height;
					}
					else
					{
						opt = ((LengthValue)attribute.ToLength(this,
							BlockProgressionDimOfParentBlock)).GetPoints();
						if(Double.IsNaN(opt))
						{
							Diagnostics.Warnings.Add(new global::Dalronia.Core.Warning(
								"Invalid block-progression-dimension.optimum value.",
								"FO",
								ErrorLocation.Create(element)));
							opt = height;
						}
					}
					attribute = element[XslFoSchema.BlockProgressionDimensionMaximumAttribute];
					if(attribute.Type == 1)
					{
						max = height;
					}
					else
					{
						max = ((LengthValue)attribute.ToLength(this,
							BlockProgressionDimOfParentBlock)).GetPoints();
						if(Double.IsNaN(max))
						{
							Diagnostics.Warnings.Add(new global::Dalronia.Core.Warning(
								"Invalid block-progression-dimension.maximum value.",
								"FO",
								ErrorLocation.Create(element)));
							max = height;
						}
					}

					// [optimum, min, max].
					if(!Double.IsNaN(max))
					{
						if(Double.IsNaN(opt) || opt > max)
							opt = max;
					}

					if(!Double.IsNaN(opt))
					{
						if(Double.IsNaN(min) || min > opt)
							min = opt;
					}

					if(!Double.IsNaN(min))
					{
						if(Double.IsNaN(opt) || opt < min)
							opt = min;
					}

					if(!Double.IsNaN(opt))
					{
						if(Double.IsNaN(max) || max < opt)
							max = opt;
					}

					// The four clamps make the triple ordered. For example, min 50, opt 30 and max
					// 20 become 20, 20, 20. Min 10 with NaN opt and max becomes 10, 10, 10. When
					// all three are NaN, they stay NaN.
					return new global::Dalronia.Xml.FO.Borders.LengthSpec(
						min, opt, max);
				}

				// An area without an element gets an all-NaN triple and does not inherit from its
				// parent.
				return new global::Dalronia.Xml.FO.Borders.LengthSpec(
					Double.NaN, Double.NaN, Double.NaN);
			}
		}

		/// <summary>
		/// Same scheme as BlockProgressionDimension with the axes swapped. The basis is Width when
		/// horizontal and Height otherwise, and lengths are resolved relative to
		/// InlineProgressionDimOfParentBlock.
		/// </summary>
		public global::Dalronia.Xml.FO.Borders.LengthSpec InlineProgressionDimension
		{
			get
			{
				global::Dalronia.Xml.FO.Formatting.Elements.FoElement element = CurrentNode.Element;
				double width = CurrentNode.BlockProgression.IsHorizontal ? Width : Height;
				if(element != null)
				{
					double min, opt, max;
					IAttributeValue attribute = element[XslFoSchema.InlineProgressionDimensionMinimumAttribute];

					if(attribute.Type == 1)
					{
						min = width;
					}
					else
					{
						min = ((LengthValue)attribute.ToLength(
							this, InlineProgressionDimOfParentBlock)).GetPoints();
						if(Double.IsNaN(min))
						{
							Diagnostics.Warnings.Add(new global::Dalronia.Core.Warning(
								"Invalid inline-progression-dimension.minimum value.",
								"FO",
								ErrorLocation.Create(element)));
							min = width;
						}
					}
					attribute = element[XslFoSchema.InlineProgressionDimensionOptimumAttribute];
					if(attribute.Type == 1)
					{
						opt = width;
					}
					else
					{
						opt = ((LengthValue)attribute.ToLength(
							this, InlineProgressionDimOfParentBlock)).GetPoints();
						if(Double.IsNaN(opt))
						{
							Diagnostics.Warnings.Add(new global::Dalronia.Core.Warning(
								"Invalid inline-progression-dimension.optimum value.",
								"FO",
								ErrorLocation.Create(element)));
							opt = width;
						}
					}
					attribute = element[XslFoSchema.InlineProgressionDimensionMaximumAttribute];
					if(attribute.Type == 1)
					{
						max = width;
					}
					else
					{
						max = ((LengthValue)attribute.ToLength(
							this, InlineProgressionDimOfParentBlock)).GetPoints();
						if(Double.IsNaN(max))
						{
							Diagnostics.Warnings.Add(new global::Dalronia.Core.Warning(
								"Invalid inline-progression-dimension.maximum value.",
								"FO",
								ErrorLocation.Create(element)));
							max = width;
						}
					}

					// [optimum, min, max].
					if(!Double.IsNaN(max))
					{
						if(Double.IsNaN(opt) || opt > max)
							opt = max;
					}

					if(!Double.IsNaN(opt))
					{
						if(Double.IsNaN(min) || min > opt)
							min = opt;
					}

					if(!Double.IsNaN(min))
					{
						if(Double.IsNaN(opt) || opt < min)
							opt = min;
					}

					if(!Double.IsNaN(opt))
					{
						if(Double.IsNaN(max) || max < opt)
							max = opt;
					}

					return new global::Dalronia.Xml.FO.Borders.LengthSpec(
						min, opt, max);
				}

				return new global::Dalronia.Xml.FO.Borders.LengthSpec(
					Double.NaN, Double.NaN, Double.NaN);
			}
		}

		/// <summary>
		/// Turns ResolveInlineProgressionDimension into points. A percentage fraction is applied to
		/// the parent block width minus the start and end padding of the area's grid. For example,
		/// 50% with a parent width of 400 and padding of 10 and 10 gives 0.5 × 380 = 190.
		/// </summary>
		public double InlineProgressionLength
		{
			get
			{
				bool isPercent = false;
				double ip = ResolveInlineProgressionDimension(ref isPercent);
				if(isPercent)
				{
					// The percent path reads Grid from CurrentNode cast to TableLayout, so it
					// requires CurrentNode to be one.
					global::Dalronia.Xml.FO.IndexRanges.TableLayout blockArea =
						CurrentNode as global::Dalronia.Xml.FO.IndexRanges.TableLayout;
					double index = blockArea.Grid.Padding.Start.Length +
						blockArea.Grid.Padding.End.Length;

					return ip * (GetParentBlockWidth(CurrentNode, Configuration) - index);
				}
				else
					return ip;
			}
		}

		/// <summary>
		/// Returns the inline-progression optimum and reports through isPercent whether it is a
		/// fraction. Percent values are returned as raw/100, and everything else in points. The
		/// width or height attribute (chosen by orientation) supplies the default for each
		/// component. For example, width 60% with all three inline-progression components of Type 1
		/// gives 0.6 with isPercent true.
		/// </summary>
		public double ResolveInlineProgressionDimension(ref bool isPercent)
		{
			global::Dalronia.Xml.FO.Formatting.Elements.FoElement element = CurrentNode.Element;
			IAttributeValue attr = (element == null) ? null :
				CurrentNode.BlockProgression.IsHorizontal ? element[XslFoSchema.Width] : element[XslFoSchema.Height];
			double optimum = Double.NaN;
			bool isHeight = false;
			// The base value is taken only from a LengthValue whose Type is not 1. A percent keeps
			// its raw number, and any other unit uses the resolved Width or Height property
			// instead.
			if(attr != null && attr.Type != 1 && attr is LengthValue)
			{
				LengthValue height = (LengthValue)attr;
				isHeight = (height.Unit == LengthValue.LengthUnit.Percent);
				if(isHeight)
					optimum = height.Value;
				else
					optimum = CurrentNode.BlockProgression.IsHorizontal ? this.Width : this.Height;
			}
			if(element != null)
			{
				double min, opt, max;
				bool minIsPercent, optIsPercent, maxIsPercent;
				IAttributeValue attribute = element[XslFoSchema.InlineProgressionDimensionMinimumAttribute];
				// A component whose attribute has Type 1 or is not a LengthValue takes the base
				// value together with the base's percent flag.
				if(attribute.Type == 1 ||
					!(attribute is LengthValue))
				{
					min = optimum;
					minIsPercent = isHeight;
				}
				else
				{
					LengthValue minVal = ((LengthValue)attribute);
					minIsPercent = (minVal.Unit == LengthValue.LengthUnit.Percent);
					if(minIsPercent)
						min = minVal.Value;
					else
					{
						min = ((LengthValue)attribute.ToLength(this,
							InlineProgressionDimOfParentBlock)).GetPoints();
						if(Double.IsNaN(min))
						{
							Diagnostics.Warnings.Add(new global::Dalronia.Core.Warning(
								"Invalid inline-progression-dimension.minimum value.",
								"FO",
								ErrorLocation.Create(element)));
							min = optimum;
							minIsPercent = isHeight;
						}
					}
				}
				attribute = element[XslFoSchema.InlineProgressionDimensionOptimumAttribute];
				if(attribute.Type == 1 ||
					!(attribute is LengthValue))
				{
					opt = optimum;
					optIsPercent = isHeight;
				}
				else
				{
					LengthValue optVal = ((LengthValue)attribute);
					optIsPercent = (optVal.Unit == LengthValue.LengthUnit.Percent);
					if(optIsPercent)
						opt = optVal.Value;
					else
					{
						opt = ((LengthValue)attribute.ToLength(
							this, InlineProgressionDimOfParentBlock)).GetPoints();
						if(Double.IsNaN(opt))
						{
							Diagnostics.Warnings.Add(new global::Dalronia.Core.Warning(
								"Invalid inline-progression-dimension.optimum value.",
								"FO",
								ErrorLocation.Create(element)));
							opt = optimum;
							optIsPercent = isHeight;
						}
					}
				}
				attribute = element[XslFoSchema.InlineProgressionDimensionMaximumAttribute];
				if(attribute.Type == 1 ||
					!(attribute is LengthValue))
				{
					max = optimum;
					maxIsPercent = isHeight;
				}
				else
				{
					LengthValue maxVal = ((LengthValue)attribute);
					maxIsPercent = (maxVal.Unit == LengthValue.LengthUnit.Percent);
					if(maxIsPercent)
						max = maxVal.Value;
					else
					{
						max = ((LengthValue)attribute.ToLength(
							this, InlineProgressionDimOfParentBlock)).GetPoints();
						if(Double.IsNaN(max))
						{
							Diagnostics.Warnings.Add(new global::Dalronia.Core.Warning(
								"Invalid inline-progression-dimension.maximum value.",
								"FO",
								ErrorLocation.Create(element)));
							max = optimum;
							maxIsPercent = isHeight;
						}
					}
				}

				// [optimum, min, max].
				if(!Double.IsNaN(max))
				{
					// Each clamp copies the percent flag along with the value, so the flag
					// returned in isPercent always belongs to the number that ended up in opt.
					if(Double.IsNaN(opt) || opt > max)
					{
						opt = max;
						optIsPercent = maxIsPercent;
					}
				}

				if(!Double.IsNaN(opt))
				{
					if(Double.IsNaN(min) || min > opt)
					{
						min = opt;
						minIsPercent = optIsPercent;
					}
				}

				if(!Double.IsNaN(min))
				{
					if(Double.IsNaN(opt) || opt < min)
					{
						opt = min;
						optIsPercent = minIsPercent;
					}
				}

				if(!Double.IsNaN(opt))
				{
					if(Double.IsNaN(max) || max < opt)
					{
						max = opt;
						maxIsPercent = optIsPercent;
					}
				}

				// The percent division is applied only at the end, so the clamps above work on the
				// raw percent numbers.
				isPercent = optIsPercent;
				if(isPercent)
					opt /= 100d;

				return opt;
			}
			// This is reached only without an element. Then attr is null, so the result is NaN
			// with isPercent false.
			isPercent = isHeight;
			if(isPercent)
				optimum /= 100d;
			return optimum;
		}

		/// <summary>
		/// The height attribute in points, resolved relative to HeightOfParentBlock. Type 1 gives
		/// NaN without a warning. An unresolvable value warns and is still returned as NaN. An area
		/// without an element also gives NaN and does not inherit.
		/// </summary>
		public double Height
		{
			get
			{
				if(CurrentNode.Element != null)
				{
					IAttributeValue attribute = CurrentNode.Element[
						XslFoSchema.Height];
					if(attribute.Type == 1)
						return Double.NaN;

					double value = ((LengthValue)attribute.ToLength(this, HeightOfParentBlock)).GetPoints();
					if(Double.IsNaN(value))
					{
						Diagnostics.Warnings.Add(new global::Dalronia.Core.Warning(
							"Invalid height value.",
							"FO",
							ErrorLocation.Create(CurrentNode.Element)));
					}

					return value;
				}
				else
					return Double.NaN;
			}
		}

		/// <summary>
		/// Same as Height for the width attribute, resolved relative to WidthOfParentBlock.
		/// </summary>
		public double Width
		{
			get
			{
				if(CurrentNode.Element != null)
				{
					IAttributeValue attribute = CurrentNode.Element[
						XslFoSchema.Width];
					if(attribute.Type == 1)
						return Double.NaN;

					double value = ((LengthValue)attribute.ToLength(this, WidthOfParentBlock)).GetPoints();
					if(Double.IsNaN(value))
					{
						Diagnostics.Warnings.Add(new global::Dalronia.Core.Warning(
							"Invalid width value.",
							"FO",
							ErrorLocation.Create(CurrentNode.Element)));
					}

					return value;
				}
				else
					return Double.NaN;
			}
		}

		/// <summary>
		/// Has no Type 1 shortcut: the attribute is always resolved relative to
		/// InlineProgressionDimOfParentBlock. NaN warns and gives 0, and an area without an element
		/// inherits from its parent.
		/// </summary>
		public double LastLineEndIndent
		{
			get
			{
				if(CurrentNode.Element != null)
				{
					IAttributeValue attribute = CurrentNode.Element[XslFoSchema.LastLineEndIndentAttribute];
					double value = ((LengthValue)attribute.ToLength(this, InlineProgressionDimOfParentBlock)).GetPoints();
					if(Double.IsNaN(value))
					{
						Diagnostics.Warnings.Add(new global::Dalronia.Core.Warning(
							"Invalid last-line-end-indent value.",
							"FO",
							ErrorLocation.Create(CurrentNode.Element)));
						return 0d;
					}

					return value;
				}
				else
					return CurrentNode.Parent.Properties.LastLineEndIndent;
			}
		}

		/// <summary>
		/// Builds the line-height FuzzyNumber. The default for each component is NormalLineHeight ×
		/// FontSize; for example, 1.2 at 12 pt gives 14.4. A unitless value is a factor of the font
		/// size, so 1.5 at 12 pt gives 18. Point values are used as they are, and any other unit
		/// warns and falls back to the default.
		/// </summary>
		public virtual global::Dalronia.Core.FuzzyNumber
			LineHeight
		{
			get
			{
				global::Dalronia.Xml.FO.Formatting.Elements.FoElement element = CurrentNode.Element;
				double sp = Configuration.NormalLineHeight * CurrentNode.FontSize;
				if(element != null)
				{
					IAttributeValue attrObj = element[
						XslFoSchema.LineHeightMinimumAttribute];

					double min;
					{
						if(attrObj.Type == 1)
						{
							min = sp;
						}
						else
						{
							LengthValue length = (LengthValue)attrObj.ToLength(
								this,
								CurrentNode.FontSize);
							switch(length.Unit)
							{
								case LengthValue.LengthUnit.None:
									min = length.Value * CurrentNode.FontSize;
									break;
								case LengthValue.LengthUnit.Point:
									min = length.Value;
									break;
								default:
									min = Double.NaN;
									break;
							}

							if(Double.IsNaN(min))
							{
								Diagnostics.Warnings.Add(new global::Dalronia.Core.Warning(
									"Invalid line-height.minimum value.",
									"FO",
									ErrorLocation.Create(element)));
								min = sp;
							}
						}
					}

					attrObj = element[XslFoSchema.LineHeightOptimumAttribute];
					double opt;
					{
						if(attrObj.Type == 1)
						{
							opt = sp;
						}
						else
						{
							LengthValue length = (LengthValue)attrObj.ToLength(
								this,
								CurrentNode.FontSize);
							switch(length.Unit)
							{
								case LengthValue.LengthUnit.None:
									opt = length.Value * CurrentNode.FontSize;
									break;
								case LengthValue.LengthUnit.Point:
									opt = length.Value;
									break;
								default:
									opt = Double.NaN;
									break;
							}

							if(Double.IsNaN(opt))
							{
								Diagnostics.Warnings.Add(new global::Dalronia.Core.Warning(
									"Invalid line-height.optimum value.",
									"FO",
									ErrorLocation.Create(element)));
								opt = sp;
							}
						}
					}

					attrObj = element[XslFoSchema.LineHeightMaximumAttribute];
					double max;
					{
						if(attrObj.Type == 1)
						{
							max = sp;
						}
						else
						{
							LengthValue length = (LengthValue)attrObj.ToLength(
								this,
								CurrentNode.FontSize);
							switch(length.Unit)
							{
								case LengthValue.LengthUnit.None:
									max = length.Value * CurrentNode.FontSize;
									break;
								case LengthValue.LengthUnit.Point:
									max = length.Value;
									break;
								default:
									max = Double.NaN;
									break;
							}

							if(Double.IsNaN(max))
							{
								Diagnostics.Warnings.Add(new global::Dalronia.Core.Warning(
									"Invalid line-height.maximum value.",
									"FO",
									ErrorLocation.Create(element)));
								max = sp;
							}
						}
					}

					attrObj = element[XslFoSchema.LineHeightPrecedenceAttribute];
					double precedence;
					// A precedence of Type 3, or one that does not resolve to a number, becomes
					// Int32.MaxValue. That value survives the later (int) cast exactly.
					if(attrObj.Type == 3)
						precedence = Int32.MaxValue;
					else
					{
						precedence = attrObj.ToLength(this, Double.NaN).ToNumber(this);
						if(Double.IsNaN(precedence))
						{
							Diagnostics.Warnings.Add(new global::Dalronia.Core.Warning(
								"Invalid line-height.precedence value.",
								"FO",
								ErrorLocation.Create(element)));
							precedence = Int32.MaxValue;
						}
					}

					// Conditionality is true unless the attribute's Type is 2.
					bool conditional = (element[XslFoSchema.LineHeightConditionalityAttribute].Type != 2);

					// Unlike the progression dimensions, min, opt and max are passed on without
					// being reordered.
					return global::Dalronia.Core.FuzzyNumber.CreateFilled(
						min, opt, max, (int)precedence, conditional);
				}
				else
					return CurrentNode.Parent.Properties.LineHeight;
			}
		}

		/// <summary>
		/// The Type code of LineHeightShiftAdjustmentAttribute, inherited through the parent chain
		/// when there is no element.
		/// </summary>
		public int Hyphenate
		{
			get
			{
				return (CurrentNode.Element == null) ?
					CurrentNode.Parent.Properties.Hyphenate :
					CurrentNode.Element[XslFoSchema.LineHeightShiftAdjustmentAttribute].Type;
			}
		}

		/// <summary>
		/// The Type code of LineStackingStrategyAttribute, inherited when there is no element.
		/// </summary>
		public int WhiteSpaceCollapse
		{
			get
			{
				return (CurrentNode.Element == null) ?
					CurrentNode.Parent.Properties.WhiteSpaceCollapse :
					CurrentNode.Element[XslFoSchema.LineStackingStrategyAttribute].Type;
			}
		}

		/// <summary>
		/// The Type code of the TextAlign attribute, inherited when there is no element.
		/// </summary>
		public int TextAlign
		{
			get
			{
				return (CurrentNode.Element == null) ?
					CurrentNode.Parent.Properties.TextAlign :
					CurrentNode.Element[XslFoSchema.TextAlign].Type;
			}
		}

		/// <summary>
		/// The Type code of TextAlignLastAttribute, inherited when there is no element.
		/// </summary>
		public int WhiteSpaceTreatment
		{
			get
			{
				return (CurrentNode.Element == null) ?
					CurrentNode.Parent.Properties.WhiteSpaceTreatment :
					CurrentNode.Element[XslFoSchema.TextAlignLastAttribute].Type;
			}
		}

		/// <summary>
		/// Resolved relative to WidthOfParentBlock. NaN warns and gives 0, and an area without an
		/// element inherits from its parent.
		/// </summary>
		public double TextIndent
		{
			get
			{
				if(CurrentNode.Element != null)
				{
					IAttributeValue attribute = CurrentNode.Element[XslFoSchema.TextIndentAttribute];
					double indent =
						((LengthValue)attribute.ToLength(this, WidthOfParentBlock)).GetPoints();
					if(Double.IsNaN(indent))
					{
						Diagnostics.Warnings.Add(new global::Dalronia.Core.Warning(
							"Invalid text-indent value.",
							"FO",
							ErrorLocation.Create(CurrentNode.Element)));
						return 0d;
					}
					return indent;
				}
				return CurrentNode.Parent.Properties.TextIndent;
			}
		}

		/// <summary>
		/// The Type code of WrapOptionAttribute, inherited when there is no element.
		/// </summary>
		public int BreakBefore
		{
			get
			{
				return (CurrentNode.Element == null) ?
					CurrentNode.Parent.Properties.BreakBefore :
					CurrentNode.Element[XslFoSchema.WrapOptionAttribute].Type;
			}
		}

		/// <summary>
		/// Builds letter spacing from the min, opt and max components. Each resolved value is
		/// halved, so an optimum of 4 pt becomes 2. Components of Type 1 or invalid components
		/// become 0, and invalid ones warn. Precedence and conditionality follow the same rules as
		/// LineHeight. A null letter-spacing attribute, or one of Type 1, gives the shared
		/// DefaultLetterSpacing, and an area without an element inherits from its parent.
		/// </summary>
		public global::Dalronia.Core.FuzzyNumber
			LetterSpacing
		{
			get
			{
				global::Dalronia.Xml.FO.Formatting.Elements.FoElement element = CurrentNode.Element;
				if(element != null)
				{
					IAttributeValue attr = element[XslFoSchema.LetterSpacingAttribute];
					if(attr != null && attr.Type != 1)
					{
						attr = element[XslFoSchema.LetterSpacingMinimumAttribute];
						double min;
						if(attr.Type == 1)
						{
							min = 0;
						}
						else
						{
							// The halving applies to min, opt and max alike, and is applied before
							// the NaN test, which is unaffected by it.
							min = ((LengthValue)attr.ToLength(
								this,
								Double.NaN)).GetPoints() / 2d;
							if(Double.IsNaN(min))
							{
								Diagnostics.Warnings.Add(new global::Dalronia.Core.Warning(
									"Invalid letter-spacing.minimum value.",
									"FO",
									ErrorLocation.Create(element)));
								min = 0;
							}
						}

						attr = element[XslFoSchema.LetterSpacingOptimumAttribute];
						double opt;
						if(attr.Type == 1)
						{
							opt = 0;
						}
						else
						{
							opt = ((LengthValue)attr.ToLength(
								this,
								Double.NaN)).GetPoints() / 2d;
							if(Double.IsNaN(opt))
							{
								Diagnostics.Warnings.Add(new global::Dalronia.Core.Warning(
									"Invalid letter-spacing.optimum value.",
									"FO",
									ErrorLocation.Create(element)));
								opt = 0;
							}
						}

						attr = element[XslFoSchema.LetterSpacingMaximumAttribute];
						double max;
						if(attr.Type == 1)
						{
							max = 0;
						}
						else
						{
							max = ((LengthValue)attr.ToLength(
								this,
								Double.NaN)).GetPoints() / 2d;
							if(Double.IsNaN(max))
							{
								Diagnostics.Warnings.Add(new global::Dalronia.Core.Warning(
									"Invalid letter-spacing.maximum value.",
									"FO",
									ErrorLocation.Create(element)));
								max = 0;
							}
						}

						attr = element[XslFoSchema.LetterSpacingPrecedenceAttribute];
						double precedence;
						if(attr.Type == 3)
						{
							precedence = Int32.MaxValue;
						}
						else
						{
							precedence = attr.ToLength(
								this,
								Double.NaN).ToNumber(this);
							if(Double.IsNaN(precedence))
							{
								Diagnostics.Warnings.Add(new global::Dalronia.Core.Warning(
									"Invalid letter-spacing.precedence value.",
									"FO",
									ErrorLocation.Create(element)));
								precedence = Int32.MaxValue;
							}
						}
						bool conditional = (element[XslFoSchema.LetterSpacingConditionalityAttribute].Type != 2);

						return global::Dalronia.Core.FuzzyNumber.CreateFilled(
							min, opt, max, (int)precedence, conditional);
					}
					else
						return DefaultLetterSpacing;
				}
				else
					return CurrentNode.Parent.Properties.LetterSpacing;
			}
		}

		/// <summary>
		/// Builds word spacing. The min and opt defaults are normalSpacing, and the max default is
		/// the inline reference dimension from GetReferenceDimension. Components are not halved,
		/// unlike letter spacing. For example, with normalSpacing 3 and a reference dimension of
		/// 300, an unset attribute gives 3, 3, 300 with precedence Int32.MaxValue. An area without
		/// an element defers to the parent's GetWordSpacing with the same normalSpacing.
		/// </summary>
		public global::Dalronia.Core.FuzzyNumber
			GetWordSpacing(double normalSpacing)
		{
			global::Dalronia.Xml.FO.Formatting.Elements.FoElement element = CurrentNode.Element;
			if(element != null)
			{
				IAttributeValue attr = element[XslFoSchema.WordSpacingAttribute];
				if(attr != null && attr.Type != 1)
				{
					attr = element[XslFoSchema.WordSpacingMinimumAttribute];
					double min;
					if(attr.Type == 1)
					{
						min = normalSpacing;
					}
					else
					{
						min = ((LengthValue)attr.ToLength(
							this,
							Double.NaN)).GetPoints();
						if(Double.IsNaN(min))
						{
							Diagnostics.Warnings.Add(new global::Dalronia.Core.Warning(
								"Invalid word-spacing.minimum value.",
								"FO",
								ErrorLocation.Create(element)));
							min = normalSpacing;
						}
					}

					attr = element[XslFoSchema.WordSpacingOptimumAttribute];
					double opt;
					if(attr.Type == 1)
					{
						opt = normalSpacing;
					}
					else
					{
						opt = ((LengthValue)attr.ToLength(
							this,
							Double.NaN)).GetPoints();
						if(Double.IsNaN(opt))
						{
							Diagnostics.Warnings.Add(new global::Dalronia.Core.Warning(
								"Invalid word-spacing.optimum value.",
								"FO",
								ErrorLocation.Create(element)));
							opt = normalSpacing;
						}
					}

					attr = element[XslFoSchema.WordSpacingMaximumAttribute];
					double max;
					if(attr.Type == 1)
					{
						max = GetReferenceDimension(CurrentNode, Configuration);
					}
					else
					{
						max = ((LengthValue)attr.ToLength(
							this,
							Double.NaN)).GetPoints();
						if(Double.IsNaN(max))
						{
							Diagnostics.Warnings.Add(new global::Dalronia.Core.Warning(
								"Invalid word-spacing.maximum value.",
								"FO",
								ErrorLocation.Create(element)));
							max = GetReferenceDimension(CurrentNode, Configuration);
						}
					}

					attr = element[XslFoSchema.WordSpacingPrecedenceAttribute];
					double precedence;
					if(attr.Type == 3)
					{
						precedence = Int32.MaxValue;
					}
					else
					{
						precedence = attr.ToLength(
							this,
							Double.NaN).ToNumber(this);
						if(Double.IsNaN(precedence))
						{
							Diagnostics.Warnings.Add(new global::Dalronia.Core.Warning(
								"Invalid word-spacing.precedence value.",
								"FO",
								ErrorLocation.Create(element)));
							precedence = Int32.MaxValue;
						}
					}
					bool conditional = (element[XslFoSchema.WordSpacingConditionalityAttribute].Type != 2);

					return global::Dalronia.Core.FuzzyNumber.CreateFilled(
						min, opt, max, (int)precedence, conditional);
				}
				else
					return global::Dalronia.Core.FuzzyNumber.CreateFilled(
						normalSpacing, normalSpacing, GetReferenceDimension(CurrentNode, renderer.Config),
						Int32.MaxValue, true);
			}
			else
				return CurrentNode.Parent.Properties.GetWordSpacing(normalSpacing);
		}

		/// <summary>
		/// The as-cast makes the result null when the element's color value is not a
		/// ColorAttribute. An area without an element inherits from its parent.
		/// </summary>
		public ColorAttribute Color
		{
			get
			{
				return (CurrentNode.Element == null) ?
					CurrentNode.Parent.Properties.Color :
					CurrentNode.Element[XslFoSchema.Color] as ColorAttribute;
			}
		}

		/// <summary>
		/// An area without an element gets 8 without inheriting. Otherwise the code depends on
		/// BlockProgression and on whether the current page is odd, so the same element can resolve
		/// differently on facing pages.
		/// </summary>
		public int Clear
		{
			get
			{
				return (CurrentNode.Element == null) ?
					8 :
					global::Dalronia.Xml.FO.Attributes.ConditionalityParser.ResolveConditionalityCode(CurrentNode.Element[XslFoSchema.Clear],
						CurrentNode.BlockProgression,
						renderer.IsOddPage);
			}
		}

		/// <summary>
		/// Follows the same pattern as Clear, including the 8 for areas without an element, but
		/// goes through SideAttribute.ResolveKind.
		/// </summary>
		public int Float
		{
			get
			{
				return (CurrentNode.Element == null) ?
					8 :
					global::Dalronia.Xml.FO.Attributes.SideAttribute.ResolveKind(CurrentNode.Element[XslFoSchema.FloatAttribute],
						CurrentNode.BlockProgression,
						renderer.IsOddPage);
			}
		}

		/// <summary>
		/// The Type code of IntrusionDisplaceAttribute, inherited when there is no element.
		/// </summary>
		public int Overflow
		{
			get
			{
				return (CurrentNode.Element == null) ?
					CurrentNode.Parent.Properties.Overflow :
					CurrentNode.Element[XslFoSchema.IntrusionDisplaceAttribute].Type;
			}
		}

		/// <summary>
		/// The Type code of BreakAfterAttribute. An area without an element gets 1 and does not
		/// inherit.
		/// </summary>
		public int Visibility
		{
			get
			{
				return (CurrentNode.Element == null) ?
					1 :
					CurrentNode.Element[XslFoSchema.BreakAfterAttribute].Type;
			}
		}

		/// <summary>
		/// The Type code of BreakBeforeAttribute. An area without an element gets 1 and does not
		/// inherit.
		/// </summary>
		public int Display
		{
			get
			{
				return (CurrentNode.Element == null) ?
					1 :
					CurrentNode.Element[XslFoSchema.BreakBeforeAttribute].Type;
			}
		}

		/// <summary>
		/// Raises the line, column and page keep strengths in constraints to at least those of this
		/// element's keep-together. Math.Max keeps an earlier stronger value, so calling this on
		/// several areas, in any order, keeps the strongest value for each field. For example, a
		/// Page of 3 and a within-page of 5 give 5, and a within-page of Type 1 leaves the 3.
		/// </summary>
		public void ApplyKeepTogether(ref
			global::Dalronia.Core.FloatBounds constraints
			)
		{
			global::Dalronia.Xml.FO.Formatting.Elements.FoElement element = CurrentNode.Element;
			if(element != null)
			{
				global::Dalronia.Xml.FO.Attributes.ConditionalSpacingSet keep =
					element[XslFoSchema.KeepTogetherAttribute] as global::Dalronia.Xml.FO.Attributes.ConditionalSpacingSet;
				if(keep != null)
				{
					constraints.Line = Math.Max(constraints.Line,
						ResolveKeepStrength(keep.WithinLine,
						"Invalid keep-together.within-line value."));
					constraints.Column = Math.Max(constraints.Column,
						ResolveKeepStrength(keep.WithinColumn,
						"Invalid keep-together.within-column value."));
					constraints.Page = Math.Max(constraints.Page,
						ResolveKeepStrength(keep.WithinPage,
						"Invalid keep-together.within-page value."));
				}

				// NoWrap is only touched on areas where IsFloating is false. It is set exactly when the
				// attribute's type is 11, and is otherwise cleared, not left as it was.
				if(!CurrentNode.IsFloating)
				{
					IAttributeValue breakPage = element[XslFoSchema.WrapOptionAttribute];

					switch(breakPage.Type)
					{
						case 11:
							constraints.NoWrap = true;
							break;
						default:
							constraints.NoWrap = false;
							break;
					}
				}
			}
		}

		/// <summary>
		/// Same merging rule as ApplyKeepTogether, for keep-with-next. It does not touch NoWrap.
		/// </summary>
		public void ApplyKeepWithNext(ref
			global::Dalronia.Core.FloatBounds constraints
			)
		{
			global::Dalronia.Xml.FO.Formatting.Elements.FoElement element = CurrentNode.Element;
			if(element != null)
			{
				global::Dalronia.Xml.FO.Attributes.ConditionalSpacingSet keep =
					element[XslFoSchema.KeepWithNextAttribute] as global::Dalronia.Xml.FO.Attributes.ConditionalSpacingSet;
				if(keep != null)
				{
					constraints.Line = Math.Max(constraints.Line,
						ResolveKeepStrength(keep.WithinLine,
						"Invalid keep-with-next.within-line value."));
					constraints.Column = Math.Max(constraints.Column,
						ResolveKeepStrength(keep.WithinColumn,
						"Invalid keep-with-next.within-column value."));
					constraints.Page = Math.Max(constraints.Page,
						ResolveKeepStrength(keep.WithinPage,
						"Invalid keep-with-next.within-page value."));
				}
			}
		}

		/// <summary>
		/// Converts one keep component to a float strength. Null and Type 1 give negative infinity,
		/// so Math.Max leaves the existing value alone, and Type 2 gives positive infinity. Any
		/// other Type is read as a number. A NaN number warns and then falls through to negative
		/// infinity.
		/// </summary>
		private float ResolveKeepStrength(IAttributeValue attribute,
			string message)
		{
			if(attribute != null)
			{
				switch(attribute.Type)
				{
					default:
						// The value is resolved with a null context rather than this, so only
						// values that need no context can produce a number.
						double value = ((LengthValue)attribute.ToLength(null, Double.NaN)).ToNumber(null);
						if(Double.IsNaN(value))
						{
							Diagnostics.Warnings.Add(new global::Dalronia.Core.Warning(
								message,
								"FO",
								ErrorLocation.Create(CurrentNode.Element)));
						}
						else
							return (float)value;
						break;
					case 2:
						return Single.PositiveInfinity;
					case 1:
						return Single.NegativeInfinity;
				}
			}
			return Single.NegativeInfinity;
		}

		/// <summary>
		/// Same merging rule as ApplyKeepWithNext, for keep-with-previous.
		/// </summary>
		public void ApplyKeepWithPrevious(ref
			global::Dalronia.Core.FloatBounds constraints
			)
		{
			global::Dalronia.Xml.FO.Formatting.Elements.FoElement element = CurrentNode.Element;
			if(element != null)
			{
				global::Dalronia.Xml.FO.Attributes.ConditionalSpacingSet keep =
					element[XslFoSchema.KeepWithPreviousAttribute] as global::Dalronia.Xml.FO.Attributes.ConditionalSpacingSet;
				if(keep != null)
				{
					constraints.Line = Math.Max(constraints.Line,
						ResolveKeepStrength(keep.WithinLine,
						"Invalid keep-with-previous.within-line value."));
					constraints.Column = Math.Max(constraints.Column,
						ResolveKeepStrength(keep.WithinColumn,
						"Invalid keep-with-previous.within-column value."));
					constraints.Page = Math.Max(constraints.Page,
						ResolveKeepStrength(keep.WithinPage,
						"Invalid keep-with-previous.within-page value."));
				}
			}
		}

		/// <summary>
		/// NaN warns and gives 2. Other values are truncated toward zero, so 2.7 becomes 2. An area
		/// without an element inherits from its parent.
		/// </summary>
		public int Orphans
		{
			get
			{
				if(CurrentNode.Element != null)
				{
					IAttributeValue attribute = CurrentNode.Element[XslFoSchema.OrphansAttribute];
					double value = attribute.ToLength(this, Double.NaN).ToNumber(this);
					if(Double.IsNaN(value))
					{
						Diagnostics.Warnings.Add(new global::Dalronia.Core.Warning(
							"Invalid orphans value.",
							"FO",
							ErrorLocation.Create(CurrentNode.Element)));
						return 2;
					}
					return (int)value;
				}
				else
					return CurrentNode.Parent.Properties.Orphans;
			}
		}

		/// <summary>
		/// Same rules as Orphans for the widows attribute, including the fallback of 2.
		/// </summary>
		public int Widows
		{
			get
			{
				if(CurrentNode.Element != null)
				{
					IAttributeValue attribute = CurrentNode.Element[XslFoSchema.WidowsAttribute];
					double value = attribute.ToLength(this, Double.NaN).ToNumber(this);
					if(Double.IsNaN(value))
					{
						Diagnostics.Warnings.Add(new global::Dalronia.Core.Warning(
							"Invalid widows value.",
							"FO",
							ErrorLocation.Create(CurrentNode.Element)));
						return 2;
					}
					return (int)value;
				}
				else
					return CurrentNode.Parent.Properties.Widows;
			}
		}

		/// <summary>
		/// The Type code of OverflowAttribute. An area without an element gets 6 and does not
		/// inherit.
		/// </summary>
		public int Overlap
		{
			get
			{
				return (CurrentNode.Element == null) ?
					6 :
					CurrentNode.Element[XslFoSchema.OverflowAttribute].Type;
			}
		}

		public int ReferenceOrientation
		{
			get
			{
				if(CurrentNode.Element == null)
					return 0;
				double angle = ((LengthValue)CurrentNode.Element[XslFoSchema.ReferenceOrientationAttribute].ToLength(
					this,
					0d)).Value;
				// The cast happens before the modulo. Angles from -360 upward land in 0 to 359;
				// for example, -90 gives 270 and 450 gives 90. Fractions are truncated first.
				return (int)(angle + 360d) % 360;
			}
		}

		public string Id
		{
			get
			{
				// The string form of IndexClassAttribute. Unlike Source and Hint, the fallback is
				// an empty string rather than null.
				return ((CurrentNode.Element != null) && (CurrentNode.Element[XslFoSchema.IndexClassAttribute] != null)) ?
					CurrentNode.Element[XslFoSchema.IndexClassAttribute].ToString() :
					"";
			}
		}

		/// <summary>
		/// The string form of IndexKeyAttribute, or null when the element or the value is missing.
		/// </summary>
		public string Source
		{
			get
			{
				return ((CurrentNode.Element != null) && (CurrentNode.Element[XslFoSchema.IndexKeyAttribute] != null)) ?
					CurrentNode.Element[XslFoSchema.IndexKeyAttribute].ToString() :
					null;
			}
		}

		/// <summary>
		/// The string form of RefIndexKeyAttribute, or null when the element or the value is
		/// missing.
		/// </summary>
		public string Hint
		{
			get
			{
				return ((CurrentNode.Element != null) && (CurrentNode.Element[XslFoSchema.RefIndexKeyAttribute] != null)) ?
					CurrentNode.Element[XslFoSchema.RefIndexKeyAttribute].ToString() :
					null;
			}
		}

		/// <summary>
		/// The Type code of BorderCollapseAttribute. An area without an element gets 1. The two
		/// border-separation getters read their values only when this is 3.
		/// </summary>
		public int BorderCollapse
		{
			get
			{
				return (CurrentNode.Element == null) ?
					1 :
					CurrentNode.Element[XslFoSchema.BorderCollapseAttribute].Type;
			}
		}

		/// <summary>
		/// The Type code of EmptyCellsAttribute, inherited when there is no element.
		/// </summary>
		public int TableLayout
		{
			get
			{
				return (CurrentNode.Element == null) ?
					CurrentNode.Parent.Properties.TableLayout :
					CurrentNode.Element[XslFoSchema.EmptyCellsAttribute].Type;
			}
		}

		/// <summary>
		/// Truncated to an int. NaN warns and gives 1, and an area without an element also gives 1.
		/// </summary>
		public int NumberRowsSpanned
		{
			get
			{
				if(CurrentNode.Element != null)
				{
					double value = 
						CurrentNode.Element[XslFoSchema.NumberRowsSpannedAttribute].ToLength(this,
							Double.NaN).ToNumber(this);
					if(Double.IsNaN(value))
					{
						Diagnostics.Warnings.Add(new global::Dalronia.Core.Warning(
							"Invalid number-rows-spanned value.",
							"FO",
							ErrorLocation.Create(CurrentNode.Element)));
						return 1;
					}
					else
						return (int)value;
				}
				else
					return 1;
			}
		}

		/// <summary>
		/// Is 0 unless the element exists and BorderCollapse is 3. An unresolvable value warns and
		/// also gives 0.
		/// </summary>
		public double BorderSeparationInline
		{
			get
			{
				if(CurrentNode.Element != null && BorderCollapse == 3)
				{
					double value = CurrentNode.Element[XslFoSchema.BorderSeparationInlineProgressionDirectionAttribute].ToLength(this,
						Double.NaN).GetPoints();
					if(Double.IsNaN(value))
					{
						Diagnostics.Warnings.Add(new global::Dalronia.Core.Warning(
							"Invalid border-separation value.",
							"FO",
							ErrorLocation.Create(CurrentNode.Element)));
						return 0d;
					}
					else
						return value;
				}
				else
					return 0d;
			}
		}

		/// <summary>
		/// Resolves ColumnWidthAttribute relative to relativeValue, mapping positive infinity to 0
		/// first. It requires CurrentNode.Element to be non-null.
		/// </summary>
		public double SpaceBefore(double relativeValue)
		{
			if(relativeValue == Double.PositiveInfinity)
				relativeValue = 0;
			double value = CurrentNode.Element[XslFoSchema.ColumnWidthAttribute].ToLength(this,
				relativeValue).GetPoints();
			return value;
		}

		/// <summary>
		/// A percent is returned as a fraction with isPercent true, so 25% gives 0.25. Other
		/// LengthValues go through SpaceBefore(0) and come back in points. A value that is not a
		/// LengthValue gives NaN with isPercent false.
		/// </summary>
		public double ResolveSpaceBeforeLength(ref bool isPercent)
		{
			IAttributeValue attr = CurrentNode.Element[XslFoSchema.ColumnWidthAttribute];
			double val = Double.NaN;
			isPercent = false;
			if(attr is LengthValue)
			{
				LengthValue length = (LengthValue)attr;
				isPercent = (length.Unit == LengthValue.LengthUnit.Percent);
				if(isPercent)
					val = length.Value;
				else
					val = SpaceBefore(0d);
			}

			if(isPercent)
				val /= 100d;

			return val;
		}

		/// <summary>
		/// Same rules as BorderSeparationInline for the block-progression direction.
		/// </summary>
		public double BorderSeparationBlock
		{
			get
			{
				if(CurrentNode.Element != null && BorderCollapse == 3)
				{
					double value = CurrentNode.Element[XslFoSchema.BorderSeparationBlockProgressionDirectionAttribute].ToLength(
						this,
						Double.NaN).GetPoints();
					if(Double.IsNaN(value))
					{
						Diagnostics.Warnings.Add(new global::Dalronia.Core.Warning(
							"Invalid border-separation value.",
							"FO",
							ErrorLocation.Create(CurrentNode.Element)));
						return 0d;
					}
					else
						return value;
				}
				else
					return 0d;
			}
		}

		/// <summary>
		/// Resolves text-altitude relative to the font size. Type 1, an unresolvable value (which
		/// warns) and an area without an element all give the caller's normalValue.
		/// </summary>
		public double ResolveTextAltitude(double normalValue)
		{
			if(CurrentNode.Element != null)
			{
				IAttributeValue attribute = CurrentNode.Element[XslFoSchema.TextAltitudeAttribute];

				if(attribute.Type == 1)
					return normalValue;

				double value = attribute.ToLength(this,
					CurrentNode.FontSize).GetPoints();
				if(Double.IsNaN(value))
				{
					Diagnostics.Warnings.Add(new global::Dalronia.Core.Warning(
						"Invalid text-altitude value.",
						"FO",
						ErrorLocation.Create(CurrentNode.Element)));
					return normalValue;
				}
				else
					return value;
			}
			else
				return normalValue;
		}

		/// <summary>
		/// Same rules as ResolveTextAltitude for text-depth.
		/// </summary>
		public double ResolveTextDepth(double normalValue)
		{
			if(CurrentNode.Element != null)
			{
				IAttributeValue attribute = CurrentNode.Element[XslFoSchema.TextDepthAttribute];

				if(attribute.Type == 1)
					return normalValue;

				double value = attribute.ToLength(this,
					CurrentNode.FontSize).GetPoints();
				if(Double.IsNaN(value))
				{
					Diagnostics.Warnings.Add(new global::Dalronia.Core.Warning(
						"Invalid text-depth value.",
						"FO",
						ErrorLocation.Create(CurrentNode.Element)));
					return normalValue;
				}
				else
					return value;
			}
			else
				return normalValue;
		}

		/// <summary>
		/// The Type code of WritingModeAttribute, inherited when there is no element.
		/// </summary>
		public int ContentDirection
		{
			get
			{
				return (CurrentNode.Element == null) ?
					CurrentNode.Parent.Properties.ContentDirection :
					CurrentNode.Element[XslFoSchema.WritingModeAttribute].Type;
			}
		}

		/// <summary>
		/// The string form of IdAttribute, or null. It does not inherit.
		/// </summary>
		public string ContentType
		{
			get
			{
				return ((CurrentNode.Element != null) && (CurrentNode.Element[XslFoSchema.IdAttribute] != null)) ?
					CurrentNode.Element[XslFoSchema.IdAttribute].ToString() :
					null;
			}
		}

		/// <summary>
		/// The string form of RefIdAttribute, or null. It does not inherit.
		/// </summary>
		public string Lang
		{
			get
			{
				return ((CurrentNode.Element != null) && (CurrentNode.Element[XslFoSchema.RefIdAttribute] != null)) ?
					CurrentNode.Element[XslFoSchema.RefIdAttribute].ToString() :
					null;
			}
		}

		/// <summary>
		/// True when the Type of ScoreSpacesAttribute is 1, inherited when there is no element.
		/// </summary>
		public bool IsFixed
		{
			get
			{
				return (CurrentNode.Element == null) ?
					CurrentNode.Parent.Properties.IsFixed :
					(CurrentNode.Element[XslFoSchema.ScoreSpacesAttribute].Type == 1);
			}
		}

		/// <summary>
		/// The Type code of VisibilityAttribute, inherited when there is no element.
		/// </summary>
		public int Direction
		{
			get
			{
				return (CurrentNode.Element == null) ?
					CurrentNode.Parent.Properties.Direction :
					CurrentNode.Element[XslFoSchema.VisibilityAttribute].Type;
			}
		}

		/// <summary>
		/// Type 1 gives NaN without a warning. A value that does not resolve to a number warns and
		/// is still returned as NaN, so callers must test for NaN either way.
		/// </summary>
		public double ZIndex
		{
			get
			{
				if(CurrentNode.Element != null)
				{
					IAttributeValue attribute = CurrentNode.Element[XslFoSchema.ZIndexAttribute];
					if(attribute.Type == 1)
						return Double.NaN;

					double value = CurrentNode.Element[XslFoSchema.ZIndexAttribute].ToLength(this,
						Double.NaN).ToNumber(this);
					if(Double.IsNaN(value))
					{
						Diagnostics.Warnings.Add(new global::Dalronia.Core.Warning(
							"Invalid z-index value.",
							"FO",
							ErrorLocation.Create(CurrentNode.Element)));
					}
					return value;
				}
				else
					return Double.NaN;
			}
		}

		/// <summary>
		/// Reads an integer from any caller-supplied element, not only CurrentNode.Element. A
		/// missing attribute or a NaN gives defaultValue, and the warning, built from name.Name, is
		/// issued only when warn is true. Other values are truncated.
		/// </summary>
		public int ResolveIntegerProperty(PropertyName name,
			global::Dalronia.Xml.FO.Formatting.Elements.FoElement element, int defaultValue, bool warn)
		{
			IAttributeValue attribute = element[name];
			if(attribute == null)
				return defaultValue;

			double number = attribute.ToLength(this, Double.NaN).ToNumber(this);
			int result = defaultValue;
			if(Double.IsNaN(number))
			{
				if(warn)
				{
					Diagnostics.Warnings.Add(new global::Dalronia.Core.Warning(
						"Invalid " + name.Name + " value.",
						"FO",
						ErrorLocation.Create(element)));
				}
			}
			else
				result = (int)number;

			return result;
		}

		/// <summary>
		/// Every warning in this class goes into this tracker.
		/// </summary>
		public global::Dalronia.Core.ProgressTracker
			Diagnostics
		{
			get
			{
				return renderer.Progress;
			}
		}

		/// <summary>
		/// Runs once before first use, registering five function factories and six dimension
		/// calculators. Each dimension name declared above gets exactly one calculator.
		/// </summary>
		static BlockProperties()
		{
			DimensionCalculators = new Hashtable();
			FunctionFactories = new Hashtable();
			FunctionFactories[FromParent] = new BlockProperties.ResolverFactory(CreateFromParent);
			FunctionFactories[FromPageMasterRegion] = new BlockProperties.ResolverFactory(CreateFromPageMasterRegion);
			FunctionFactories[LabelEnd] = new BlockProperties.ResolverFactory(CreateLabelEnd);
			FunctionFactories[BodyStart] = new BlockProperties.ResolverFactory(CreateBodyStart);
			FunctionFactories[ProportionalColumnWidth] = new BlockProperties.ResolverFactory(CreateProportionalColumnWidth);
			DimensionCalculators[WidthOfParentBlock] = new BlockProperties.DimensionCalculator(GetParentBlockWidth);
			DimensionCalculators[HeightOfParentBlock] = new BlockProperties.DimensionCalculator(GetParentBlockHeight);
			DimensionCalculators[InlineProgressionDimOfParentBlock] = new BlockProperties.DimensionCalculator(GetReferenceDimension);
			DimensionCalculators[BlockProgressionDimOfParentBlock] = new BlockProperties.DimensionCalculator(GetRegionCrossDimension);
			DimensionCalculators[InlineProgressionDimOfRefArea] = new BlockProperties.DimensionCalculator(GetRefAreaDimension);
			DimensionCalculators[InlineProgressionDimOfParentArea] = new BlockProperties.DimensionCalculator(GetParentAreaDimension);
		}
		/// <summary>
		/// Each factory binds the instance method to target, so the created function reads that
		/// target's CurrentNode when it runs.
		/// </summary>
		private static ExpressionFunction CreateProportionalColumnWidth(BlockProperties target)
		{ return new ExpressionFunction(target.ProportionalColumnWidthFunction); }
		private static ExpressionFunction CreateFromParent(BlockProperties target)
		{ return new ExpressionFunction(target.FromParentFunction); }
		private static ExpressionFunction CreateFromPageMasterRegion(BlockProperties target)
		{ return new ExpressionFunction(target.FromPageMasterRegionFunction); }
		private static ExpressionFunction CreateLabelEnd(BlockProperties target)
		{ return new ExpressionFunction(target.LabelEndFunction); }
		private static ExpressionFunction CreateBodyStart(BlockProperties target)
		{ return new ExpressionFunction(target.BodyStartFunction); }
		/// <summary>
		/// Looks up the calculator for the name and runs it on CurrentNode with the renderer
		/// options. Names without a calculator give NaN.
		/// </summary>
		double IContext.GetNumber(PropertyName name)
		{
			BlockProperties.DimensionCalculator calculator =
				DimensionCalculators[name] as DimensionCalculator;

			if(calculator != null)
				return calculator(CurrentNode, renderer.Config);

			return Double.NaN;
		}
		/// <summary>
		/// Walks up to the first area with IsFloating set, summing the ChildCount rotations of the areas it
		/// passes. A total that is a multiple of 180 keeps the width; otherwise the axes swap, e.g.
		/// 90 returns that area's FlowRange.Height.
		/// </summary>
		private static double GetParentBlockWidth(
			IArea current,
			FoOptions config)
		{
			if(current != null)
			{
				// Only ancestors strictly between CurrentNode and the floating area add to the
				// total. The floating area's own ChildCount is not added.
				int value = 0;
				current = current.Parent;
				while(current != null && (!current.IsFloating))
				{
					value += current.ChildCount;
					current = current.Parent;
				}

				if(current != null && current.FlowRange != null)
				{
					if(value % 180 == 0)
						return current.FlowRange.Width;
					else
						return current.FlowRange.Height;
				}
			}
			return Double.NaN;
		}

		/// <summary>
		/// Mirror of GetParentBlockWidth. A total that is a multiple of 180 reads FlowRange.Height,
		/// and any other total reads FlowRange.Width.
		/// </summary>
		private static double GetParentBlockHeight(
			IArea current,
			FoOptions config)
		{
			if(current != null)
			{
				int value = 0;
				current = current.Parent;
				while(current != null && (!current.IsFloating))
				{
					value += current.ChildCount;
					current = current.Parent;
				}

				// This checks ClipRange for null but then reads FlowRange.
				if(current != null && current.ClipRange != null)
				{
					if(value % 180 == 0)
						return current.FlowRange.Height;
					else
						return current.FlowRange.Width;
				}
			}
			return Double.NaN;
		}

		/// <summary>
		/// Finds the nearest floating, non-line ancestor and returns one extent of its ClipRange.
		/// MainExtent is chosen when "total is a multiple of 180" differs from "orientations
		/// differ". For example, total 0 with equal orientations gives MainExtent, total 90 with
		/// equal orientations gives CrossExtent, and total 0 with differing orientations gives
		/// CrossExtent.
		/// </summary>
		public static double GetReferenceDimension(
			IArea current,
			FoOptions config)
		{
			if(current != null)
			{
				// The starting area's orientation is captured before current moves up, so the
				// comparison is between the start and the chosen ancestor.
				global::Dalronia.Core.Orientation printDocument = current.BlockProgression;
				int value = 0;
				current = current.Parent;
				// Line areas are skipped even when IsFloating is set, so the reference is never a
				// LineArea.
				while(current != null && ((!current.IsFloating) ||
					(current is global::Dalronia.Xml.FO.IndexRanges.LineArea)))
				{
					value += current.ChildCount;
					current = current.Parent;
				}

				if(current != null && (!(current is global::Dalronia.Xml.FO.IndexRanges.LineArea)) && current.ClipRange != null)
				{
					if((value % 180 == 0) ^
						(printDocument.IsVertical ^
						current.BlockProgression.IsVertical))
						return current.ClipRange.MainExtent;
					else
						return current.ClipRange.CrossExtent;
				}
			}
			return Double.NaN;
		}

		/// <summary>
		/// Selects the extent by the same rule as GetReferenceDimension, but the stopping area is
		/// the first ancestor with a known MainExtent, whether or not it is floating.
		/// </summary>
		public static double GetParentAreaDimension(
			IArea current,
			FoOptions config)
		{
			if(current != null)
			{
				global::Dalronia.Core.Orientation printDocument = current.BlockProgression;
				int value = 0;
				current = current.Parent;
				// Climbs until it finds an area whose ClipRange.MainExtent is known, so areas that are
				// still unsized are skipped.
				while(current != null && ((current.ClipRange == null) ||
					Double.IsNaN(current.ClipRange.MainExtent)))
				{
					value += current.ChildCount;
					current = current.Parent;
				}

				if(current != null && current.ClipRange != null &&
					!Double.IsNaN(current.ClipRange.MainExtent))
				{
					if((value % 180 == 0) ^
						(printDocument.IsVertical ^
						current.BlockProgression.IsVertical))
						return current.ClipRange.MainExtent;
					else
						return current.ClipRange.CrossExtent;
				}
			}
			return Double.NaN;
		}

		/// <summary>
		/// Same selection rule as GetReferenceDimension, except that a floating LineArea can be the
		/// stopping area here.
		/// </summary>
		private static double GetRefAreaDimension(
			IArea current,
			FoOptions config)
		{
			if(current != null)
			{
				global::Dalronia.Core.Orientation printDocument = current.BlockProgression;
				int value = 0;
				current = current.Parent;
				// The stop condition is IsFloating, the same test used by FindReferenceArea.
				while(current != null && (!current.IsFloating))
				{
					value += current.ChildCount;
					current = current.Parent;
				}

				if(current != null && current.ClipRange != null)
				{
					if((value % 180 == 0) ^
						(printDocument.IsVertical ^
						current.BlockProgression.IsVertical))
						return current.ClipRange.MainExtent;
					else
						return current.ClipRange.CrossExtent;
				}
			}
			return Double.NaN;
		}

		/// <summary>
		/// Walks up in the same way as GetRefAreaDimension but inverts the choice, returning
		/// CrossExtent where the others return MainExtent. It backs
		/// BlockProgressionDimOfParentBlock.
		/// </summary>
		public static double GetRegionCrossDimension(
			IArea current,
			FoOptions config)
		{
			if(current != null)
			{
				global::Dalronia.Core.Orientation printDocument = current.BlockProgression;
				int value = 0;
				current = current.Parent;
				while(current != null && (!current.IsFloating))
				{
					value += current.ChildCount;
					current = current.Parent;
				}

				if(current != null && current.ClipRange != null)
				{
					if((value % 180 == 0) ^
						(printDocument.IsVertical ^
						current.BlockProgression.IsVertical))
						return current.ClipRange.CrossExtent;
					else
						return current.ClipRange.MainExtent;
				}
			}
			return Double.NaN;
		}
		/// <summary>
		/// DefaultLengthContext is asked first, so any function it knows takes precedence over the
		/// five registered here. A registered factory creates a new delegate bound to this on every
		/// call, and unknown names give null.
		/// </summary>
		ExpressionFunction IContext.GetFunction(PropertyName name)
		{
			ExpressionFunction value =
				DefaultLengthContext.GetFunction(name);
			if(value != null)
				return value;
			else
			{
				BlockProperties.ResolverFactory factory =
					FunctionFactories[name] as ResolverFactory;

				if(factory != null)
					return factory(this);
				else
					return null;
			}
		}
		/// <summary>
		/// Delegates to DefaultLengthContext and does not consult CurrentNode. Being virtual, it
		/// can be overridden by a derived class.
		/// </summary>
		public virtual IAttributeValue
			FindAttribute(ImageMarker name)
		{ return DefaultLengthContext.ResolveAttribute(name); }
		/// <summary>
		/// Em lengths are multiplied by the area's FontSize; for example, 1.5 em at 12 pt gives 18
		/// pt. All other units go to DefaultLengthContext.ToPoints.
		/// </summary>
		LengthValue IContext.Resolve(ref LengthValue value)
		{
			if(value.Unit == LengthValue.LengthUnit.Em)
				return new LengthValue(value.Value * CurrentNode.FontSize,
					LengthValue.LengthUnit.Point);

			return DefaultLengthContext.ToPoints(ref value);
		}
		/// <summary>
		/// Gives the error location of the area's element, or null when there is no area or
		/// element.
		/// </summary>
		object IContext.GetValue()
		{
			if(CurrentNode != null && CurrentNode.Element != null)
				return ErrorLocation.Create(CurrentNode.Element);
			else
				return null;
		}
	}
}
