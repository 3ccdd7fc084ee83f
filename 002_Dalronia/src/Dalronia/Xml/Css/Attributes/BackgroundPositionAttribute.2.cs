/*
 * Parses a background position into a pair of values ordered horizontal, then vertical. Parse
 * accepts inherit or auto directly. Otherwise Read collects up to two values and packs their type
 * codes into one integer, three bits per value. The switch then keeps, swaps or pads the list
 * according to that pattern and wraps it together with the consumed text.
 */
using System;
using System.Collections.Generic;
using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes
{
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	public class BackgroundPositionAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser
	{
		public const int Inherit = 0;
		public const int Top = 1;
		public const int Center = 2;
		public const int Bottom = 3;
		public const int Left = 4;
		public const int Right = 5;
		public const int Auto = 6;

		// Codes built from the value type plus two: plain values have type -1, keywords their constant.
		private const int ValueCode = 1;
		private const int TopCode = Top + 2;
		private const int CenterCode = Center + 2;
		private const int BottomCode = Bottom + 2;
		private const int LeftCode = Left + 2;
		private const int RightCode = Right + 2;

		private readonly StringKeyDictionary<IAttribute> valuesN = AttributeFactory.CreateAttributeMap( new object[] {
			Top, "top",
			Center, "center",
			Bottom, "bottom",
			Left, "left",
			Right, "right" } );

		private readonly StringKeyDictionary<IAttribute> values = AttributeFactory.CreateAttributeMap(
			Inherit, "inherit",
			Auto, "auto" );

		internal BackgroundPositionAttribute( Tag owner, Tag tag )
			: base( owner, tag )
		{ }

		public override void Parse( ParseContext node, ElementNode element, System.Xml.IXmlLineInfo li, ErrorHandler errors )
		{
			if ( !TryReadKeyword( node, element, values ) )
			{
				// The value is stored only when Read returns one and EndCmd at the stop position
				// returns false; otherwise the input is reported invalid.
				int p = 0, size = -1;
				var v = Read( node, ref p, ref size, element );

				if ( v != null && !node.EndCmd( ref p ) )
				{
					element.Attributes[this] = v;
					return; 
				}

				ReportInvalidValue( node, element, li, errors );
			}
		}

		public IAttribute Read( ParseContext node, ref int p, ref int e, ElementNode element )
		{
			List<IAttribute> list = new List<IAttribute>(2);
			int k = 0;

			node.EndCmd( ref p );

			// t marks where the values begin after the leading EndCmd call, so the kept substring
			// covers just the consumed values.
			int t = p;

			// A token that is neither a percentage nor a position keyword ends the loop early.
			while ( p < node.Length && list.Count < 2 )
			{
				IAttribute value = ReadPercentage( node, ref p, element );

				if ( value == null )
					value = ReadKeyedValue( node, ref p, ref e, element, valuesN );

				if ( value == null )
					break;

				list.Add( value );

				// Each code fits in three bits. For "left top", left gives k = 6, then top gives
				// (6 << 3) | 3 = 51.
				k = (k << 3) | (value.Type + 2);
			}

			switch ( k )
			{
				case (ValueCode << 3) | ValueCode:
				case (ValueCode << 3) | TopCode:
				case (ValueCode << 3) | CenterCode:
				case (ValueCode << 3) | BottomCode:

				case (CenterCode << 3) | ValueCode:
				case (CenterCode << 3) | TopCode:
				case (CenterCode << 3) | CenterCode:
				case (CenterCode << 3) | BottomCode:

				case (LeftCode << 3) | ValueCode:
				case (LeftCode << 3) | TopCode:
				case (LeftCode << 3) | CenterCode:
				case (LeftCode << 3) | BottomCode:

				case (RightCode << 3) | ValueCode:
				case (RightCode << 3) | TopCode:
				case (RightCode << 3) | CenterCode:
				case (RightCode << 3) | BottomCode:
					return new OrientationTwoValueAttribute( list, node.Substring( t, p - t ) );

				// When a vertical keyword comes first, reversing puts the horizontal value first;
				// for example, "top left" (k = 30) becomes left, top.
				case (TopCode << 3) | ValueCode:
				case (TopCode << 3) | CenterCode:
				case (TopCode << 3) | LeftCode:
				case (TopCode << 3) | RightCode:
				case (CenterCode << 3) | LeftCode:
				case (CenterCode << 3) | RightCode:
				case (BottomCode << 3) | ValueCode:
				case (BottomCode << 3) | CenterCode:
				case (BottomCode << 3) | LeftCode:
				case (BottomCode << 3) | RightCode:
					list.Reverse();
					return new OrientationTwoValueAttribute( list, node.Substring( t, p - t ) );

				// A lone non-vertical value gets a LengthValue of 50, kind Relative2, appended as
				// its vertical partner.
				case ValueCode:
				case CenterCode:
				case LeftCode:
				case RightCode:
					list.Add( new LengthValue( 50d, AttributeKind.Relative2 ) );
					return new OrientationTwoValueAttribute( list, node.Substring( t, p - t ) );

				// A lone top or bottom moves to second place, and the 50 Relative2 length goes in
				// front.
				case TopCode:
				case BottomCode:
					list.Add( list[0] );
					list[0] = new LengthValue( 50d, AttributeKind.Relative2 );
					return new OrientationTwoValueAttribute( list, node.Substring( t, p - t ) );
			}

			// Empty input (k = 0) and unlisted pairs, such as top bottom (29) or left right (55),
			// give null.
			return null;
		}
	}
}
