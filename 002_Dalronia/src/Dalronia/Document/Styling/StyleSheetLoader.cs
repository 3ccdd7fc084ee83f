/*
 * Builds a style table from a parsed styles XML tree and also inserts generated list-label runs
 * into laid-out paragraph content. LoadStyles first looks through the formatter's source
 * relationships for a theme part, because ReadFontFamily resolves theme font names through that
 * theme. It then walks the styles node, reading each style and the document defaults into Style
 * objects, and finally links each style to its override, parent or base style. The Read* helpers
 * fill a Style's keyed values from child elements chosen by local-name id, and they can be called
 * from outside with any Style. InsertSectionContent uses the counters and list definitions kept by
 * the formatter to build a label row and place it inside a target element.
 */
using System.Collections.Generic;
using Dalronia.Components;
using Dalronia.Drawing.Colors;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.Layout;
using Dalronia.Formatting.Presets;
using Dalronia.Packaging;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Border = Dalronia.Numbering.BorderLine;
using MeasureAttribute = Dalronia.Xml.Attributes.LengthAttribute;
using LengthValue = Dalronia.Xml.Attributes.NumberAttribute;
using ElementNode = Dalronia.Components.ElementNode;
using StringAttribute = Dalronia.Xml.Attributes.StringAttribute;
using ColorAttribute = Dalronia.Xml.Attributes.ColorAttribute;
using ContentKind = Dalronia.Formatting.Contents.ContentKind;

namespace Dalronia.Document.Styling
{
	using NameIds = Dalronia.Components.ComponentGroup;
	using ListInstance = Dalronia.Components.LevelCounter;
	using UnderlineStyle = Dalronia.Numbering.LeaderKind;
	/// <summary>
	/// Holds the styles read so far, the per-type default styles and the document defaults, and is
	/// shared with the formatter that supplies the source package, list definitions and counters.
	/// </summary>
	internal class StyleSheetLoader
	{
		/// <summary>
		/// Maps each style key (the style id, or the style name when there is no id) to its Style.
		/// Reading a later style with the same key replaces the earlier one.
		/// </summary>
		private Dictionary<string, Style> m_StyleIds;
		private ReportFormatter m_Formatter;
		/// <summary>
		/// Set only by ReadDocumentDefaults. It stays null while styles that come before the
		/// defaults element are read, so the ReferenceEquals guards in those reads compare against
		/// null.
		/// </summary>
		private Style m_DocumentDefaults;
		private NameIds m_Names;
		/// <summary>
		/// Filled by LoadStyles from the first relationship whose target part has the theme content
		/// type, and left null when there is none.
		/// </summary>
		internal ThemeData theme;
		private Dictionary<int, Style> m_StylesByIndex = new Dictionary<int, Style>();
		/// <summary>
		/// One default style per ParagraphKind. ReadStyle registers a style here when its default
		/// flag is set, and a later default of the same kind replaces the earlier one.
		/// </summary>
		private Dictionary<ParagraphKind, Style> m_DefaultStyles = new Dictionary<ParagraphKind, Style>(6);

		/// <summary>
		/// Leaves m_Names and m_Formatter null. LoadStyles and the Read* helpers use both, so this
		/// constructor is only useful through the chained one below.
		/// </summary>
		public StyleSheetLoader()
		{
			m_StyleIds = new Dictionary<string, Style>();
		}

		public StyleSheetLoader(NameIds names, ReportFormatter formatter) : this()
		{
			m_Names = names;
			m_Formatter = formatter;
		}

		/// <summary>
		/// The theme has to be loaded before any style is read, because ReadFontFamily looks theme
		/// font names up in it. Styles and defaults are read in document order, and the links are
		/// resolved only after every key is known.
		/// </summary>
		public void LoadStyles(IXmlNode stylesNode)
		{
			if (m_Formatter.sourceContent != null)
			{
				foreach (KeyValuePair<string, PackageRelationship> part in m_Formatter.sourceContent.Relationships)
				{
					// GetTargetPart is called again for each test and for the read. The loop stops
					// at the first theme part it finds.
					if (part.Value.GetTargetPart() != null && part.Value.GetTargetPart().Type == ContentType.Theme)
					{
						ThemeReader reader = new ThemeReader();
						theme = reader.ReadTheme((ElementNode)part.Value.GetTargetPart().XmlContent, m_Formatter.FormatNames);
						break;
					}
				}
			}

			foreach (IXmlNode child in stylesNode.Children)
			{
				switch (child.Name.LocalName.Id)
				{
					case 769:
						ReadStyle(child);
						break;
					case 1064:
						ReadDocumentDefaults(child);
						break;
				}
			}
			// While the children were being read, ReadStyleProperties could only link a parent
			// that had already been read. This pass relinks every style once all keys are present.
			ResolveStyleLinks();
		}

		/// <summary>
		/// For every stored style, the Label value becomes OverrideStyle, and the Caption value
		/// becomes ParentStyle when it names some other key. Dictionary indexing throws
		/// KeyNotFoundException when a referenced key was never read.
		/// </summary>
		private void ResolveStyleLinks()
		{
			foreach (KeyValuePair<string, Style> entry in m_StyleIds)
			{
				if (entry.Value.Get<string>(Keys.Label) != null)
				{
					entry.Value.OverrideStyle = m_StyleIds[entry.Value.Get<string>(Keys.Label)];
				}
				else
				{
					entry.Value.OverrideStyle = null;
				}

				// A Caption equal to the style's own key is treated like no Caption at all, so a
				// style can't become its own parent. In either of those cases the style falls back
				// to the document defaults as its base.
				if (entry.Value.Get<string>(Keys.Caption) != null && entry.Value.Get<string>(Keys.Caption) != entry.Key)
				{
					entry.Value.ParentStyle = m_StyleIds[entry.Value.Get<string>(Keys.Caption)];
				}
				else
				{
					entry.Value.BaseStyle = m_DocumentDefaults;
				}
			}
		}

		public NameIds Names
		{
			get
			{
				return m_Names;
			}
		}

		public Dictionary<ParagraphKind, Style> DefaultStyles
		{
			get
			{
				return m_DefaultStyles;
			}
		}

		public Dictionary<int, Style> StylesByIndex
		{
			get
			{
				return m_StylesByIndex;
			}
		}

		/// <summary>
		/// Builds one Style from a style element and registers it only after all its children are
		/// read. The helpers called here therefore can't find this style in m_StyleIds through its
		/// own key.
		/// </summary>
		private void ReadStyle(IXmlNode node)
		{
			// The id attribute is preferred and the name attribute is used when the id is missing.
			// When both are missing, ToString is called on null and throws.
			string key = node.Attributes[m_Names.StyleId] == null ? node.Attributes[m_Names.StyleName].ToString() : node.Attributes[m_Names.StyleId].ToString();

			Style style = new Style();
			style.Set<string>(Keys.Title, key);
			// A missing type attribute gives ParagraphKind value 2. Otherwise the attribute's Type
			// code is cast directly to ParagraphKind.
			style.Type = (ParagraphKind)(node.Attributes[m_Names.StyleType] == null ? 2 : ((AttributeValue)node.Attributes[m_Names.StyleType]).Type);

			// Only a default attribute whose Type code is 4 makes this style the default for its
			// kind and marks it as a section.
			if (node.Attributes[m_Names.IsDefault] != null && ((AttributeValue)node.Attributes[m_Names.IsDefault]).Type == 4)
			{
				m_DefaultStyles[style.Type] = style;
				style.IsSection = true;
			}
			foreach (IXmlNode child in node.Children)
			{
				switch (child.Name.LocalName.Id)
				{
					case 1392:
						ReadStyleProperties(style, child, false);
						break;
					case 1399:
						ReadVariant(style, child);
						break;
					case 1288:
						ReadRunProperties(child, null, style);
						break;
					case 1315:
						ReadFontProperties(child, style);
						break;
					case 1405:
						ReadParagraphProperties(child, style);
						break;
					case 1428:
						ReadPageProperties(child, style);
						break;
					case 991:
						// The Label value stored here becomes OverrideStyle in ResolveStyleLinks.
						style.Set<string>(Keys.Label, child.Attributes[m_Names.Val].ToString());
						break;
				}
			}
			m_StyleIds[key] = style;
		}

		/// <summary>
		/// Each recognised child sets one key on the style. Unknown children are ignored, and a
		/// repeated child overwrites the value set by the earlier one.
		/// </summary>
		public void ReadParagraphProperties(IXmlNode node, Style style)
		{
			foreach (IXmlNode child in node.Children)
			{
				switch (child.Name.LocalName.Id)
				{
					case 1020:
						style.Set<int>(Keys.VariantBits, (int)((ElementNode)child).GetLength(m_Names.Bits));
						break;
					case 1341:
						style.Set<ColorValue>(Keys.OutlineColor, ReadShading(child));
						break;
					case 1386:
						// Dividing by 20 turns the raw length into the stored unit. For example, a
						// raw 240 is stored as 12.
						style.Set<double>(Keys.Ascent, ((ElementNode)child).GetLength(m_Names.Measure) / 20d);
						break;
					case 1402:
						ReadBorders(child, style);
						break;
					case 1404:
						ReadClip(style, child);
						break;
					case 1407:
						style.Set<MeasureAttribute>(Keys.ValueSource, ReadMeasure(child));
						break;
					case 1411:
						style.Set<FieldKind>(Keys.Direction, (FieldKind)child.Attributes[m_Names.TextDirection].Type);
						break;
					case 1455:
						style.Set<VerticalAlign>(Keys.VerticalAlign, (VerticalAlign)child.Attributes[m_Names.VerticalAlignment].Type);
						break;
				}
			}
		}

		/// <summary>
		/// Computes a single solid colour for a shading element by mixing the colour attribute into
		/// the fill at a coverage ratio chosen by the pattern code.
		/// </summary>
		private ColorValue ReadShading(IXmlNode node)
		{
			// A fill or colour attribute that is missing, or whose Type is 1, is replaced by white
			// (1, 1, 1).
			ColorValue fill = node.Attributes[m_Names.Fill] == null || node.Attributes[m_Names.Fill].Type == 1 ? new ColorValue(SRgbColorSpace.Instance, new double[] { 1d, 1d, 1d }) : ((ColorAttribute)node.Attributes[m_Names.Fill]).Color;
			ColorValue color = node.Attributes[m_Names.Color] == null || node.Attributes[m_Names.Color].Type == 1 ? new ColorValue(SRgbColorSpace.Instance, new double[] { 1d, 1d, 1d }) : ((ColorAttribute)node.Attributes[m_Names.Color]).Color;
			// A missing pattern attribute gives 0. That code, and any other code not listed in the
			// switch below, returns the fill unchanged with no blending.
			int pattern = node.Attributes[m_Names.Pattern] == null ? 0 : node.Attributes[m_Names.Pattern].Type;
			double ratio = 0d;
			// Pattern codes 6 through 28 map to fixed ratios. The table isn't ordered by value, so
			// for example 16 gives 0.05 while 15 gives 0.45.
			switch (pattern)
			{
				case 6:
					ratio = 0.1;
					break;
				case 7:
					ratio = 0.125;
					break;
				case 8:
					ratio = 0.15;
					break;
				case 9:
					ratio = 0.2;
					break;
				case 10:
					ratio = 0.25;
					break;
				case 11:
					ratio = 0.3;
					break;
				case 12:
					ratio = 0.35;
					break;
				case 13:
					ratio = 0.375;
					break;
				case 14:
					ratio = 0.4;
					break;
				case 15:
					ratio = 0.45;
					break;
				case 16:
					ratio = 0.05;
					break;
				case 17:
					ratio = 0.5;
					break;
				case 18:
					ratio = 0.55;
					break;
				case 19:
					ratio = 0.6;
					break;
				case 20:
					ratio = 0.625;
					break;
				case 21:
					ratio = 0.65;
					break;
				case 22:
					ratio = 0.7;
					break;
				case 23:
					ratio = 0.75;
					break;
				case 24:
					ratio = 0.8;
					break;
				case 25:
					ratio = 0.85;
					break;
				case 26:
					ratio = 0.875;
					break;
				case 27:
					ratio = 0.9;
					break;
				case 28:
					ratio = 0.95;
					break;
				default:
					return fill;
			}
			return BlendColors(ratio, fill, color);
		}

		/// <summary>
		/// Mixes each of the first three components linearly, so ratio 0 gives the background and
		/// ratio 1 gives the foreground. For example, ratio 0.25 with a white background and a
		/// black foreground gives 0.75 in every channel.
		/// </summary>
		private ColorValue BlendColors(double ratio, ColorValue background, ColorValue foreground)
		{
			return new ColorValue(SRgbColorSpace.Instance, new double[]
			{
				(1d - ratio) * background.Components[0] + ratio * foreground.Components[0],
				(1d - ratio) * background.Components[1] + ratio * foreground.Components[1],
				(1d - ratio) * background.Components[2] + ratio * foreground.Components[2]
			});
		}

		/// <summary>
		/// Reads a conditional sub-style and stores it in the owning style's Variants slot. The
		/// slot index is the integer value of the condition attribute's Type code.
		/// </summary>
		private void ReadVariant(Style style, IXmlNode node)
		{
			Style variant = new Style();
			// The condition attribute must be present. When it is missing, the cast and the Type
			// read fail on null.
			variant.Set<SectionKind>(Keys.Marker, (SectionKind)((AttributeValue)node.Attributes[m_Names.ConditionType]).Type);
			variant.Type = ParagraphKind.Table;
			foreach (IXmlNode child in node.Children)
			{
				switch (child.Name.LocalName.Id)
				{
					case 1392:
						ReadStyleProperties(variant, child, false);
						break;
					case 1288:
						ReadRunProperties(child, null, variant);
						break;
					case 1315:
						ReadFontProperties(child, variant);
						break;
					case 1405:
						ReadParagraphProperties(child, variant);
						break;
				}
			}
			// A second variant with the same condition replaces the first one.
			style.Variants[(int)variant.Get<SectionKind>(Keys.Marker)] = variant;
		}

		/// <summary>
		/// Converts a measure element into a NumberAttribute by its type code. For example, code 2
		/// with 240 gives 12 marked Absolute2, and code 4 with 2500 gives 50 marked Relative2.
		/// </summary>
		internal LengthValue ReadMeasure(IXmlNode node)
		{
			int kind = node.Attributes[m_Names.MeasureType].Type;

			switch (kind)
			{
				case 2: // Twips
					return new LengthValue(((LengthValue)node.Attributes[m_Names.Measure]).Value / 20d, AttributeKind.Absolute2);
				case 4:
					return new LengthValue(((LengthValue)node.Attributes[m_Names.Measure]).Value / 50d, AttributeKind.Relative2);
				case 3:
				default:
					// Code 3 and every other code give NaN with kind None, so callers get NaN
					// values for those measures.
					return new LengthValue(double.NaN, AttributeKind.None);
			}
		}

		/// <summary>
		/// Reads style-level properties into the given style. resetNone is passed down to
		/// ReadBorder through ReadBorderSet, and it also turns off the fallback to the default
		/// style at the end.
		/// </summary>
		public void ReadStyleProperties(Style style, IXmlNode node, bool resetNone)
		{
			string linkedId;
			foreach (ElementNode child in node.Children)
			{
				switch (child.Name.LocalName.Id)
				{
					case 1397:
						// The parent link is made here only when the named style has already been
						// read. ResolveStyleLinks makes it later for styles that come after this
						// one.
						style.Set<string>(Keys.Caption, child.Attributes[m_Names.Val].ToString());

						linkedId = style.Get<string>(Keys.Caption);
						if (m_StyleIds.ContainsKey(linkedId) && m_StyleIds[style.Get<string>(Keys.Caption)] != null)
						{
							style.ParentStyle = m_StyleIds[style.Get<string>(Keys.Caption)];
						}
						break;
					case 1384:
						ReadBorderSet(child, style, resetNone);
						break;
					case 1386:
						style.Set<double>(Keys.Ascent, child.GetLength(m_Names.Measure) / 20d);
						break;
					case 1401:
						style.Set<MeasureAttribute>(Keys.SourceAttribute, ReadMeasure(child));
						break;
					case 1388:
						if (child.Attributes[m_Names.SealedFlag] != null)
						{
							style.Set<bool>(Keys.Sealed, child.Attributes[m_Names.SealedFlag].Type == 1);
						}
						break;
					case 1186:
						style.Set<ListStyle2>(Keys.BlockAlignment, (ListStyle2)child.Attributes[m_Names.Justification].Type);
						break;
					case 1385:
						ReadInsets(style, child);
						break;
					case 1389:
						style.Set<int>(Keys.VariantMask, ReadVariantMask(child));
						break;
				}
			}
			// This fallback applies only to a style that has no Title, no parent, and isn't the
			// default style or the document defaults. Because ReadStyle sets Title first, named
			// styles never get this base and only untitled styles, such as variants, do.
			if (!resetNone && !style.ContainsKey<string>(Keys.Title) && style.ParentStyle == null && m_DefaultStyles.ContainsKey(ParagraphKind.Table) && !object.ReferenceEquals(style, m_DefaultStyles[ParagraphKind.Table]) && !object.ReferenceEquals(style, m_DocumentDefaults))
			{
				style.BaseStyle = m_DefaultStyles[ParagraphKind.Table];
			}
		}

		/// <summary>
		/// Starts from 0x00FF, sets high bits from four input bits, then clears pairs of low bits.
		/// For example, bits 0x220 gives 0x8FF after the first step and 0x8CF after 0x30 is
		/// cleared.
		/// </summary>
		private int ReadVariantMask(IXmlNode node)
		{
			int bits = (int)((ElementNode)node).GetLength(m_Names.MaskBits);
			int mask = 0x00FF;
			mask |= (bits & 0x20) == 0 ? 0 : 0x800;
			mask |= (bits & 0x40) == 0 ? 0 : 0x400;
			mask |= (bits & 0x80) == 0 ? 0 : 0x200;
			mask |= (bits & 0x100) == 0 ? 0 : 0x100;
			// AND with ~0 leaves the mask unchanged when the flag bit is clear.
			mask &= (bits & 0x200) != 0 ? ~0x30 : ~0;
			mask &= (bits & 0x400) != 0 ? ~0xC0 : ~0;
			return mask;
		}

		/// <summary>
		/// Each side is read through ReadMeasure, so a side whose measure type isn't 2 or 4 stores
		/// NaN.
		/// </summary>
		private void ReadInsets(Style style, IXmlNode node)
		{
			foreach (IXmlNode child in node.Children)
			{
				switch (child.Name.LocalName.Id)
				{
					case 820:
						style.Set<double>(Keys.InsetTop, ReadMeasure(child).BaseValue);
						break;
					case 127:
						style.Set<double>(Keys.InsetBottom, ReadMeasure(child).BaseValue);
						break;
					case 429:
						style.Set<double>(Keys.InsetLeft, ReadMeasure(child).BaseValue);
						break;
					case 669:
						style.Set<double>(Keys.InsetRight, ReadMeasure(child).BaseValue);
						break;
				}
			}
		}

		/// <summary>
		/// Uses the same four child ids as ReadInsets, but stores them under the Clip keys in a
		/// different side order.
		/// </summary>
		private void ReadClip(Style style, IXmlNode node)
		{
			foreach (IXmlNode child in node.Children)
			{
				switch (child.Name.LocalName.Id)
				{
					case 820:
						style.Set<double>(Keys.ClipLeft, ReadMeasure(child).BaseValue);
						break;
					case 127:
						style.Set<double>(Keys.ClipRight, ReadMeasure(child).BaseValue);
						break;
					case 429:
						style.Set<double>(Keys.ClipTop, ReadMeasure(child).BaseValue);
						break;
					case 669:
						style.Set<double>(Keys.ClipBottom, ReadMeasure(child).BaseValue);
						break;
				}
			}
		}

		/// <summary>
		/// Builds an EdgeInsets with one border per recognised child. Sides that aren't present
		/// keep whatever the EdgeInsets constructor sets.
		/// </summary>
		public EdgeInsets ReadThickness(IXmlNode node)
		{
			EdgeInsets insets = new EdgeInsets();
			foreach (IXmlNode child in node.Children)
			{
				switch (child.Name.LocalName.Id)
				{
					case 820:
						insets.Top = ReadBorder(child);
						break;
					case 127:
						insets.Bottom = ReadBorder(child);
						break;
					case 669:
						insets.Right = ReadBorder(child);
						break;
					case 429:
						insets.Left = ReadBorder(child);
						break;
					case 990:
						insets.InsideHorizontal = ReadBorder(child);
						break;
					case 996:
						insets.InsideVertical = ReadBorder(child);
						break;
				}
			}
			return insets;
		}

		/// <summary>
		/// Maps an index to a bit at position 12 minus index and checks the bit in the order shown.
		/// For example, 1 gives 0x800 (Corner), 3 gives 0x200 (Edge), 7 gives 0x20 (Middle) and 5
		/// gives 0x80 (Side). 12 gives 1, which is None, and C# masks negative shift counts, so 13
		/// gives 1 &lt;&lt; 31, which is also None.
		/// </summary>
		public EdgeKind GetEdgeKind(int index)
		{
			int bit = 1 << (12 - index);
			if ((bit & 0x0C00) != 0)
				return EdgeKind.Corner;
			if ((bit & 0x0300) != 0)
				return EdgeKind.Edge;
			if ((bit & 0x0030) != 0)
				return EdgeKind.Middle;
			if ((bit & 0x00C0) != 0)
				return EdgeKind.Side;
			return EdgeKind.None;
		}

		/// <summary>
		/// The Marker value that ReadVariant sets picks an EdgeKind, and that kind decides which
		/// six keys receive the borders read from the children. Styles with no Marker use the None
		/// mapping, which stores only four borders.
		/// </summary>
		public void ReadBorders(IXmlNode node, Style style)
		{
			object value = null;
			EdgeKind kind = EdgeKind.None;

			// The stored Marker value is unboxed as int. ReadVariant stores a SectionKind, so this
			// cast relies on how Style.Values boxes that enum.
			if (style.Values.TryGetValue(Keys.Marker.Id, out value))
			{
				kind = GetEdgeKind((int)value);
			}

			Border top = null;
			Border left = null;
			Border bottom = null;
			Border right = null;
			Border innerStart = null;
			Border innerEnd = null;

			foreach (IXmlNode child in node.Children)
			{
				switch (child.Name.LocalName.Id)
				{
					case 820:
						top = ReadBorder(child);
						break;
					case 127:
						bottom = ReadBorder(child);
						break;
					case 669:
						right = ReadBorder(child);
						break;
					case 429:
						left = ReadBorder(child);
						break;
					case 1179:
						innerEnd = ReadBorder(child);
						break;
					case 1180:
						innerStart = ReadBorder(child);
						break;
				}
			}
			// Only borders that were actually present are written, so values set earlier on the
			// style survive for the sides that are missing.
			switch (kind)
			{
				case EdgeKind.Side:
					if (left != null)
						style.Set<Border>(Keys.TopOffset, left);
					if (right != null)
						style.Set<Border>(Keys.RightOffset, right);
					if (top != null)
						style.Set<Border>(Keys.LeftOffset, top);
					if (bottom != null)
						style.Set<Border>(Keys.BottomOffset, bottom);
					if (innerEnd != null)
						style.Set<Border>(Keys.RightRadius, innerEnd);
					if (innerStart != null)
						style.Set<Border>(Keys.LeftRadius, innerStart);
					break;
				case EdgeKind.Middle:
					if (left != null)
						style.Set<Border>(Keys.TopSpacing, left);
					if (right != null)
						style.Set<Border>(Keys.RightSpacing, right);
					if (top != null)
						style.Set<Border>(Keys.LeftSpacing, top);
					if (bottom != null)
						style.Set<Border>(Keys.BottomSpacing, bottom);
					if (innerEnd != null)
						style.Set<Border>(Keys.RightIndent, innerEnd);
					if (innerStart != null)
						style.Set<Border>(Keys.LeftIndent, innerStart);
					break;
				case EdgeKind.Edge:
					if (left != null)
						style.Set<Border>(Keys.LeftMargin, left);
					if (right != null)
						style.Set<Border>(Keys.BottomPadding, right);
					if (top != null)
						style.Set<Border>(Keys.TopPadding, top);
					if (bottom != null)
						style.Set<Border>(Keys.RightMargin, bottom);
					if (innerEnd != null)
						style.Set<Border>(Keys.BottomMargin, innerEnd);
					if (innerStart != null)
						style.Set<Border>(Keys.TopMargin, innerStart);
					break;
				case EdgeKind.Corner:
					if (left != null)
						style.Set<Border>(Keys.LeftGap, left);
					if (right != null)
						style.Set<Border>(Keys.BottomRadius, right);
					if (top != null)
						style.Set<Border>(Keys.TopRadius, top);
					if (bottom != null)
						style.Set<Border>(Keys.RightGap, bottom);
					if (innerEnd != null)
						style.Set<Border>(Keys.BottomGap, innerEnd);
					if (innerStart != null)
						style.Set<Border>(Keys.TopGap, innerStart);
					break;
				case EdgeKind.None:
					if (left != null)
						style.Set<Border>(Keys.LeftWidth, left);
					if (right != null)
						style.Set<Border>(Keys.BottomIndent, right);
					if (top != null)
						style.Set<Border>(Keys.TopIndent, top);
					if (bottom != null)
						style.Set<Border>(Keys.RightWidth, bottom);
					break;
			}
		}

		/// <summary>
		/// Stores each border child directly under a fixed key and keeps the resetNone flag for
		/// every border it reads.
		/// </summary>
		public void ReadBorderSet(IXmlNode node, Style style, bool resetNone)
		{
			foreach (IXmlNode child in node.Children)
			{
				switch (child.Name.LocalName.Id)
				{
					case 820:
						style.Set<Border>(Keys.LeftBorderWidth, ReadBorder(child, resetNone));
						break;
					case 127:
						style.Set<Border>(Keys.BottomBorderWidth, ReadBorder(child, resetNone));
						break;
					case 669:
						style.Set<Border>(Keys.RightBorderWidth, ReadBorder(child, resetNone));
						break;
					case 429:
						style.Set<Border>(Keys.TopBorderWidth, ReadBorder(child, resetNone));
						break;
					case 1179:
						style.Set<Border>(Keys.RightPadding, ReadBorder(child, resetNone));
						break;
					case 1180:
						style.Set<Border>(Keys.LeftPadding, ReadBorder(child, resetNone));
						break;
				}
			}
		}

		public Border ReadBorder(IXmlNode node)
		{
			return ReadBorder(node, false);
		}

		/// <summary>
		/// Type code 106 gives an empty white border with no width, space or shadow. Any other code
		/// reads size, space, shadow and colour from the attributes.
		/// </summary>
		public Border ReadBorder(IXmlNode node, bool resetNone)
		{
			Border border = new Border();
			border.Type = (AttributeValue)node.Attributes[m_Names.BorderType];
			// The border type attribute must be present. When it is missing, Type is null and
			// reading Type.Type fails.
			if (border.Type.Type != 106)
			{
				border.Width = (int)((ElementNode)node).GetLength(m_Names.BorderSize);
				border.Space = (int)((ElementNode)node).GetLength(m_Names.BorderSpace);
				border.Shadow = node.Attributes[m_Names.BorderShadow] != null && ((AttributeValue)node.Attributes[m_Names.BorderShadow]).Type == 4;
				border.Color = ReadColor(node, m_Names.Color);
			}
			else
			{
				border.Width = 0d;
				border.Space = 0d;
				border.Shadow = false;
				border.Color = new ColorValue(SRgbColorSpace.Instance, new double[] { 1d, 1d, 1d });
			}

			// With resetNone set, code 107 is rewritten to 106 "nil" after the width and colour
			// have already been read, so those values stay on the border.
			if (resetNone && border.Type.Type == 107)
			{
				border.Type = new AttributeValue(106, "nil");
			}
			return border;
		}

		/// <summary>
		/// Each recognised child sets keys on the style, and then the style is linked to a parent
		/// or a default. The parent argument isn't read here.
		/// </summary>
		public void ReadRunProperties(IXmlNode node, ContentElement parent, Style style)
		{
			foreach (ElementNode child in node.Children)
			{
				switch (child.Name.LocalName.Id)
				{
					case 731:
						// Each length is stored only when GetLength returns a number other than
						// NaN, so attributes that are absent leave earlier values in place.
						if (!double.IsNaN(child.GetLength(m_Names.WidthValue)))
						{
							style.Set<double>(Keys.Width, child.GetLength(m_Names.WidthValue));
						}
						if (!double.IsNaN(child.GetLength(m_Names.MinWidthValue)))
						{
							style.Set<double>(Keys.MinWidth, child.GetLength(m_Names.MinWidthValue));
						}
						if (!double.IsNaN(child.GetLength(m_Names.LineValue)))
						{
							style.Set<double>(Keys.LineHeight, child.GetLength(m_Names.LineValue));
						}
						if (child.Attributes[m_Names.LineRule] != null)
						{
							style.Set<LineSpacingKind>(Keys.Unit, (LineSpacingKind)((AttributeValue)child.Attributes[m_Names.LineRule]).Type);
						}
						// Unlike the lengths above, these two are guarded on the attribute being
						// present rather than on NaN.
						if (child.Attributes[m_Names.MaxWidthValue] != null)
						{
							style.Set<double>(Keys.MaxWidth, child.GetLength(m_Names.MaxWidthValue));
						}
						if (child.Attributes[m_Names.MaxHeightValue] != null)
						{
							style.Set<double>(Keys.MaxHeight, child.GetLength(m_Names.MaxHeightValue));
						}
						break;
					case 999:
						style.Set<bool>(Keys.Enabled, IsOn(child));
						break;
					case 1029:
						style.Set<bool>(Keys.Underline, child.Attributes[m_Names.OnOff] == null || ((AttributeValue)child.Attributes[m_Names.OnOff]).Type == 4);
						break;
					case 1176:
						// All four values are divided by 20 before they are stored.
						// InsertSectionContent multiplies Opacity, Scale and Spacing by 20 to get
						// back the raw lengths.
						if (!double.IsNaN(child.GetLength(m_Names.OpacityValue)))
						{
							style.Set<double>(Keys.Opacity, child.GetLength(m_Names.OpacityValue) / 20d);
						}
						if (!double.IsNaN(child.GetLength(m_Names.GapValue)))
						{
							style.Set<double>(Keys.Gap, child.GetLength(m_Names.GapValue) / 20d);
						}
						if (!double.IsNaN(child.GetLength(m_Names.SpacingValue)))
						{
							style.Set<double>(Keys.Spacing, child.GetLength(m_Names.SpacingValue) / 20d);
						}
						if (!double.IsNaN(child.GetLength(m_Names.ScaleValue)))
						{
							style.Set<double>(Keys.Scale, child.GetLength(m_Names.ScaleValue) / 20d);
						}
						break;
					case 1186:
						if (child.Attributes[m_Names.Justification] != null)
						{
							style.Set<ListStyle2>(Keys.Alignment, (ListStyle2)((AttributeValue)child.Attributes[m_Names.Justification]).Type);
						}
						break;
					case 1187:
						style.Set<bool>(Keys.Strikethrough, true);
						break;
					case 1188:
						style.Set<bool>(Keys.Visible, true);
						break;
					case 1229:
						style.Set<bool>(Keys.Justified, true);
						break;
					case 1266:
						ReadListIndex(child, style);
						break;
					case 1275:
						style.Set<bool>(Keys.Capitalized, true);
						break;
					case 1277:
						style.Set<EdgeInsets>(Keys.Margin, ReadThickness(child));
						break;
					case 1299:
						// Clears BaseStyle so that the Caption link made after the loop, or the
						// default fallback, decides the base.
						style.BaseStyle = null;
						style.Set<string>(Keys.Caption, child.Attributes[m_Names.Val].ToString());
						break;
					case 1341:
						style.Set<ColorValue>(Keys.Foreground, ReadShading(child));
						break;
					case 1368:
						style.Set<bool>(Keys.Collapsed, IsOn(child));
						break;
					case 1382:
						ReadTabs(child, style);
						break;
					case 1409:
						style.Set<TextAlign>(Keys.TextAlignment, (TextAlign)child.Attributes[m_Names.TextAlignment].Type);
						break;
					case 1464:
						style.Set<bool>(Keys.Shadow, true);
						break;
				}
			}

			// A Caption becomes the parent only when it names a style that has already been read
			// and whose Type is Paragraph. Otherwise the style may fall back to the Paragraph
			// default.
			if (style.ContainsKey<string>(Keys.Caption) && m_StyleIds.ContainsKey(style.Get<string>(Keys.Caption)) && m_StyleIds[style.Get<string>(Keys.Caption)].Type == ParagraphKind.Paragraph)
			{
				style.ParentStyle = m_StyleIds[style.Get<string>(Keys.Caption)];
			}
			if (!style.ContainsKey<string>(Keys.Title) && style.ParentStyle == null && m_DefaultStyles.ContainsKey(ParagraphKind.Paragraph) && !object.ReferenceEquals(style, m_DefaultStyles[ParagraphKind.Paragraph]) && !object.ReferenceEquals(style, m_DocumentDefaults))
			{
				style.BaseStyle = m_DefaultStyles[ParagraphKind.Paragraph];
			}
		}

		/// <summary>
		/// Builds a tab list from the children whose name id is 1381, with capacity for all
		/// children. It replaces any tab list the style already held under Anchor.
		/// </summary>
		private void ReadTabs(ElementNode node, Style style)
		{
			TabStopList tabs = new TabStopList(node.Children.Count);
			Tab tab;

			foreach (ElementNode child in node.Children)
			{
				if (child.NameId == 1381)
				{
					tab = new Tab();
					if (child.Attributes[m_Names.TabPosition] != null)
					{
						// Attributes that are missing leave the Tab defaults in place.
						tab.Position = ((LengthValue)child.Attributes[m_Names.TabPosition]).Value;
					}
					if (child.Attributes[m_Names.TabAlignment] != null)
					{
						tab.Alignment = (TabStopKind)child.Attributes[m_Names.TabAlignment].Type;
					}
					if (child.Attributes[m_Names.TabLeader] != null)
					{
						tab.Leader = (UnderlineStyle)child.Attributes[m_Names.TabLeader].Type;
					}
					tabs.Add(tab);
				}
			}
			style.Set<TabStopList>(Keys.Anchor, tabs);
		}

		/// <summary>
		/// The two numbers stored here are read back by InsertSectionContent, which uses Columns as
		/// the list id and Indent as the level.
		/// </summary>
		public void ReadListIndex(ElementNode node, Style style)
		{
			foreach (ElementNode child in node.Children)
			{
				switch (child.Name.LocalName.Id)
				{
					case 1175:
						style.Set<int>(Keys.Indent, (int)child.GetLength(m_Names.Number));
						break;
					case 1262:
						style.Set<int>(Keys.Columns, (int)child.GetLength(m_Names.Number));
						break;
				}
			}
		}

		/// <summary>
		/// A missing attribute counts as on. Otherwise only Type code 4 counts as on.
		/// </summary>
		private bool IsOn(IXmlNode node)
		{
			return node.Attributes[m_Names.OnOff] == null || ((AttributeValue)node.Attributes[m_Names.OnOff]).Type == 4;
		}

		/// <summary>
		/// A missing attribute gives white (1, 1, 1), Type 1 gives black (new double[3] is all
		/// zeros), and any other code gives the attribute's own colour.
		/// </summary>
		public ColorValue ReadColor(IXmlNode node, AttributeFactory attribute)
		{
			if (node.Attributes[attribute] == null)
				return new ColorValue(SRgbColorSpace.Instance, new double[] { 1d, 1d, 1d });

			if (node.Attributes[attribute].Type != 1)
				return ((ColorAttribute)node.Attributes[attribute]).Color;

			return new ColorValue(SRgbColorSpace.Instance, new double[3]);
		}

		/// <summary>
		/// Fills font-level keys from the children. It then links a parent only when the Caption
		/// names a Run-type style, and falls back first to the Run default and then to the document
		/// defaults.
		/// </summary>
		public void ReadFontProperties(IXmlNode node, Style style)
		{
			int flag;
			foreach (ElementNode child in node.Children)
			{
				switch (child.Name.LocalName.Id)
				{
					case 356:
						style.Set<bool>(Keys.Italic, IsOn(child));
						break;
					case 43:
						style.Set<bool>(Keys.Bold, IsOn(child));
						break;
					case 828:
						// A missing decoration attribute gives BorderLineStyle 12. The colour is
						// stored as null when its attribute is missing.
						style.Set<BorderLineStyle>(Keys.Decoration, (BorderLineStyle)(child.Attributes[m_Names.DecorationType] == null ? 12 : ((AttributeValue)child.Attributes[m_Names.DecorationType]).Type));
						style.Set<ColorValue>(Keys.Shading, child.Attributes[m_Names.Color] == null ? null : ((ColorAttribute)child.Attributes[m_Names.Color]).Color);
						break;
					case 3870:
						ReadFontFamily(style, child);
						break;
					case 1377:
						style.Set<double>(Keys.Ratio, child.GetLength(m_Names.RatioValue));
						break;
					case 170:
						style.Set<ColorValue>(Keys.BorderColor, ReadColor(child, m_Names.BorderColor));
						break;
					case 2175:
						style.Set<double>(Keys.Offset, child.GetLength(m_Names.RatioValue));
						break;
					case 731:
						style.Set<double>(Keys.Weight, child.GetLength(m_Names.WeightValue));
						break;
					case 3393:
						// Falls back to the second attribute when the first is missing. When both
						// are missing, reading Type fails.
						flag = child.Attributes[m_Names.FlagValue] == null ? child.Attributes[m_Names.FlagFallback].Type : child.Attributes[m_Names.FlagValue].Type;
						switch (flag)
						{
							case 2:
								style.Set<bool?>(Keys.Flag, true);
								break;
							case 3:
								style.Set<bool?>(Keys.Flag, false);
								break;
							default:
								style.Set<bool?>(Keys.Flag, null);
								break;
						}
						break;
					case 617:
						style.Set<double>(Keys.Position, child.GetLength(m_Names.PositionValue));
						break;
					case 3456:
						style.Set<EdgeInsets>(Keys.Border, new EdgeInsets(ReadBorder(child)));
						break;
					case 2100:
						// Both this child and the shading child write BackgroundColor, so the one
						// that comes last among the children wins.
						style.Set<ColorValue>(Keys.BackgroundColor, ReadThemeColor((AttributeValue)child.Attributes[m_Names.ThemeColor]));
						break;
					case 1341:
						style.Set<ColorValue>(Keys.BackgroundColor, ReadShading(child));
						break;
					case 1462:
						style.Set<double>(Keys.Percent, child.GetLength(m_Names.PercentValue));
						break;
					case 3882:
						style.Set<string>(Keys.Caption, child.Attributes[m_Names.Val].ToString());
						break;
					case 3497:
						style.Set<bool>(Keys.Frozen, IsOn(child));
						break;
					case 3926:
						style.Set<bool>(Keys.Locked, IsOn(child));
						break;
					case 417:
						if (child.Attributes[m_Names.Val] != null)
						{
							style.Set<string>(Keys.Tooltip, child.Attributes[m_Names.Val].ToString());
						}
						if (child.Attributes[m_Names.DescriptionValue] != null)
						{
							style.Set<string>(Keys.Description, child.Attributes[m_Names.DescriptionValue].ToString());
						}
						break;
					case 757:
						style.Set<bool>(Keys.Selectable, IsOn(child));
						break;
					case 3601:
						style.Set<bool>(Keys.Editable, IsOn(child));
						break;
					case 4012:
						style.Set<bool>(Keys.Superscript, IsOn(child));
						break;
					case 2607:
						style.Set<bool>(Keys.Pinned, IsOn(child));
						break;
				}
			}
			if (style.Get<string>(Keys.Caption) != null && m_StyleIds.ContainsKey(style.Get<string>(Keys.Caption)) && m_StyleIds[style.Get<string>(Keys.Caption)].Type == ParagraphKind.Run)
			{
				style.ParentStyle = m_StyleIds[style.Get<string>(Keys.Caption)];
			}
			// This check uses BaseStyle rather than ParentStyle, so a style that already has a
			// parent but no base can still receive the Run default as its base.
			if (!style.ContainsKey<string>(Keys.Title) && style.BaseStyle == null && m_DefaultStyles.ContainsKey(ParagraphKind.Run) && !object.ReferenceEquals(style, m_DefaultStyles[ParagraphKind.Run]) && !object.ReferenceEquals(style, m_DocumentDefaults))
			{
				style.BaseStyle = m_DefaultStyles[ParagraphKind.Run];
			}
			// A Run-type style that still has no base gets the document defaults, which may be
			// null when the defaults haven't been read yet.
			if (style.Type == ParagraphKind.Run && style.BaseStyle == null && !object.ReferenceEquals(style, m_DocumentDefaults))
			{
				style.BaseStyle = m_DocumentDefaults;
			}
		}

		/// <summary>
		/// Maps fixed codes to RGB triples with components of 0, 0.5, 0.75 or 1. Any unlisted code
		/// gives white.
		/// </summary>
		public ColorValue ReadThemeColor(AttributeValue value)
		{
			int code = value.Type;
			switch (code)
			{
				case 16:
					return new ColorValue(SRgbColorSpace.Instance, new double[] { 1, 1, 0 });
				case 10:
					return new ColorValue(SRgbColorSpace.Instance, new double[] { 0, 1, 0 });
				case 2:
					return new ColorValue(SRgbColorSpace.Instance, new double[] { 0, 1, 1 });
				case 12:
					return new ColorValue(SRgbColorSpace.Instance, new double[] { 1, 0, 1 });
				case 1:
					return new ColorValue(SRgbColorSpace.Instance, new double[] { 0, 0, 1 });
				case 14:
					return new ColorValue(SRgbColorSpace.Instance, new double[] { 1, 0, 0 });
				case 3:
					return new ColorValue(SRgbColorSpace.Instance, new double[] { 0, 0, 0.5 });
				case 8:
					return new ColorValue(SRgbColorSpace.Instance, new double[] { 0.5, 0, 0 });
				case 11:
					return new ColorValue(SRgbColorSpace.Instance, new double[] { 0.75, 0.75, 0.75 });
				case 5:
					return new ColorValue(SRgbColorSpace.Instance, new double[] { 0.5, 0.5, 0.5 });
				case 6:
					return new ColorValue(SRgbColorSpace.Instance, new double[] { 0, 0.5, 0 });
				case 7:
					return new ColorValue(SRgbColorSpace.Instance, new double[] { 0.5, 0, 0.5 });
				case 9:
					return new ColorValue(SRgbColorSpace.Instance, new double[] { 0.5, 0.5, 0 });
				case 0:
					return new ColorValue(SRgbColorSpace.Instance, new double[] { 0, 0, 0 });
				case 4:
					return new ColorValue(SRgbColorSpace.Instance, new double[] { 0, 0.5, 0.5 });
				default:
					return new ColorValue(SRgbColorSpace.Instance, new double[] { 1, 1, 1 });
			}
		}

		/// <summary>
		/// An explicit family attribute wins over a theme reference. Language and culture are read
		/// whether or not a family was found.
		/// </summary>
		public void ReadFontFamily(Style style, IXmlNode node)
		{
			if (node.Attributes[m_Names.FontAscii] != null)
			{
				style.Set<string>(Keys.FontFamily, ((StringAttribute)node.Attributes[m_Names.FontAscii]).Value);
			}
			else if (node.Attributes[m_Names.FontTheme] != null)
			{
				string themeFont;
				if ((themeFont = node.Attributes[m_Names.FontTheme].ToString()) != null)
				{
					// Only these two theme names are resolved, and any other name leaves
					// FontFamily unset. The theme field must have been loaded by LoadStyles, or
					// the lookup fails on null.
					switch (themeFont)
					{
						case "minorHAnsi":
							style.Set<string>(Keys.FontFamily, theme.MinorFont.Typeface);
							break;
						case "majorHAnsi":
							style.Set<string>(Keys.FontFamily, theme.MajorFont.Typeface);
							break;
					}
				}
			}
			if (node.Attributes[m_Names.FontLanguage] != null)
			{
				style.Set<string>(Keys.Language, ((StringAttribute)node.Attributes[m_Names.FontLanguage]).Value);
			}
			if (node.Attributes[m_Names.FontCulture] != null)
			{
				style.Set<string>(Keys.Culture, ((StringAttribute)node.Attributes[m_Names.FontCulture]).Value);
			}
		}

		/// <summary>
		/// Creates a fresh defaults style each time it is called, so a second defaults element
		/// replaces the first. For each of the two recognised children, only its first child is
		/// read.
		/// </summary>
		private void ReadDocumentDefaults(IXmlNode node)
		{
			m_DocumentDefaults = new Style();
			m_DocumentDefaults.Type = ParagraphKind.Document;

			foreach (IXmlNode child in node.Children)
			{
				switch (child.Name.LocalName.Id)
				{
					case 1290:
						if (child.Children.Count > 0)
							ReadRunProperties(child.Children[0], null, m_DocumentDefaults);
						break;
					case 1317:
						if (child.Children.Count > 0)
							ReadFontProperties(child.Children[0], m_DocumentDefaults);
						break;
				}
			}
		}

		/// <summary>
		/// Advances the counter for the node's list and level, then builds a generated row holding
		/// a tab, the label or template nodes, and a suffix. The row is inserted into target after
		/// its leading run of children whose source name id is 3472.
		/// </summary>
		internal void InsertSectionContent(IXmlNode node, ContentElement target)
		{
			if (target == null)
				return;

			Style nodeStyle = ((ElementNode)node).style;
			// These two values come from ReadListIndex. A missing key gives whatever Style.Get
			// returns by default.
			int listId = nodeStyle.Get<int>(Keys.Columns);
			int level = nodeStyle.Get<int>(Keys.Indent);

			Dictionary<int, ListInstance> lists = m_Formatter.SectionsById;
			// An existing counter is incremented at this level. A new counter is created but not
			// incremented on this first use.
			if (lists.ContainsKey(listId))
			{
				lists[listId].Increment(level);
			}
			else
			{
				lists.Add(listId, new ListInstance(listId));
			}

			// The counter is advanced even when no list style exists for the id, and in that case
			// no label is built.
			if (!m_Formatter.listBuilder.ListStyles.ContainsKey(listId))
				return;

			// The label, its tab and suffix make one inline run of the paragraph, laid out in its first line.
			ElementNode paragraph = new ElementNode(m_Names.RunName, node, node.Content);
			ElementNode tab = new ElementNode(m_Names.Tab, paragraph, node.Content);
			// The tab node gets a fixed TabWidth of 1.
			tab.Attributes[m_Names.TabWidth] = new LengthValue(1d);

			var definition = m_Formatter.listBuilder.ListStyles[listId][level];

			ElementNode suffix;
			// The suffix after the label is a space text node, an empty text node, or a tab
			// element, depending on the definition's TabStop. Unknown values fall through to a
			// tab.
			switch (definition.TabStop)
			{
				case TabKind.Space:
					suffix = new TextNode(m_Names.Text, paragraph, node.Content, " ", TextRunContainer.CharClass.Ascii);
					break;
				case TabKind.Nothing:
					suffix = new TextNode(m_Names.Text, paragraph, node.Content, "", TextRunContainer.CharClass.Ascii);
					break;
				case TabKind.Tab:
				default:
					suffix = new ElementNode(m_Names.Tab, paragraph, node.Content);
					break;
			}

			// The label carries the current counter value for this level along with the list's
			// styles and counter, and its text starts out empty.
			GeneratedElement label = new GeneratedElement(lists[listId][level], level, m_Formatter.listBuilder.ListStyles[listId], lists[listId],
				(QualifiedName)m_Names.ListLabel, paragraph, node.Content, "", TextRunContainer.CharClass.Ascii);
			paragraph.Children.Add(label);

			if (definition != null)
			{
				// Chains the list definition's style after the node's own style and resolves it
				// again.
				nodeStyle.NextStyle = definition.Style;
				nodeStyle.Resolve();
			}

			ContentElement row = new ContentElement(paragraph, m_Formatter, target, new List<ContentElement>(), ElementKind.Row, ContentKind.Flow);
			ContentElement labelElement = new ContentElement(label, m_Formatter, row, new List<ContentElement>(), ElementKind.Text, ContentKind.Flow);
			ContentElement tabElement = new ContentElement(tab, m_Formatter, row, new List<ContentElement>(), ElementKind.Tab, ContentKind.Flow);
			ContentElement suffixElement = new ContentElement(suffix, m_Formatter, row, new List<ContentElement>(),
				suffix.Name.LocalName.Id == 1381 ? ElementKind.Tab : ElementKind.None, ContentKind.Flow);
			// The tab element is attached first, then the label (or template nodes), then the
			// suffix, and this sets their order in the row.
			tabElement.AttachTo(row);

			// When the definition names a template, the template node is built into the row once
			// for each character of the row's source text instead of attaching the label element.
			if (definition.TemplateIndex != -1)
			{
				string text = m_Formatter.GetElementText(row.SourceNode);
				for (int i = 0; i < text.Length; i++)
				{
					IXmlNode template = m_Formatter.listBuilder.ListElements[definition.TemplateIndex];
					m_Formatter.BuildNodes(template, row, (List<ContentElement>)row.Children2, true);
				}
			}
			else
			{
				labelElement.AttachTo(row);
			}
			suffixElement.AttachTo(row);

			// The paragraph's style comes from a copy of the definition's run style when that has
			// values. Otherwise it is taken from the node's own run-properties element, so the
			// source node is not shared with another element.
			if (definition != null && definition.RunStyle != null && definition.RunStyle.Values.Count > 0)
			{
				paragraph.style = definition.RunStyle.Clone();
				paragraph.style.Element = paragraph;
			}
			else if (((ElementNode)node).SelectSingleNode(new QualifiedName[] { Names.Properties, Names.RunProperties }) != null)
			{
				paragraph.style = ((ElementNode)node).SelectSingleNode(new QualifiedName[] { Names.Properties, Names.RunProperties }).style;
			}

			if (definition != null && definition.Prefix != null)
			{
				// Indexing throws when the definition's Prefix is not a loaded style key.
				paragraph.style.ParentStyle = m_StyleIds[definition.Prefix];
			}

			paragraph.style.Resolve();

			if (definition.Style != null)
			{
				Style paragraphStyle = paragraph.style;

				TabStopList tabs;
				if (paragraphStyle.ContainsKey<TabStopList>(Keys.Anchor))
				{
					tabs = paragraphStyle.Get<TabStopList>(Keys.Anchor);
				}
				else
				{
					tabs = new TabStopList(2);
					paragraphStyle.Set<TabStopList>(Keys.Anchor, tabs);
				}

				TabStopKind tabKind = TabStopKind.Left;
				double position, hanging;
				// Values from the node are used when it has its own Opacity, with Scale preferred
				// over Spacing as the hanging amount. Otherwise both come from the definition
				// style, together with its alignment for the hanging tab.
				if (nodeStyle.Values.ContainsKey(Keys.Opacity.Id))
				{
					// Multiplying by 20 undoes the division in ReadRunProperties. For example, a
					// stored 36 gives a position of 720.
					position = nodeStyle.Get<double>(Keys.Opacity) * 20d;

					if (nodeStyle.Values.ContainsKey(Keys.Scale.Id))
						hanging = nodeStyle.Get<double>(Keys.Scale) * 20d;
					else
						hanging = nodeStyle.Get<double>(Keys.Spacing) * 20d;
				}
				else
				{
					position = definition.Style.Get<double>(Keys.Opacity) * 20d;
					tabKind = definition.Alignment;
					hanging = definition.Style.Get<double>(Keys.Spacing) * 20d;
				}

				// Adds a Left tab at the position and a second tab at the position minus the
				// hanging amount, then sorts them. For example, 720 and 360 give tabs at 360 and
				// 720.
				tabs.InsertLeadingTab(position, TabStopKind.Left);
				tabs.InsertLeadingTab(position - hanging, tabKind);
				tabs.Sort();
			}

			List<ContentElement> leading = new List<ContentElement>();
			List<ContentElement> trailing = new List<ContentElement>();
			bool atStart = true;
			// Collects the unbroken leading children whose source name id is 3472. The first child
			// that doesn't match ends the leading run, and it and everything after it are kept as
			// trailing.
			foreach (ContentElement child in target.Children2)
			{
				if (atStart && child.SourceNode != null && child.SourceNode.Name.Id == 3472)
				{
					leading.Add(child);
				}
				else
				{
					trailing.Add(child);
					atStart = false;
				}
			}
			leading.Add(row);
			// Rebuilds the child list as the leading children, then the new row, then the trailing
			// children, keeping the original order of each group.
			target.Children2.Clear();
			foreach (ContentElement child in leading)
			{
				target.Children2.Add(child);
			}
			foreach (ContentElement child in trailing)
			{
				target.Children2.Add(child);
			}
		}

		/// <summary>
		/// Reads page-level children into the style. Rotation and Skew are cut to int before being
		/// stored as double.
		/// </summary>
		internal void ReadPageProperties(IXmlNode node, Style style)
		{
			foreach (IXmlNode child in node.Children)
			{
				switch (child.Name.LocalName.Id)
				{
					case 1020:
						style.Set<int>(Keys.StateBits, (int)((ElementNode)child).GetLength(m_Names.Bits));
						break;
					case 1386:
						style.Set<double>(Keys.Ascent, ((ElementNode)child).GetLength(m_Names.Measure) / 20d);
						break;
					case 3225:
						style.Set<double>(Keys.Rotation, (int)((ElementNode)child).GetLength(m_Names.Number));
						break;
					case 3224:
						style.Set<double>(Keys.Skew, (int)((ElementNode)child).GetLength(m_Names.Number));
						break;
					case 3397:
						style.Set<double>(Keys.Shear, ReadMeasure(child).Value);
						break;
					case 3384:
						// Size is divided by 20 the same way as Ascent. For example, a raw 480 is
						// stored as 24.
						style.Set<double>(Keys.Size, ((ElementNode)child).GetLength(m_Names.Number) / 20d);
						if (child.Attributes[m_Names.SizeUnit] != null)
						{
							style.Set<LineSpacingKind>(Keys.ContentUnit, (LineSpacingKind)child.Attributes[m_Names.SizeUnit].Type);
						}
						break;
					case 3396:
						style.Set<LengthValue>(Keys.ClassRef, ReadMeasure(child));
						break;
				}
			}
		}

		/// <summary>
		/// The values returned by GetEdgeKind, which pick the key set that ReadBorders writes
		/// borders into.
		/// </summary>
		public enum EdgeKind : int
		{
			Corner = 0,
			Edge = 1,
			Middle = 2,
			Side = 3,
			None = 4,
		}
	}
}
