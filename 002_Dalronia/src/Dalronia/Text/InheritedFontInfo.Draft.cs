/*
 * Builds immutable TextStyle values for XML nodes by holding a mutable copy of a style, changing
 * it from node attributes, and then taking a snapshot. A caller typically runs ApplyInherited,
 * then ApplyAttributes, then Create. ApplyAttributes sends known attribute ids to the Apply*
 * methods and other ids to handlers registered with SetAttributeActivation; line-height parts are
 * gathered and resolved last. The value keyword (attribute type 0) copies from InheritedStyle,
 * which is overrideStyle when set, otherwise baseStyle. Create can share equal results through a
 * counted Set, then resets the builder to baseStyle. The builder also acts as an
 * IAttributeEvaluator, so lengths are resolved relative to its font size and its size field.
 */
namespace Dalronia.Text
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using Dalronia.Collections;
	using Dalronia.Fonts;
	using Dalronia.Publisher.Configuration;
	using Dalronia.Xml;
	using Dalronia.Xml.Attributes;
	using BoxFrame = Dalronia.TextData.SimpleFuzzy;
	using BoxDataBuilder = Dalronia.TextData.Data.TriangularBuilder;
	using Bounds = Dalronia.Text.CharacterGroup;
	using IAttribute = Dalronia.Xml.IAttribute;
	using AttributeFactory = Dalronia.Xml.AttributeFactory;
	using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using IntegerAttribute = Dalronia.Xml.Attributes.IntegerAttribute;
	using FillRule = Dalronia.Xml.Attributes.FillRule;

	partial class TextStyle
	{
		/// <summary>
		/// Inherits TextStyle so it can write the base fields directly, and so a builder can be
		/// compared with finished styles when Create looks for an equal entry in the set.
		/// </summary>
		public class StyleBuilder : TextStyle, IAttributeEvaluator
		{
			/// <summary>
			/// Shared store of finished styles with a use count per entry. When it is null, Create
			/// makes a new instance on every call.
			/// </summary>
			private readonly Set<TextStyle> set;
			private TextStyle baseStyle;
			/// <summary>
			/// Extra handlers keyed by attribute id. ApplyAttributes only looks here for ids that
			/// its own switch does not handle.
			/// </summary>
			private readonly TagMap<int, AttributeHandler> mappings;
			private IAttributeEvaluator resolver;
			/// <summary>
			/// When non-null, this replaces baseStyle as the source for inherited values, but Reset
			/// and Create still go back to baseStyle.
			/// </summary>
			internal TextStyle overrideStyle;
			/// <summary>
			/// Base length for the None and Factor units, used both in the style evaluator and in
			/// LengthResolver.
			/// </summary>
			private readonly double size;
			private readonly PublisherFontSettings fontSettings;
			/// <summary>
			/// Multiplier on FontSize for the default line height; with FontSize 10 the default is
			/// 10 * 1.2 = 12.
			/// </summary>
			double lineHeightFactor = 1.2;

			/// <summary>
			/// The base constructor stores the two builders; the FontDescriptor and LayoutData
			/// properties cast them back. Reset runs before mappings is assigned, which works
			/// because Set never reads mappings. With a null baseStyle the fields keep the
			/// TextStyle initial values (explicitLength NaN, isSynthetic true).
			/// </summary>
			public StyleBuilder(Set<TextStyle> set, TextStyle baseStyle, BoxFrame.SimpleBuilder layoutData, FontDescriptor.FontDescriptorBuilder fontDescriptor, PublisherFontSettings fontSettings, double size) : base(layoutData, fontDescriptor)
			{
				this.set = set;
				this.fontSettings = fontSettings;
				this.size = size;
				this.baseStyle = baseStyle;
				Reset();
				mappings = new TagMap<int, AttributeHandler>();
			}

			public IAttributeEvaluator Resolver
			{
				get { return resolver; }
				set { resolver = value; }
			}

			/// <summary>
			/// The first handler for an id is stored as is; later ones are joined with
			/// Delegate.Combine, so all of them run in the order they were registered. Adding the
			/// same delegate twice makes it run twice.
			/// </summary>
			public void SetAttributeActivation(int hash, AttributeHandler handler)
			{
				AttributeHandler holder;
				if (!mappings.TryGetValue(hash, out holder))
				{
					mappings.Add(hash, handler);
				}
				else
				{
					mappings[hash] = (AttributeHandler) Delegate.Combine(mappings[hash], handler);
				}
			}

			public TextStyle BaseStyle
			{
				get { return baseStyle; }
				set { baseStyle = value; }
			}

			/// <summary>
			/// These `new` properties hide the read-only base properties, adding setters that write
			/// the same backing fields.
			/// </summary>
			public new TextAlignment2 Variant
			{
				get { return variant; }
				set { variant = value; }
			}

			public new TextDirection Width
			{
				get { return width; }
				set { width = value; }
			}

			public new bool IsFlagged
			{
				get { return isFlagged; }
				set { isFlagged = value; }
			}

			public new TextDecoration Decoration
			{
				get { return decoration; }
				set { decoration = value; }
			}

			public new FontDescriptor.FontDescriptorBuilder FontDescriptor
			{
				get { return (FontDescriptor.FontDescriptorBuilder) fontDescriptor; }
			}

			public new Bounds Paint
			{
				get { return paint; }
				set { paint = value; }
			}

			public new double FontSize
			{
				get { return fontSize; }
				set { fontSize = value; }
			}

			public new double ExplicitLength
			{
				get { return explicitLength; }
				set { explicitLength = value; }
			}

			public new bool IsSynthetic
			{
				get { return isSynthetic; }
				set { isSynthetic = value; }
			}

			public new bool HasOutline
			{
				get { return hasOutline; }
				set { hasOutline = value; }
			}

			public new TextFlags Flags
			{
				get { return flags; }
				set { flags = value; }
			}

			public new BoxFrame.SimpleBuilder LayoutData
			{
				get { return (BoxFrame.SimpleBuilder) layoutData; }
			}

			/// <summary>
			/// Copies every field from newValue. The font descriptor and layout data are copied
			/// into this builder's own builder objects, because those references are readonly. A
			/// null newValue leaves the builder unchanged.
			/// </summary>
			public void Set(TextStyle newValue, int clearPreventFlag)
			{
				if (newValue == null)
				{
					return;
				}
				variant = newValue.variant;
				width = newValue.width;
				isFlagged = newValue.isFlagged;
				decoration = newValue.decoration;
				FontDescriptor.Set(newValue.fontDescriptor);
				fontSize = newValue.fontSize;
				explicitLength = newValue.explicitLength;
				isSynthetic = newValue.isSynthetic;
				hasOutline = newValue.hasOutline;
				flags = newValue.flags;
				LayoutData.Set(newValue.layoutData, 0);
				paint = newValue.paint;
			}

			public void Reset()
			{
				Set(baseStyle, 0);
			}

			/// <summary>
			/// Looks up an entry equal to the builder's current fields. On a match, it returns the
			/// stored instance and increments its count. Otherwise, it stores a new TextStyle with
			/// fresh snapshots of the layout and font builders and a count of 1. Because
			/// TextStyle.Equals compares explicitLength with Equals, two NaN values still match.
			/// The final Reset means attributes must be applied again before the next Create.
			/// </summary>
			public TextStyle Create()
			{
				TextStyle result;
				if (set != null)
				{
					int hashCode = set.GetHashCode(this), index = set.FindEntry(this, hashCode);
					if (index == -1)
					{
						result = new TextStyle(this, LayoutData.Create(), FontDescriptor.Create());
						set.AddEntry(hashCode, result, 1);
					}
					else
					{
						result = set.Entries[index].Key;
						set.Entries[index].value++;
					}
				}
				else
				{
					result = new TextStyle(this, LayoutData.Create(), FontDescriptor.Create());
				}
				Reset();
				return result;
			}

			/// <summary>
			/// When node is null or the Depth bit with value 4 is clear, the whole inherited style
			/// is copied, including isSynthetic and layout data. Otherwise, CopyStyle copies only
			/// the font, text mode, flags, decoration and paint, and leaves the other fields as
			/// they were.
			/// </summary>
			public void ApplyInherited(IXmlNode node)
			{
				if (node == null || (node.Depth & 4) == 0)
				{
					Set(InheritedStyle, 0);
					return;
				}
				CopyStyle(InheritedStyle);
			}

			/// <summary>
			/// Attributes are applied in the order the node lists them, so a later attribute
			/// overrides an earlier one; for example, a font-size id after the font group id
			/// replaces the size the group set. Line height is resolved after the loop so that it
			/// uses the final FontSize whatever the attribute order, and it runs even when no
			/// line-height attribute is present, which sets the default.
			/// </summary>
			public void ApplyAttributes(IXmlNode node)
			{
				if (node != null && (node.Depth & 4) != 0)
				{
					IAttribute minimum = null, optimum = null, maximum = null;
					AttributeFactory lineHeightName = null;
					AttributeHandler handler;
					foreach (KeyValuePair<AttributeFactory, IAttribute> pair in node.Attributes)
					{
						switch (pair.Key.Id)
						{
							case 289:
								ApplyFontGroup(pair.Value, ref minimum, ref optimum, ref maximum);
								continue;
							case 296:
								ApplyFontFamilies(pair.Value);
								continue;
							case 298:
								ApplyFontSize(pair.Value);
								continue;
							case 299:
								ApplyExplicitLength(pair.Value);
								continue;
							case 301:
								ApplyFontStyle(pair.Value);
								continue;
							case 302:
								ApplyFontVariant(pair.Value);
								continue;
							case 303:
								ApplyFontWeight(pair.Value);
								continue;
							case 806:
								ApplyFlags(pair.Value);
								continue;
							case 443:
								// One value fills all three parts. A later id in the loop can
								// still override a single part, and lineHeightName keeps the key
								// of the last line-height id seen.
								minimum = optimum = maximum = pair.Value;
								lineHeightName = pair.Key;
								continue;
							case 446:
								minimum = pair.Value;
								lineHeightName = pair.Key;
								continue;
							case 447:
								optimum = pair.Value;
								lineHeightName = pair.Key;
								continue;
							case 445:
								maximum = pair.Value;
								lineHeightName = pair.Key;
								continue;
							case 864:
								ApplyTextMode(pair.Value);
								continue;
							case 811:
								ApplyDecoration(pair.Value);
								continue;
							case 706:
								// This id is skipped entirely, so a handler registered for it in
								// mappings never runs.
								continue;
						}
						if (mappings.TryGetValue(pair.Key.Id, out handler))
						{
							handler(this, pair, node);
						}
					}
					ApplyLineHeight(minimum, optimum, maximum, node, lineHeightName);
				}
			}

			/// <summary>
			/// FontDescriptor.Set copies the whole descriptor (style, weight, families and the
			/// rest), so inherited families replace any the builder had.
			/// </summary>
			[EditorBrowsable(EditorBrowsableState.Never)]
			private void CopyFont(TextStyle value)
			{
				FontDescriptor.Set(value.FontDescriptor);
				FontSize = value.FontSize;
				ExplicitLength = value.ExplicitLength;
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			private void CopyTextMode(TextStyle value)
			{
				HasOutline = value.HasOutline;
				IsFlagged = value.IsFlagged;
				this.Variant = value.Variant;
				this.Width = value.Width;
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			private void CopyFlags(TextStyle value)
			{
				Flags = value.Flags;
			}

			/// <summary>
			/// Leaves isSynthetic and the layout data untouched, which is how ApplyInherited
			/// differs from Set.
			/// </summary>
			[EditorBrowsable(EditorBrowsableState.Never)]
			private void CopyStyle(TextStyle value)
			{
				CopyFont(value);
				CopyTextMode(value);
				CopyFlags(value);
				this.Decoration = value.Decoration;
				paint = value.paint;
			}

			public TextStyle InheritedStyle
			{
				get { return overrideStyle ?? baseStyle; }
				set { overrideStyle = value; }
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			public void ApplyFontGroup(IAttribute font, ref IAttribute minimum, ref IAttribute optimum, ref IAttribute maximum)
			{
				if (font != null)
				{
					switch (font.Type)
					{
						case 0:
						case 1:
						case 2:
						case 3:
						case 4:
						case 5:
						case 6:
							CopyFont(InheritedStyle);
							return;
						case -5:
						{
							CopyFont(baseStyle);
							ListAttribute list = (ListAttribute) font;
							ApplyFontStyle(list.Items[0]);
							ApplyFontVariant(list.Items[1]);
							ApplyFontWeight(list.Items[2]);
							ApplyFontSize(list.Items[3]);
							minimum = optimum = maximum = list.Items[4];
							ApplyFontFamilies(list.Items[5]);
							break;
						}
					}
				}
			}

			/// <summary>
			/// Only a list value has any effect. Items are processed in order, so later items win:
			/// type 1 clears all four options, so for example [1, 2] leaves only Option1 set, while
			/// [2, 1] leaves none.
			/// </summary>
			public void ApplyFlags(IAttribute attributeValue)
			{
				if (attributeValue != null && attributeValue.Type == -5)
				{
					ListAttribute list = (ListAttribute) attributeValue;
					foreach (IAttribute item in list.Items)
					{
						switch (item.Type)
						{
							case 1:
								flags &= ~(TextFlags.Option1 | TextFlags.Option2 | TextFlags.Option3 | TextFlags.Option4);
								break;
							case 2:
								flags |= TextFlags.Option1;
								break;
							case 3:
								flags &= ~TextFlags.Option1;
								break;
							case 4:
								flags |= TextFlags.Option3;
								break;
							case 5:
								flags &= ~TextFlags.Option3;
								break;
							case 6:
								flags |= TextFlags.Option2;
								break;
							case 7:
								flags &= ~TextFlags.Option2;
								break;
							case 8:
								flags |= TextFlags.Option4;
								break;
							case 9:
								flags &= ~TextFlags.Option4;
								break;
						}
					}
				}
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			public void ApplyFontSize(IAttribute attributeValue)
			{
				if (attributeValue != null)
				{
					switch (attributeValue.Type)
					{
						case 1:
							FontSize = fontSettings.DefaultFontSize / Math.Pow(fontSettings.FontSizeScale, 3.0);
							return;
						case 2:
							FontSize = fontSettings.DefaultFontSize / Math.Pow(fontSettings.FontSizeScale, 2.0);
							return;
						case 3:
							FontSize = fontSettings.DefaultFontSize / fontSettings.FontSizeScale;
							return;
						case 4:
							FontSize = fontSettings.DefaultFontSize;
							return;
						case 5:
							FontSize = fontSettings.DefaultFontSize * fontSettings.FontSizeScale;
							return;
						case 6:
							FontSize = fontSettings.DefaultFontSize * Math.Pow(fontSettings.FontSizeScale, 2.0);
							return;
						case 7:
							FontSize = fontSettings.DefaultFontSize * Math.Pow(fontSettings.FontSizeScale, 3.0);
							return;
						case 8:
							FontSize = InheritedStyle.FontSize * fontSettings.FontSizeScale;
							return;
						case 9:
							FontSize = InheritedStyle.FontSize / fontSettings.FontSizeScale;
							return;
						case 0:
							FontSize = InheritedStyle.FontSize;
							return;
						case -1:
						{
							double length = ((LengthAttribute) attributeValue).GetLength(AttributeKind.Scale, new LengthResolver(size, resolver), InheritedStyle);
							if (length > 0.0)
							{
								FontSize = length;
							}
							return;
						}
					}
				}
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			public void ApplyFontStyle(IAttribute attributeValue)
			{
				if (attributeValue != null)
				{
					switch (attributeValue.Type)
					{
						case 1:
							FontDescriptor.Style = FontStyle.Normal;
							return;
						case 3:
							FontDescriptor.Style = FontStyle.Italic;
							return;
						case 2:
							FontDescriptor.Style = FontStyle.Oblique;
							return;
						case 4:
							FontDescriptor.Style = FontStyle.BackSlanted;
							return;
						case 0:
							FontDescriptor.Style = InheritedStyle.FontDescriptor.Style;
							return;
					}
				}
			}

			/// <summary>
			/// Writes the descriptor's Smoothing field; type 0 takes the inherited value, and other
			/// types change nothing.
			/// </summary>
			[EditorBrowsable(EditorBrowsableState.Never)]
			public void ApplyFontVariant(IAttribute attributeValue)
			{
				if (attributeValue != null)
				{
					switch (attributeValue.Type)
					{
						case 1:
							FontDescriptor.Smoothing = FontSmoothing.Normal;
							return;
						case 2:
							FontDescriptor.Smoothing = FontSmoothing.SmallCaps;
							return;
						case 0:
							FontDescriptor.Smoothing = InheritedStyle.FontDescriptor.Smoothing;
							return;
					}
				}
			}

			/// <summary>
			/// Keywords map to 400 and 700, or step from the inherited weight. An explicit integer
			/// is accepted only if it is a multiple of 100 from 100 to 900, so 450 or 1000 keep the
			/// previous weight.
			/// </summary>
			[EditorBrowsable(EditorBrowsableState.Never)]
			public void ApplyFontWeight(IAttribute attributeValue)
			{
				if (attributeValue != null)
				{
					switch (attributeValue.Type)
					{
						case 2:
							FontDescriptor.Weight = 700;
							return;
						case 1:
							FontDescriptor.Weight = 400;
							return;
						case 4:
							FontDescriptor.Weight = FontWeight.GetLighter(InheritedStyle.FontDescriptor.Weight);
							return;
						case 3:
							FontDescriptor.Weight = FontWeight.GetBolder(InheritedStyle.FontDescriptor.Weight);
							return;
						case 0:
							FontDescriptor.Weight = InheritedStyle.FontDescriptor.Weight;
							return;
						case -3:
						{
							int value = ((IntegerAttribute) attributeValue).Value;
							if (value % 100 == 0 && value >= 100 && value <= 900)
							{
								FontDescriptor.Weight = value;
							}
							return;
						}
					}
				}
			}

			/// <summary>
			/// A non-list value only matters when it is type 0, which copies the inherited family
			/// list; any other single value leaves the families as they are.
			/// </summary>
			[EditorBrowsable(EditorBrowsableState.Never)]
			public void ApplyFontFamilies(IAttribute attributeValue)
			{
				if (attributeValue != null)
				{
					if (attributeValue.Type != -5)
					{
						if (attributeValue.Type != 0)
						{
							return;
						}
						FontDescriptor.Families.Set(InheritedStyle.FontDescriptor.Families);
						return;
					}
					// A list replaces the families; it does not append to them. Items of any other
					// type are skipped. The generic keywords (1 serif, 2 sans-serif, 3 cursive, 4 fantasy, 5 monospace)
					// go in as the FontCharset values TextFormat.StyleBuilder gives them.
					FontDescriptor.Families.Reset();
					foreach (IAttribute family in ((ListAttribute) attributeValue).Items)
					{
						switch (family.Type)
						{
							case 3:
								FontDescriptor.Families.Add(FontCharset.Italic2);
								break;
							case 4:
								FontDescriptor.Families.Add(FontCharset.Serif);
								break;
							case 5:
								FontDescriptor.Families.Add(FontCharset.Monospace);
								break;
							case 2:
								FontDescriptor.Families.Add(FontCharset.Width2);
								break;
							case 1:
								FontDescriptor.Families.Add(FontCharset.Weight);
								break;
							case -2:
								// Each type -2 item adds its ToString text as a family name.
								FontDescriptor.Families.Add(((object) family).ToString());
								break;
						}
					}
				}
			}

			/// <summary>
			/// Changing this affects only later ApplyLineHeight calls; styles that were already
			/// built keep their computed line height.
			/// </summary>
			public double LineHeightFactor
			{
				get { return lineHeightFactor; }
				set { lineHeightFactor = value; }
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			private void ApplyLineHeight(IAttribute minimum, IAttribute optimum, IAttribute maximum, IXmlNode node, AttributeFactory lineHeightName)
			{
				BoxDataBuilder data = LayoutData.Data;
				if (minimum == null && optimum == null && maximum == null)
				{
					// With no parts given, all three bounds get the same default; with FontSize 10
					// that is 12.
					data.Set(lineHeightFactor * FontSize, true, true, true, 1);
					return;
				}
				bool inherited = false;
				if (minimum != null)
				{
					switch (minimum.Type)
					{
						case 0:
							minimum = lineHeightName.GetEffectiveValue(node, minimum);
							inherited = true;
							break;
						case 1:
							data.UpdateLow(lineHeightFactor * FontSize, 1);
							break;
						case -1:
						{
							double length = ((LengthAttribute) minimum).GetLength(AttributeKind.Scale, this, LengthContext.Style);
							if (!double.IsNaN(length))
							{
								data.UpdateLow(length, 1);
							}
							break;
						}
					}
				}
				if (optimum != null)
				{
					switch (optimum.Type)
					{
						case 0:
							optimum = lineHeightName.GetEffectiveValue(node, optimum);
							inherited = true;
							break;
						case 1:
							data.UpdateMode(lineHeightFactor * FontSize, 1);
							break;
						case -1:
						{
							double length = ((LengthAttribute) optimum).GetLength(AttributeKind.Scale, this, LengthContext.Style);
							if (!double.IsNaN(length))
							{
								data.UpdateMode(length, 1);
							}
							break;
						}
					}
				}
				if (maximum != null)
				{
					switch (maximum.Type)
					{
						case 0:
							maximum = lineHeightName.GetEffectiveValue(node, maximum);
							inherited = true;
							break;
						case 1:
							data.UpdateHigh(lineHeightFactor * FontSize, 1);
							break;
						case -1:
						{
							double length = ((LengthAttribute) maximum).GetLength(AttributeKind.Scale, this, LengthContext.Style);
							if (!double.IsNaN(length))
							{
								data.UpdateHigh(length, 1);
							}
							break;
						}
					}
				}
				if (inherited)
				{
					ApplyLineHeight(minimum, optimum, maximum, node, lineHeightName);
				}
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			private void ApplyExplicitLength(IAttribute attributeValue)
			{
				if (attributeValue != null)
				{
					switch (attributeValue.Type)
					{
						case 1:
							ExplicitLength = double.NaN;
							return;
						case 0:
							ExplicitLength = InheritedStyle.ExplicitLength;
							return;
						case -1:
							ExplicitLength = ((LengthAttribute) attributeValue).GetLength(AttributeKind.None, null, null);
							return;
					}
				}
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			private void ApplyFontStretch(IAttribute attributeValue)
			{
				if (attributeValue != null)
				{
					switch (attributeValue.Type)
					{
						case 4:
							FontDescriptor.Size = 50.0;
							return;
						case 5:
							FontDescriptor.Size = 62.5;
							return;
						case 6:
							FontDescriptor.Size = 75.0;
							return;
						case 7:
							FontDescriptor.Size = 87.5;
							return;
						case 1:
							FontDescriptor.Size = 100.0;
							return;
						case 8:
							FontDescriptor.Size = 112.5;
							return;
						case 9:
							FontDescriptor.Size = 125.0;
							return;
						case 10:
							FontDescriptor.Size = 150.0;
							return;
						case 11:
							FontDescriptor.Size = 200.0;
							return;
						case 2:
							FontDescriptor.Size = FontStretch.GetNextWider((float)InheritedStyle.FontDescriptor.Size);
							return;
						case 3:
							FontDescriptor.Size = FontStretch.GetNextNarrower((float)InheritedStyle.FontDescriptor.Size);
							return;
						case 0:
							FontDescriptor.Size = (float)InheritedStyle.FontDescriptor.Size;
							return;
					}
				}
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			private void ApplyTextMode(IAttribute attributeValue)
			{
				if (attributeValue != null)
				{
					switch (attributeValue.Type)
					{
						case 0:
							CopyTextMode(InheritedStyle);
							return;
						case 1:
							this.Width = TextDirection.Space;
							IsFlagged = true;
							this.Variant = TextAlignment2.End2;
							HasOutline = true;
							return;
						case 2:
							this.Width = TextDirection.Break;
							IsFlagged = false;
							this.Variant = TextAlignment2.Start2;
							HasOutline = false;
							return;
						case 3:
							this.Width = TextDirection.Space;
							IsFlagged = true;
							this.Variant = TextAlignment2.End2;
							HasOutline = false;
							return;
					}
				}
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			private void ApplyDecoration(IAttribute attributeValue)
			{
				if (attributeValue != null)
				{
					switch (attributeValue.Type)
					{
						case 1:
							this.Decoration = TextDecoration.Capitalize;
							return;
						case 3:
							this.Decoration = TextDecoration.Lowercase;
							return;
						case 4:
							this.Decoration = TextDecoration.None;
							return;
						case 2:
							this.Decoration = TextDecoration.Uppercase;
							return;
						case 0:
							this.Decoration = InheritedStyle.Decoration;
							return;
					}
				}
			}

			/// <summary>
			/// Maps a relative unit to its base length and rewrites the kind to Scale, so UnitMath
			/// then sees only absolute kinds. Factor uses size, None and Em use fontSize, and
			/// Percent uses fontSize / 100; for example, fontSize 16 with Percent gives 0.16. Other
			/// kinds are left unchanged and give 1.
			/// </summary>
			private double GetOverriddenAttributeLengthDirection(ref AttributeKind maybeAttribute)
			{
				switch (maybeAttribute)
				{
				case AttributeKind.Factor:
					maybeAttribute = AttributeKind.Scale;
					return this.size;
				case AttributeKind.None:
				case AttributeKind.Em:
					maybeAttribute = AttributeKind.Scale;
					return this.fontSize;
				case AttributeKind.Percent:
					maybeAttribute = AttributeKind.Scale;
					return this.fontSize / 100;
				}
				return 1;
			}

			/// <summary>
			/// The state must be a boxed LengthContext. In the Style context the result includes
			/// the ratio of the two base lengths before the UnitMath factor is applied, so em and
			/// percent in line heights follow this builder's current FontSize.
			/// </summary>
			double IAttributeEvaluator.GetScaledValue(AttributeKind min, AttributeKind max, object state)
			{
				double num = 1;
				LengthContext context = (LengthContext) state;
				if (context == LengthContext.Style)
				{
					num = GetOverriddenAttributeLengthDirection(ref min) / this.GetOverriddenAttributeLengthDirection(ref max);
				}
				return num * UnitMath.GetFactor(min, max);
			}

			/// <summary>
			/// Passes this builder as the evaluator, so nested conversions come back through
			/// GetScaledValue.
			/// </summary>
			double IAttributeEvaluator.GetOperandValue(AttributeKind min, AttributeKind max, FillRule action, out AttributeKind effectiveMaxDirection, object state)
			{
				return UnitMath.ConvertFallback(min, max, action, out effectiveMaxDirection, this, state);
			}

			/// <summary>
			/// Always returns null, so no function-style attribute is evaluated through this
			/// builder.
			/// </summary>
			IAttribute IAttributeEvaluator.SelectAttribute(IAttribute[] array, Tag owner, object state)
			{
				return null;
			}

			/// <summary>
			/// Used by ApplyFontSize. Em and percent are measured against the fontSize of the
			/// TextStyle given as state, which is the inherited style, rather than the builder's
			/// own size being computed. None and Factor use the size captured at construction, and
			/// every other kind is passed to the outer resolver.
			/// </summary>
			private class LengthResolver : IAttributeEvaluator
			{
				private double size;
				private IAttributeEvaluator resolver;

				public LengthResolver(double size, IAttributeEvaluator resolver)
				{
					this.size = size;
					this.resolver = resolver;
				}

				public double GetScaledValue(AttributeKind min, AttributeKind max, object state)
				{
					switch (min)
					{
						case AttributeKind.Em:
							return ((TextStyle) state).fontSize * UnitMath.Convert(AttributeKind.Scale, max, null, null);
						case AttributeKind.Percent:
							return ((TextStyle) state).fontSize * UnitMath.Convert(AttributeKind.Scale, max, null, null) / 100.0;
						case AttributeKind.None:
						case AttributeKind.Factor:
							return this.size * UnitMath.Convert(AttributeKind.Scale, max, null, null);
						default:
							return UnitMath.Convert(min, max, this.resolver, null);
					}
				}

				public double GetOperandValue(AttributeKind min, AttributeKind max, FillRule action, out AttributeKind effectiveMaxDirection, object state)
				{
					return UnitMath.Convert(min, max, action, out effectiveMaxDirection, this.resolver, null);
				}

				public IAttribute SelectAttribute(IAttribute[] array, Tag owner, object state)
				{
					return UnitMath.EvaluateFunction(array, owner, this, state);
				}
			}

			/// <summary>
			/// The builder is passed in so a handler can change any of its settable properties; the
			/// node gives the context for resolving the value.
			/// </summary>
			public delegate void AttributeHandler(StyleBuilder builder, KeyValuePair<AttributeFactory, IAttribute> pair, IXmlNode node);

			/// <summary>
			/// Boxed and passed as the state to mark a length resolved for a style property;
			/// GetScaledValue checks for it.
			/// </summary>
			private enum LengthContext
			{
				Style = 0,
			}
		}
	}
}
