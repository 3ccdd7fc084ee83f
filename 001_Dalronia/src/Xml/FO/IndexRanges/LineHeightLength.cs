/*
 * Resolves line-height for a formatting node. The constructor picks which element to read: a
 * retrieve marker if one is given, otherwise the area's own element. FindAttribute answers a
 * "line" reference with a point length. LineHeight turns the element's minimum, optimum, maximum,
 * precedence and conditionality components into one FuzzyNumber, and with no element it inherits
 * the parent's line height. Invalid components are reported as warnings and replaced by a default,
 * so layout can continue.
 */
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using ImageMarker = Dalronia.Xml.INamedAttribute;
using Area = Dalronia.Xml.FO.Flow.Iterators.AlignmentContext;
using System;
using Dalronia.Xml.FO.Flow.Iterators;
using Dalronia.Xml.FO.Formatting;

namespace Dalronia.Xml.FO.IndexRanges {

	using Dalronia = global::Dalronia;
	using Dalronia.Core;

	internal class LineHeightLength : BlockProperties {
		
		private Dalronia.Xml.FO.Formatting.Elements.FoElement element;
		/// <summary>
		/// When true, a "line" reference resolves to the final area's cross extent instead of the
		/// current font size.
		/// </summary>
		internal Boolean usesParentFontSize = false;

		/// <summary>
		/// A non-null marker takes priority over the area's element, so every attribute below is
		/// read from the marker.
		/// </summary>
		public LineHeightLength( Area current, Dalronia.Xml.FO.Core.PageMasters.FoDocumentRenderer renderer, Dalronia.Xml.FO.Formatting.Elements.RetrieveMarker marker ) : base(current, renderer) {
			if ( marker != null ) {
				element = marker;
			} else {
				element = current.Element;
			}
		}

		public override IAttributeValue FindAttribute( ImageMarker name ) {
			if ( name != null && name.ToString() == "line" ) {
				if ( !usesParentFontSize ) {
					return new LengthValue( CurrentNode.FontSize, LengthValue.LengthUnit.Point );
				}
				return new LengthValue( CurrentNode.Placement.FinalArea.CrossExtent, LengthValue.LengthUnit.Point );
			}
			return base.FindAttribute(name);
		}

		public override FuzzyNumber LineHeight {
			get {
				// This is the value for "normal" and the fallback for any invalid component; for
				// example, a factor of 1.2 with a 10pt font gives 12pt.
				Double normal = Configuration.NormalLineHeight*CurrentNode.FontSize;
				if ( element != null ) {
					IAttributeValue attribute = element[XslFoSchema.LineHeightMinimumAttribute];
					Double minimum;
					if ( attribute.Type == AttributeValueType.Normal ) {
						minimum = normal;
					} else {
						LengthValue minLength = attribute.ToLength( this, CurrentNode.FontSize );
						// A unitless number is a multiple of the font size, so 1.5 at 10pt gives
						// 15pt. A point length is used as is. Any other unit becomes NaN, which
						// raises a warning and falls back to normal.
						if ( minLength.Unit == LengthValue.LengthUnit.None ) {
							minimum = minLength.Value*CurrentNode.FontSize;
						} else if ( minLength.Unit == LengthValue.LengthUnit.Point ) {
							minimum = minLength.Value;
						} else {
							minimum = Double.NaN;
						}
						if ( Double.IsNaN(minimum) ) {
							Diagnostics.Warnings.Add( new Dalronia.Core.Warning( "Invalid line-height.minimum value.", "FO", ErrorLocation.Create(element) ) );
							minimum = normal;
						}
					}
					attribute = element[XslFoSchema.LineHeightOptimumAttribute];
					Double optimum;
					if ( attribute.Type == AttributeValueType.Normal ) {
						optimum = normal;
					} else {
						LengthValue optLength = attribute.ToLength( this, CurrentNode.FontSize );
						// The optimum follows the same rules as the minimum.
						if ( optLength.Unit == LengthValue.LengthUnit.None ) {
							optimum = optLength.Value*CurrentNode.FontSize;
						} else if ( optLength.Unit == LengthValue.LengthUnit.Point ) {
							optimum = optLength.Value;
						} else {
							optimum = Double.NaN;
						}
						if ( Double.IsNaN(optimum) ) {
							Diagnostics.Warnings.Add( new Dalronia.Core.Warning( "Invalid line-height.optimum value.", "FO", ErrorLocation.Create(element) ) );
							optimum = normal;
						}
					}
					attribute = element[XslFoSchema.LineHeightMaximumAttribute];
					Double maximum;
					if ( attribute.Type == AttributeValueType.Normal ) {
						maximum = normal;
					} else {
						LengthValue maxLength = attribute.ToLength( this, CurrentNode.FontSize );
						if ( maxLength.Unit == LengthValue.LengthUnit.None ) {
							maximum = maxLength.Value*CurrentNode.FontSize;
						} else if ( maxLength.Unit == LengthValue.LengthUnit.Point ) {
							maximum = maxLength.Value;
						} else {
							maximum = Double.NaN;
						}
						if ( Double.IsNaN(maximum) ) {
							Diagnostics.Warnings.Add( new Dalronia.Core.Warning( "Invalid line-height.maximum value.", "FO", ErrorLocation.Create(element) ) );
							maximum = normal;
						}
					}
					attribute = element[XslFoSchema.LineHeightPrecedenceAttribute];
					Double precedence;
					// Force, or a precedence that cannot be read as a number, becomes
					// Int32.MaxValue, which survives the cast to Int32 below unchanged.
					if ( attribute.Type == AttributeValueType.Force ) {
						precedence = Int32.MaxValue;
					} else {
						precedence = attribute.ToLength( this, Double.NaN ).ToNumber( this );
						if ( Double.IsNaN(precedence) ) {
							Diagnostics.Warnings.Add( new Dalronia.Core.Warning( "Invalid line-height.precedence value.", "FO", ErrorLocation.Create(element) ) );
							precedence = Int32.MaxValue;
						}
					}
					// Components are discarded unless conditionality is explicitly retain.
					Boolean discard = element[XslFoSchema.LineHeightConditionalityAttribute].Type != AttributeValueType.Retain;
					return FuzzyNumber.CreateFilled( minimum, optimum, maximum, (Int32) precedence, discard );
				}
				// Without an element the value is inherited, so a parent node must exist here.
				return CurrentNode.Parent.Properties.LineHeight;
			}
		}

	}

}
