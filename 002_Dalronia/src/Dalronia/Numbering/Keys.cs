/*
 * Holds the shared property keys that styles store values under and look them up by. Each key is
 * created once as a static field, with the default a lookup returns when no style in the chain
 * supplies a value. Every key takes its number from the counter in KeyBase as the static
 * initializers run in textual order, and Style keeps values in a map indexed by that number. Most
 * fields are plain Key<T> and are read through Style.Get. ToggleKey and ItemListKey fields combine
 * values across the resolved chain instead, keys built with a true second argument are read only
 * from the style itself, and keys with an ElementCode limit which styles may supply a value.
 */
using Dalronia.Drawing.Colors;
using Dalronia.Xml.Attributes;
using System;
using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;

namespace Dalronia.Numbering
{
	class Keys
	{
        public Keys() { }

		/// <summary>
		/// Numbers follow declaration order, so inserting or moving a field changes the number of
		/// every key declared after it. Style.ToString appends this key's value from a style's own
		/// map.
		/// </summary>
		public static Key<string> Caption = new Key<string>();
		public static Key<string> FontName = new Key<string>();
		public static Key<string> ColorName = new Key<string>();
		public static Key<int> ZIndex = new Key<int>(-1);
		public static Key<double> Width = new Key<double>();
		/// <summary>
		/// Get returns -1 here and on MaxHeight, rather than 0, when no style in the chain holds a
		/// value.
		/// </summary>
		public static Key<double> MaxWidth = new Key<double>(-1d);
		public static Key<double> Height = new Key<double>();
		public static Key<double> MaxHeight = new Key<double>(-1d);
		public static Key<bool> Visible = new Key<bool>(false);
		public static Key<double> Rotation = new Key<double>(0d);
		public static Key<bool> Underline = new Key<bool>();
		public static Key<bool> Strikethrough = new Key<bool>();
		public static Key<bool> IsCollapsed = new Key<bool>();
		public static Key<double> OffsetX = new Key<double>();
		public static Key<double> Scale = new Key<double>(1d);
		public static Key<PositionMode> Direction = new Key<PositionMode>();
		/// <summary>
		/// Get returns NaN when no style sets this key. Any == comparison with NaN is false, so a
		/// test for an unset value needs double.IsNaN.
		/// </summary>
		public static Key<double> Tolerance = new Key<double>(double.NaN);
		public static Key<bool> IsHidden = new Key<bool>();
		public static Key<int> Level = new Key<int>(-1);
		public static Key<int> Index = new Key<int>(0);
		public static Key<bool> IsLocked = new Key<bool>();
		public static Key<double> OffsetY = new Key<double>();
		public static Key<bool> IsReadOnly = new Key<bool>(false);
		/// <summary>
		/// ItemListKey overrides Get to merge tab stops across the resolved chain, and that lookup
		/// also stores the merged collection on the style it was asked of.
		/// </summary>
		public static Key<TabStopCollection> ItemList = new ItemListKey();
		public static Key<bool> Shadow = new Key<bool>();
		public static Key<Alignment2> Alignment = new Key<Alignment2>(Alignment2.Left);
		public static Key<TextAlign> Justification = new Key<TextAlign>();
		public static Key<Box> Margin = new Key<Box>();
		public static Key<double> Weight = new Key<double>();
		public static Key<ColorValue> ForeColor = new Key<ColorValue>();
		public static Key<bool> IsBreakable = new Key<bool>(false);
		public static Key<bool> Embossed = new Key<bool>();
		public static Key<bool> Outline = new Key<bool>();
		public static Key<double> MinHeight = new Key<double>(double.NaN);
		public static Key<double> ContentWidth = new Key<double>(double.NaN);
		public static Key<string> Hyperlink = new Key<string>();
		public static Key<string> Tooltip = new Key<string>();
		public static Key<string> Comment = new Key<string>();
		public static Key<string> Author = new Key<string>();
		public static Key<double> Spacing = new Key<double>();

		/// <summary>
		/// A ToggleKey flips its result for each style in the chain that holds true, so true on
		/// both a style and its base reads as false. A style with overridesToggle set returns its
		/// own stored value outright.
		/// </summary>
		public static ToggleKey Bold = new ToggleKey();
		public static ToggleKey Italic = new ToggleKey();
		/// <summary>
		/// The default is null, which stays distinct from an explicit false.
		/// </summary>
		public static Key<System.Nullable<bool>> Flag = new Key<System.Nullable<bool>>();
		public static Key<bool> Selectable = new Key<bool>(false);
		public static Key<bool> Editable = new Key<bool>(false);
		public static Key<bool> Enabled = new Key<bool>();
		public static Key<bool> Pinned = new Key<bool>();
		public static Key<double> Percent = new Key<double>();
		public static Key<double> Position = new Key<double>();
		public static Key<double> Pitch = new Key<double>();
		public static ToggleKey SmallCaps = new ToggleKey();
		/// <summary>
		/// This DefaultColor instance is created once and returned by reference to every style that
		/// lacks a BackColor of its own.
		/// </summary>
		public static Key<ColorValue> BackColor = new Key<ColorValue>((ColorValue)new DefaultColor());
		public static Key<ColorValue> BorderColor = new Key<ColorValue>();
		public static Key<BorderStyle2> TextDecoration = new Key<BorderStyle2>(BorderStyle2.None);
		public static Key<ColorValue> Shading = new Key<ColorValue>();
		public static ToggleKey Superscript = new ToggleKey();
		public static ToggleKey Subscript = new ToggleKey();
		public static Key<double> LineHeight = new Key<double>();
		public static Key<bool> Hidden = new Key<bool>();
		public static Key<Box> Padding = new Key<Box>();
		public static Key<double> ZoomPercent = new Key<double>(100d);
		public static Key<string> ClassName = new Key<string>((string)null);
		public static Key<string> CssClass = new Key<string>((string)null);
		public static Key<bool> Clip = new Key<bool>();
		public static Key<AttributeValue> Anchor = new Key<AttributeValue>();
		public static Key<Level> ContentText = new Key<Level>(default(Level));
		public static Key<bool> Repeat = new Key<bool>();
		public static Key<Alignment2> HorizontalAlignment = new Key<Alignment2>(Alignment2.Left);
		public static Key<ColorValue> Highlight = new Key<ColorValue>();
		/// <summary>
		/// With ElementCode set, Get takes direct values only from styles that come before the
		/// second style in the resolved chain whose element's local name id equals the code.
		/// </summary>
		public static Key<BorderLine> BorderTop = new Key<BorderLine>() { ElementCode = 5407 };
		public static Key<BorderLine> BorderRight = new Key<BorderLine>() { ElementCode = 5407 };
		public static Key<BorderLine> BorderBottom = new Key<BorderLine>() { ElementCode = 5407 };
		public static Key<BorderLine> BorderLeft = new Key<BorderLine>() { ElementCode = 5407 };
		public static Key<BorderLine> BorderStart = new Key<BorderLine>() { ElementCode = 5407 };
		public static Key<BorderLine> BorderEnd = new Key<BorderLine>() { ElementCode = 5407 };
		public static Key<double> PaddingTop = new Key<double>(0d);
		public static Key<double> PaddingRight = new Key<double>(0d);
		public static Key<double> MarginTop = new Key<double>(0d);
		public static Key<double> MarginRight = new Key<double>(0d);
		public static Key<double> MarginBottom = new Key<double>(0d);
		public static Key<double> Kerning = new Key<double>();
		/// <summary>
		/// The default of 255 matches the mask Style.Get and ContainsKey assume when no style sets
		/// one. Layer k needs bit 12 − k, so 255 lets through layers 5 to 12 only; layer 4 would
		/// need bit 8 (256).
		/// </summary>
		public static Key<int> SpecificityMask = new Key<int>(255);
		public static Key<bool> IsCompact = new Key<bool>();
		public static Key<int> ColumnCount = new Key<int>();
		public static Key<int> RowCount = new Key<int>();
		public static Key<LengthAttribute> Decorator = new Key<LengthAttribute>();
		public static Key<bool> Collapsed = new Key<bool>(false);
		public static Key<BorderLine> EdgeTop = new Key<BorderLine>();
		public static Key<BorderLine> EdgeRight = new Key<BorderLine>();
		public static Key<BorderLine> EdgeBottom = new Key<BorderLine>();
		public static Key<BorderLine> EdgeLeft = new Key<BorderLine>();
		public static Key<BorderLine> CornerTopLeft = new Key<BorderLine>();
		public static Key<BorderLine> CornerTopRight = new Key<BorderLine>();
		public static Key<BorderLine> CornerBottomLeft = new Key<BorderLine>();
		public static Key<BorderLine> CornerBottomRight = new Key<BorderLine>();
		public static Key<BorderLine> DiagonalDown = new Key<BorderLine>();
		public static Key<BorderLine> DiagonalUp = new Key<BorderLine>();
		public static Key<BorderLine> CellBorder = new Key<BorderLine>();
		public static Key<BorderLine> Divider = new Key<BorderLine>();
		public static Key<bool> Ignored = new Key<bool>(false);
		/// <summary>
		/// Priority and Importance hold bitmasks that are tested against layer numbers the same
		/// way. Style.Get reads only Importance, while ContainsKey, ResolvedStyle.Get and ToggleKey
		/// read both.
		/// </summary>
		public static Key<int> Priority = new Key<int>();
		public static Key<bool> Inherited = new Key<bool>();
		public static Key<bool> Overridden = new Key<bool>();
		public static Key<Alignment2> VerticalAlignment = new Key<Alignment2>();
		public static Key<bool> Justified = new Key<bool>();
		/// <summary>
		/// The true argument makes the key local: Get and ContainsKey read only the style's own
		/// map, never the chain or its layers, and fall back to the default (NaN here, 0 on the
		/// next two).
		/// </summary>
		public static Key<double> Ratio = new Key<double>(double.NaN, true);
		public static Key<double> SpacingTop = new Key<double>(0d, true);
		public static Key<double> SpacingBottom = new Key<double>(0d, true);
		public static Key<NumberAttribute> StartCap = new Key<NumberAttribute>();
		public static Key<NumberAttribute> EndCap = new Key<NumberAttribute>();
		public static Key<BorderLine> EdgeSpacing = new Key<BorderLine>();
		public static Key<BorderLine> CornerRadius = new Key<BorderLine>();
		public static Key<BorderLine> GridLine = new Key<BorderLine>();
		public static Key<BorderLine> Frame = new Key<BorderLine>();
		public static Key<BorderLine> Rule = new Key<BorderLine>();
		public static Key<BorderLine> CellSpacing = new Key<BorderLine>();
		public static Key<BorderLine> FrameTop = new Key<BorderLine>();
		public static Key<BorderLine> FrameRight = new Key<BorderLine>();
		public static Key<BorderLine> FrameBottom = new Key<BorderLine>();
		public static Key<BorderLine> FrameLeft = new Key<BorderLine>();
		public static Key<BorderLine> GutterTop = new Key<BorderLine>();
		public static Key<BorderLine> GutterLeft = new Key<BorderLine>();
		public static Key<PositionMode> Orientation = new Key<PositionMode>(PositionMode.Default);
		public static Key<int> Columns = new Key<int>();
		public static Key<int> Rows = new Key<int>();
		public static Key<int> Importance = new Key<int>();
		public static Key<bool> Stretch = new Key<bool>();
		public static Key<bool> Fit = new Key<bool>();
		/// <summary>
		/// Unlike most bool keys here, this one defaults to true when no style sets it.
		/// </summary>
		public static Key<bool> NoWrap = new Key<bool>(true);
		public static Key<ColorValue> OutlineColor = new Key<ColorValue>();
		/// <summary>
		/// The same ElementCode rule as BorderTop applies, with a different code.
		/// </summary>
		public static Key<BorderLine> BorderLeftStyle = new Key<BorderLine>() { ElementCode = 5436 };
		public static Key<BorderLine> BorderRightStyle = new Key<BorderLine>() { ElementCode = 5436 };
		public static Key<BorderLine> BorderTopStyle = new Key<BorderLine>() { ElementCode = 5436 };
		public static Key<BorderLine> BorderBottomStyle = new Key<BorderLine>() { ElementCode = 5436 };
		public static Key<double> TopOffset = new Key<double>(double.NaN);
		public static Key<double> RightOffset = new Key<double>(double.NaN);
		public static Key<double> BottomOffset = new Key<double>(double.NaN);
		public static Key<double> LeftOffset = new Key<double>(double.NaN);
		public static Key<bool> Animated = new Key<bool>();
		public static Key<LengthAttribute> ImageAttribute = new Key<LengthAttribute>();
		public static Key<Underline2> VerticalDock = new Key<Underline2>(Underline2.Top);
		public static Key<bool> Flipped = new Key<bool>();
		public static Key<CollapseMode> ListStyle = new Key<CollapseMode>(CollapseMode.Default);
	}
}
