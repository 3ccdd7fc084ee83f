/*
 * Holds a border's length, style, color and visibility as a value with value equality, and builds
 * those values from an element's XML attributes. BorderCollection.Parse walks a node's attributes
 * and sends each one to a per-side BorderBuilder through private Apply helpers. Those helpers read
 * the node and context that Parse stores in fields while it runs. Each builder keeps, per
 * property, the value set with the highest priority so far; Create then normalizes it, interns it
 * in a shared set when one is given, and resets the builder. Two CompareTo overloads order
 * borders: a simple one by length and style, and a staged one by style group, priority, weight and
 * blended color.
 */
using System;
using System.Collections.Generic;
using Dalronia.Collections;
using Dalronia.Drawing.Colors;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
namespace Dalronia.Formatting
{
	/// <summary>
	/// Equality and hashing cover all four fields, so a builder and a stored Border with the same
	/// values match during the interning lookup in Create.
	/// </summary>
	public class Border : IComparable<Border>, IEquatable<Border>
	{
		private double length;
		private BorderStyle style;
		private ColorValue color;
		private bool visible;
		/// <summary>
		/// Empty has style None, so IsNullOrEmpty counts it as empty; Clone returns this shared
		/// instance for every empty border.
		/// </summary>
		public static readonly Border Empty = new Border(0.0, null, BorderStyle.None, true);
		public double Length => length;
		public BorderStyle Style => style;
		public ColorValue Color
		{
			get
			{
				return color;
			}
			set
			{
				color = value;
			}
		}
		/// <summary>
		/// The style's hash code; the staged CompareTo splits borders into two groups by whether
		/// this is below 10.
		/// </summary>
		public int StyleCode => style.GetHashCode();
		public bool IsVisible => visible;
		/// <summary>
		/// Reached through BorderBuilder's constructor, which then calls Reset to fill every field.
		/// </summary>
		private Border()
		{
			style = BorderStyle.None;
		}
		public Border(double length, ColorValue color, BorderStyle style, bool visible)
		{
			this.color = color;
			this.visible = visible;
			this.length = length;
			this.style = style;
		}
		/// <summary>
		/// A None or Hidden border clones to the shared Empty instance, so a Hidden clone comes
		/// back with style None and length 0; other borders get a field-by-field copy.
		/// </summary>
		public virtual Border Clone()
		{
			if (IsNullOrEmpty(this))
			{
				return Empty;
			}
			return new Border(length, color, style, visible);
		}
		/// <summary>
		/// Returns true for an empty border whatever the arguments. Otherwise it passes value
		/// through only when the border is visible and enabled is true, and returns false in every
		/// other case. Example: a visible Solid border with enabled false yields false.
		/// </summary>
		public bool IsEffective(bool value, bool enabled)
		{
			if (!IsNullOrEmpty(this))
			{
				if (visible && enabled)
				{
					return value;
				}
				return false;
			}
			return true;
		}
		/// <summary>
		/// Empty borders (null, None or Hidden) sort before all others and compare equal to each
		/// other. Two non-empty borders order by length, then by the style's hash code. Example:
		/// lengths 1 and 5 give -1 without looking at style.
		/// </summary>
		public virtual int CompareTo(Border other)
		{
			if (IsNullOrEmpty(other))
			{
				if (!IsNullOrEmpty(this))
				{
					return 1;
				}
				return 0;
			}
			if (IsNullOrEmpty(this))
			{
				return -1;
			}
			if (length != other.length)
			{
				return length.CompareTo(other.length);
			}
			return style.GetHashCode().CompareTo(other.style.GetHashCode());
		}
		/// <summary>
		/// Each component c is blended toward 1 by alpha as 1 - (1 - c) * alpha. Components 0 and 2
		/// are then weighted by the arguments, and component 1 always by 2. Example: components
		/// (0.2, 0.5, 1.0) at alpha 0.5 become (0.6, 0.75, 1.0), and weights 1, 1 give 0.6 + 1.0 +
		/// 2 * 0.75 = 3.1.
		/// </summary>
		public static double BlendChannel(ColorValue color, int redWeight, int blueWeight)
		{
			return redWeight * (1.0 - (1.0 - color.Components[0]) * color.Alpha) + blueWeight * (1.0 - (1.0 - color.Components[2]) * color.Alpha) + 2.0 * (1.0 - (1.0 - color.Components[1]) * color.Alpha);
		}
		/// <summary>
		/// Returns at the first stage that decides. It returns 1 when other is null or has no
		/// color, and -1 when only this border has no color. Both StyleCodes must then fall on the
		/// same side of 10, or InvalidOperationException is thrown.
		/// </summary>
		public int CompareTo(Border other, int tieBreaker)
		{
			if (other?.color == null)
			{
				return 1;
			}
			if (color == null)
			{
				return -1;
			}
			// Below 10, None loses to anything and a style with Priority 100 wins. After that it
			// compares length, then Priority, then a nonzero tieBreaker. A full tie still returns
			// 1, so this branch never returns 0. Example: equal lengths with priorities 3 and 5
			// give -1.
			if (StyleCode < 10 && other.StyleCode < 10)
			{
				if (other.style == BorderStyle.None)
				{
					return 1;
				}
				if (style == BorderStyle.None)
				{
					return -1;
				}
				if (style.Priority == 100)
				{
					return 1;
				}
				if (other.style.Priority == 100)
				{
					return -1;
				}
				int num = length.CompareTo(other.Length);
				if (num != 0)
				{
					return num;
				}
				num = style.Priority.CompareTo(other.style.Priority);
				if (num != 0)
				{
					return num;
				}
				if (tieBreaker != 0)
				{
					return tieBreaker;
				}
				return 1;
			}
			// At 10 or above, Unset loses first. Next, the sign of tieBreaker alone decides before
			// any property is compared. Only then come weight times Priority, Priority, and three
			// blended-color sums.
			if (StyleCode >= 10 && other.StyleCode >= 10)
			{
				if (other.style == BorderStyle.Unset)
				{
					return 1;
				}
				if (style == BorderStyle.Unset)
				{
					return -1;
				}
				int num = tieBreaker.CompareTo(0);
				if (num != 0)
				{
					return num;
				}
				// Each weight uses its own border's length.
				double num2 = style.GetWeight(length) * style.Priority;
				num = num2.CompareTo(other.style.GetWeight(other.length) * other.style.Priority);
				if (num != 0)
				{
					return num;
				}
				num = style.Priority.CompareTo(other.style.Priority);
				if (num != 0)
				{
					return num;
				}
				// The three BlendChannel calls use weights (1,1), (0,1) and (0,0), so each later
				// stage drops component 0 and then component 2 from the sum.
				double num3 = BlendChannel(color, 1, 1);
				num = num3.CompareTo(BlendChannel(other.color, 1, 1));
				if (num != 0)
				{
					return num;
				}
				double num4 = BlendChannel(color, 0, 1);
				num = num4.CompareTo(BlendChannel(other.color, 0, 1));
				if (num != 0)
				{
					return num;
				}
				num = BlendChannel(color, 0, 0).CompareTo(BlendChannel(other.color, 0, 0));
				if (num != 0)
				{
					return num;
				}
				if (style.GetKind() == 0)
				{
					return 1;
				}
				return 1;
			}
			// Reached only when one StyleCode is below 10 and the other is not.
			throw new InvalidOperationException("Undefined border.");
		}
		/// <summary>
		/// Null, None and Hidden all count as empty; every other style does not.
		/// </summary>
		public static bool IsNullOrEmpty(Border border)
		{
			if (border != null && border.style != BorderStyle.None)
			{
				return border.style == BorderStyle.Hidden;
			}
			return true;
		}
		/// <summary>
		/// Must stay in step with GetHashCode, which hashes the same four fields.
		/// </summary>
		public bool Equals(Border other)
		{
			if (object.ReferenceEquals(null, other))
			{
				return false;
			}
			if (object.ReferenceEquals(this, other))
			{
				return true;
			}
			return other.length == length && other.style == style && ValueComparer.Equals<ColorValue>(other.color, color) && other.visible == visible;
		}
		/// <summary>
		/// A non-Border argument becomes null through the as cast and so compares unequal.
		/// </summary>
		public override bool Equals(object other)
		{
			if (object.ReferenceEquals(null, other))
			{
				return false;
			}
			if (object.ReferenceEquals(this, other))
			{
				return true;
			}
			return Equals(other as Border);
		}
		/// <summary>
		/// Combines the four field hashes with multiply-by-397 and XOR; the int arithmetic wraps on
		/// overflow in the default unchecked context.
		/// </summary>
		public override int GetHashCode()
		{
			int num = length.GetHashCode();
			num = num * 397 ^ style.GetHashCode();
			num = num * 397 ^ ValueComparer.GetHashCode(color);
			return num * 397 ^ visible.GetHashCode();
		}
		/// <summary>
		/// A mutable Border used as scratch space: setters record a priority per property, and
		/// Create copies the current fields into a new or interned Border.
		/// </summary>
		public class BorderBuilder : Border
		{
			/// <summary>
			/// Optional intern table that maps each distinct Border to a usage count; when it is
			/// null, Create allocates a fresh Border every time.
			/// </summary>
			private readonly Set<Border> set;
			/// <summary>
			/// Highest priority accepted so far for each property; Reset sets all four back to 0.
			/// </summary>
			private int lengthPriority;
			private int stylePriority;
			private int colorPriority;
			private int visiblePriority;
			/// <summary>
			/// Length that Reset restores, so a side with no width attribute ends up with this
			/// value.
			/// </summary>
			private readonly double defaultLength;
			public BorderBuilder(Set<Border> set, double defaultLength)
			{
				this.set = set;
				this.defaultLength = defaultLength;
				Reset();
			}
			/// <summary>
			/// A value replaces the current one when its priority is at least the recorded one, so
			/// among equal priorities the last call wins. Example: SetLength(3, 5) then
			/// SetLength(1, 2) keeps 3, and a following SetLength(2, 5) changes it to 2.
			/// </summary>
			public void SetLength(double length, int priority)
			{
				if (priority >= lengthPriority)
				{
					this.length = length;
					lengthPriority = priority;
				}
			}
			public void SetStyle(BorderStyle style, int priority)
			{
				if (priority >= stylePriority)
				{
					this.style = style;
					stylePriority = priority;
				}
			}
			public void SetColor(ColorValue color, int priority)
			{
				if (priority >= colorPriority)
				{
					this.color = color;
					colorPriority = priority;
				}
			}
			public void SetVisible(bool visible, int priority)
			{
				if (priority >= visiblePriority)
				{
					this.visible = visible;
					visiblePriority = priority;
				}
			}
			/// <summary>
			/// Restores the starting state: defaultLength, style None, an sRGB color with three
			/// zero components, and visible. All priorities return to 0, so the next setter call at
			/// any priority of 0 or above is accepted.
			/// </summary>
			public void Reset()
			{
				length = defaultLength;
				lengthPriority = 0;
				style = BorderStyle.None;
				stylePriority = 0;
				color = new ColorValue(SRgbColorSpace.Instance, new double[3]);
				colorPriority = 0;
				visible = true;
				visiblePriority = 0;
			}
			/// <summary>
			/// Normalizes before the lookup. A None or Hidden style forces length 0, and a zero
			/// length on any other style turns that style into None. Example: Solid at length 0
			/// becomes None at length 0.
			/// </summary>
			public Border Create()
			{
				if (style == BorderStyle.None || style == BorderStyle.Hidden)
				{
					length = 0.0;
				}
				else if (length == 0.0)
				{
					style = BorderStyle.None;
				}
				Border result;
				if (set != null)
				{
					// The builder itself is the lookup key. Because it is a Border, an entry with
					// equal field values is found and shared, and its count goes up instead of a
					// new Border being allocated.
					int hashCode = set.GetHashCode(this);
					int num = set.FindEntry(this, hashCode);
					if (num == -1)
					{
						result = new Border(length, color, style, visible);
						set.AddEntry(hashCode, result, 1);
					}
					else
					{
						result = set.Entries[num].Key;
						set.Entries[num].value++;
					}
				}
				else
				{
					result = new Border(length, color, style, visible);
				}
				// Reset after copying, so the builder starts the next Parse with no leftover
				// values or priorities.
				Reset();
				return result;
			}
		}
		/// <summary>
		/// Parse keeps node and context in fields for the Apply helpers while it runs and clears
		/// them afterwards, so an instance handles one Parse at a time.
		/// </summary>
		public class BorderCollection
		{
			private IXmlNode node;
			private StyleContext context;
			private readonly SideMap<Border.BorderBuilder> builders;
			/// <summary>
			/// Lengths that ApplyWidth uses for its three width types; callers can change them
			/// between parses.
			/// </summary>
			public double ThickWidth = 10.0;
			public double MediumWidth = 5.0;
			public double ThinWidth = 1.0;
			public SideMap<Border.BorderBuilder> Builders => builders;
			public BorderCollection(SideMap<Border.BorderBuilder> builders)
			{
				this.builders = builders;
			}
			/// <summary>
			/// Without force, a null node, a node with no attributes, or a Depth with the 2 bit
			/// clear returns the shared EmptyInsets result and leaves the builders untouched.
			/// </summary>
			public BorderResult<Border> Parse(IXmlNode node, StyleContext context, bool force)
			{
				if ((node == null || node.Attributes == null || (node.Depth & 2) == 0) && !force)
				{
					return Dalronia.Formatting.ContentMargins.EmptyInsets;
				}
				if (node != null)
				{
					// An element-level color that resolves to a color value seeds all four sides
					// at priority 0, the lowest, so any border color attribute on the node
					// overrides it.
					XmlAttributeValue value = context.Session.Publisher.DocumentReader.ColorAttribute.Resolve(node);
					if (value != null && value.Type == -4)
					{
						ColorAttributeValue colorValue = (ColorAttributeValue)value;
						foreach (BorderSide item in BorderSides.All)
						{
							builders[item].SetColor(colorValue.Color, 0);
						}
					}
				}
				this.node = node;
				this.context = context;
				if (node != null && node.Attributes != null)
				{
					// Precedence comes from priorities, not from attribute order. Per-side
					// physical attributes use 5, and relative-side attributes use 4, except one
					// width id and the visibility id per side, which use 6. The list shorthands
					// use 2 and the all-sides border uses 1. Ids whose case only breaks, and ids
					// not listed, change nothing.
					foreach (KeyValuePair<AttributeFactory, XmlAttributeValue> attribute in node.Attributes)
					{
						switch (attribute.Key.Id)
						{
						case 111:
						case 112:
						case 113:
						case 114:
						case 116:
							break;
						// Even physical sides go through context.SideMapping, so the builder that
						// changes depends on the context's mapping.
						case 106:
							ApplyWidth(attribute, context.SideMapping.Left, 5);
							break;
						case 104:
							ApplyColor(attribute, context.SideMapping.Left, 5);
							break;
						case 105:
							ApplyStyle(attribute, context.SideMapping.Left, 5);
							break;
						case 103:
							ApplyBorder(attribute, context.SideMapping.Left, 5);
							break;
						case 94:
							ApplyWidth(attribute, context.SideMapping.Bottom, 5);
							break;
						case 92:
							ApplyColor(attribute, context.SideMapping.Bottom, 5);
							break;
						case 93:
							ApplyStyle(attribute, context.SideMapping.Bottom, 5);
							break;
						case 91:
							ApplyBorder(attribute, context.SideMapping.Bottom, 5);
							break;
						case 110:
							ApplyWidth(attribute, context.SideMapping.Right, 5);
							break;
						case 108:
							ApplyColor(attribute, context.SideMapping.Right, 5);
							break;
						case 109:
							ApplyStyle(attribute, context.SideMapping.Right, 5);
							break;
						case 107:
							ApplyBorder(attribute, context.SideMapping.Right, 5);
							break;
						case 125:
							ApplyWidth(attribute, context.SideMapping.Top, 5);
							break;
						case 123:
							ApplyColor(attribute, context.SideMapping.Top, 5);
							break;
						case 124:
							ApplyStyle(attribute, context.SideMapping.Top, 5);
							break;
						case 122:
							ApplyBorder(attribute, context.SideMapping.Top, 5);
							break;
						case 88:
							ApplyWidth(attribute, context.SideMapping.Before, 4);
							break;
						case 90:
							ApplyWidth(attribute, context.SideMapping.Before, 6);
							break;
						case 89:
							ApplyVisibility(attribute, context.SideMapping.Before, 6);
							break;
						case 85:
							ApplyColor(attribute, context.SideMapping.Before, 4);
							break;
						case 87:
							ApplyStyle(attribute, context.SideMapping.Before, 4);
							break;
						case 5002:
							ApplyBorder(attribute, context.SideMapping.Before, 4);
							break;
						case 82:
							ApplyWidth(attribute, context.SideMapping.After, 4);
							break;
						case 84:
							ApplyWidth(attribute, context.SideMapping.After, 6);
							break;
						case 83:
							ApplyVisibility(attribute, context.SideMapping.After, 6);
							break;
						case 79:
							ApplyColor(attribute, context.SideMapping.After, 4);
							break;
						case 81:
							ApplyStyle(attribute, context.SideMapping.After, 4);
							break;
						case 5003:
							ApplyBorder(attribute, context.SideMapping.After, 4);
							break;
						case 118:
							ApplyWidth(attribute, context.SideMapping.Start, 4);
							break;
						case 120:
							ApplyWidth(attribute, context.SideMapping.Start, 6);
							break;
						case 119:
							ApplyVisibility(attribute, context.SideMapping.Start, 6);
							break;
						case 115:
							ApplyColor(attribute, context.SideMapping.Start, 4);
							break;
						case 117:
							ApplyStyle(attribute, context.SideMapping.Start, 4);
							break;
						case 5000:
							ApplyBorder(attribute, context.SideMapping.Start, 4);
							break;
						case 100:
							ApplyWidth(attribute, context.SideMapping.End, 4);
							break;
						case 102:
							ApplyWidth(attribute, context.SideMapping.End, 6);
							break;
						case 101:
							ApplyVisibility(attribute, context.SideMapping.End, 6);
							break;
						case 97:
							ApplyColor(attribute, context.SideMapping.End, 4);
							break;
						case 99:
							ApplyStyle(attribute, context.SideMapping.End, 4);
							break;
						case 5001:
							ApplyBorder(attribute, context.SideMapping.End, 4);
							break;
						// List shorthands spread one to four values over the sides, using the same
						// expansion in ApplyWidths, ApplyStyles and ApplyColors.
						case 126:
							ApplyWidths(attribute, 2);
							break;
						case 121:
							ApplyStyles(attribute, 2);
							break;
						case 96:
							ApplyColors(attribute, 2);
							break;
						case 78:
							ApplyAllBorders(attribute, 1);
							break;
						}
					}
				}
				// Cleared before the builders are finished, so no node or context outlives the
				// call.
				this.node = null;
				this.context = null;
				// The result order is Left, Bottom, Right, Top; each Create also resets its
				// builder for the next element.
				return new SideMap<Border>(builders[BorderSide.Left].Create(), builders[BorderSide.Bottom].Create(), builders[BorderSide.Right].Create(), builders[BorderSide.Top].Create());
			}
			/// <summary>
			/// Types 3, 2 and 1 select ThickWidth, MediumWidth and ThinWidth, and type -1 is
			/// measured against the context. A negative measured length is refused unless the value
			/// is a LengthValue of exactly 0. Anything refused reaches ReportInvalid and leaves the
			/// builder unchanged.
			/// </summary>
			private void ApplyWidth(KeyValuePair<AttributeFactory, XmlAttributeValue> attribute, BorderSide side, int priority)
			{
				XmlAttributeValue value = attribute.Key.Resolve(node, attribute.Value);
				if (value != null)
				{
					switch (value.Type)
					{
					case 3:
						builders[side].SetLength(ThickWidth, priority);
						return;
					case 2:
						builders[side].SetLength(MediumWidth, priority);
						return;
					case 1:
						builders[side].SetLength(ThinWidth, priority);
						return;
					case -1:
					{
						double length = ((MeasureAttribute)value).GetLength(AttributeKind.Absolute2, context, (int)side | 0x300);
						if (length >= 0.0)
						{
							builders[side].SetLength(length, priority);
							return;
						}
						if (value is LengthValue && ((LengthValue)value).Value == 0.0)
						{
							builders[side].SetLength(0.0, priority);
							return;
						}
						break;
					}
					}
					context.ReportInvalid(value, attribute.Key, node);
				}
			}
			/// <summary>
			/// Type 1 makes the side visible and type 2 hides it; any other type is reported.
			/// </summary>
			private void ApplyVisibility(KeyValuePair<AttributeFactory, XmlAttributeValue> attribute, BorderSide side, int priority)
			{
				XmlAttributeValue value = attribute.Key.Resolve(node, attribute.Value);
				if (value != null)
				{
					int type = value.Type;
					if (type == 1 || type == 2)
					{
						builders[side].SetVisible(type == 1, priority);
						return;
					}
					context.ReportInvalid(value, attribute.Key, node);
				}
			}
			/// <summary>
			/// Only a resolved color value (type -4) is applied; anything else is reported.
			/// </summary>
			private void ApplyColor(KeyValuePair<AttributeFactory, XmlAttributeValue> attribute, BorderSide side, int priority)
			{
				XmlAttributeValue value = attribute.Key.Resolve(node, attribute.Value);
				if (value != null)
				{
					int type = value.Type;
					if (type == -4)
					{
						builders[side].SetColor(((ColorAttributeValue)value).Color, priority);
					}
					else
					{
						context.ReportInvalid(value, attribute.Key, node);
					}
				}
			}
			/// <summary>
			/// Types 4, 5 and 6 are accepted silently and leave the style unchanged; only unlisted
			/// types are reported.
			/// </summary>
			private void ApplyStyle(KeyValuePair<AttributeFactory, XmlAttributeValue> attribute, BorderSide side, int priority)
			{
				XmlAttributeValue value = attribute.Key.Resolve(node, attribute.Value);
				if (value != null)
				{
					switch (value.Type)
					{
					case 4:
						break;
					case 5:
						break;
					case 6:
						break;
					case 7:
						builders[side].SetStyle(BorderStyle.Dashed, priority);
						break;
					case 3:
						builders[side].SetStyle(BorderStyle.Dotted, priority);
						break;
					case 9:
						builders[side].SetStyle(BorderStyle.Double, priority);
						break;
					case 10:
						builders[side].SetStyle(BorderStyle.Groove, priority);
						break;
					case 2:
						builders[side].SetStyle(BorderStyle.Hidden, priority);
						break;
					case 12:
						builders[side].SetStyle(BorderStyle.Inset, priority);
						break;
					case 1:
						builders[side].SetStyle(BorderStyle.None, priority);
						break;
					case 13:
						builders[side].SetStyle(BorderStyle.Outset, priority);
						break;
					case 11:
						builders[side].SetStyle(BorderStyle.Ridge, priority);
						break;
					case 8:
						builders[side].SetStyle(BorderStyle.Solid, priority);
						break;
					default:
						context.ReportInvalid(value, attribute.Key, node);
						break;
					}
				}
			}
			/// <summary>
			/// Expects a list whose items are width, style and color in that order. Each item is
			/// applied through the single-property helpers with the same key and priority, so each
			/// one is checked and reported on its own.
			/// </summary>
			private void ApplyBorder(KeyValuePair<AttributeFactory, XmlAttributeValue> attribute, BorderSide side, int priority)
			{
				XmlAttributeValue value = attribute.Key.Resolve(node, attribute.Value);
				if (value != null)
				{
					int type = value.Type;
					if (type == -6)
					{
						ListValue list = (ListValue)value;
						ApplyWidth(new KeyValuePair<AttributeFactory, XmlAttributeValue>(attribute.Key, list.Items[0]), side, priority);
						ApplyStyle(new KeyValuePair<AttributeFactory, XmlAttributeValue>(attribute.Key, list.Items[1]), side, priority);
						ApplyColor(new KeyValuePair<AttributeFactory, XmlAttributeValue>(attribute.Key, list.Items[2]), side, priority);
					}
					else
					{
						context.ReportInvalid(value, attribute.Key, node);
					}
				}
			}
			/// <summary>
			/// The empty loop counts leading non-null items, capped at 4. The sides then expand
			/// box-style: one value for all, two for top/bottom and right/left, three for top,
			/// right/left and bottom. Example: items a, b, c give Top a, Right b, Bottom c, Left b.
			/// </summary>
			private void ApplyWidths(KeyValuePair<AttributeFactory, XmlAttributeValue> attribute, int priority)
			{
				XmlAttributeValue value = attribute.Key.Resolve(node, attribute.Value);
				if (value != null)
				{
					int type = value.Type;
					if (type == -6)
					{
						ListValue list = (ListValue)value;
						int num;
						for (num = 0; num < 4 && list.Items[num] != null; num++)
						{
						}
						ApplyWidth(new KeyValuePair<AttributeFactory, XmlAttributeValue>(attribute.Key, list.Items[0]), context.SideMapping.Top, priority);
						ApplyWidth(new KeyValuePair<AttributeFactory, XmlAttributeValue>(attribute.Key, list.Items[(num > 1) ? 1 : 0]), context.SideMapping.Right, priority);
						ApplyWidth(new KeyValuePair<AttributeFactory, XmlAttributeValue>(attribute.Key, list.Items[(num > 2) ? 2 : 0]), context.SideMapping.Bottom, priority);
						ApplyWidth(new KeyValuePair<AttributeFactory, XmlAttributeValue>(attribute.Key, list.Items[(num > 3) ? 3 : ((num > 1) ? 1 : 0)]), context.SideMapping.Left, priority);
					}
					else
					{
						context.ReportInvalid(value, attribute.Key, node);
					}
				}
			}
			/// <summary>
			/// Same counting and side expansion as ApplyWidths, applied to colors.
			/// </summary>
			private void ApplyColors(KeyValuePair<AttributeFactory, XmlAttributeValue> attribute, int priority)
			{
				XmlAttributeValue value = attribute.Key.Resolve(node, attribute.Value);
				if (value != null)
				{
					int type = value.Type;
					if (type == -6)
					{
						ListValue list = (ListValue)value;
						int num;
						for (num = 0; num < 4 && list.Items[num] != null; num++)
						{
						}
						ApplyColor(new KeyValuePair<AttributeFactory, XmlAttributeValue>(attribute.Key, list.Items[0]), context.SideMapping.Top, priority);
						ApplyColor(new KeyValuePair<AttributeFactory, XmlAttributeValue>(attribute.Key, list.Items[(num > 1) ? 1 : 0]), context.SideMapping.Right, priority);
						ApplyColor(new KeyValuePair<AttributeFactory, XmlAttributeValue>(attribute.Key, list.Items[(num > 2) ? 2 : 0]), context.SideMapping.Bottom, priority);
						ApplyColor(new KeyValuePair<AttributeFactory, XmlAttributeValue>(attribute.Key, list.Items[(num > 3) ? 3 : ((num > 1) ? 1 : 0)]), context.SideMapping.Left, priority);
					}
					else
					{
						context.ReportInvalid(value, attribute.Key, node);
					}
				}
			}
			/// <summary>
			/// Same counting and side expansion as ApplyWidths, applied to styles.
			/// </summary>
			private void ApplyStyles(KeyValuePair<AttributeFactory, XmlAttributeValue> attribute, int priority)
			{
				XmlAttributeValue value = attribute.Key.Resolve(node, attribute.Value);
				if (value != null)
				{
					int type = value.Type;
					if (type == -6)
					{
						ListValue list = (ListValue)value;
						int num;
						for (num = 0; num < 4 && list.Items[num] != null; num++)
						{
						}
						ApplyStyle(new KeyValuePair<AttributeFactory, XmlAttributeValue>(attribute.Key, list.Items[0]), context.SideMapping.Top, priority);
						ApplyStyle(new KeyValuePair<AttributeFactory, XmlAttributeValue>(attribute.Key, list.Items[(num > 1) ? 1 : 0]), context.SideMapping.Right, priority);
						ApplyStyle(new KeyValuePair<AttributeFactory, XmlAttributeValue>(attribute.Key, list.Items[(num > 2) ? 2 : 0]), context.SideMapping.Bottom, priority);
						ApplyStyle(new KeyValuePair<AttributeFactory, XmlAttributeValue>(attribute.Key, list.Items[(num > 3) ? 3 : ((num > 1) ? 1 : 0)]), context.SideMapping.Left, priority);
					}
					else
					{
						context.ReportInvalid(value, attribute.Key, node);
					}
				}
			}
			/// <summary>
			/// Passes the original attribute to ApplyBorder for every side in BorderSides.All, so
			/// the value is resolved here and again per side. These sides are used directly, not
			/// through context.SideMapping.
			/// </summary>
			private void ApplyAllBorders(KeyValuePair<AttributeFactory, XmlAttributeValue> attribute, int priority)
			{
				XmlAttributeValue value = attribute.Key.Resolve(node, attribute.Value);
				if (value != null)
				{
					int type = value.Type;
					if (type == -6)
					{
						foreach (BorderSide item in BorderSides.All)
						{
							ApplyBorder(attribute, item, priority);
						}
					}
					else
					{
						context.ReportInvalid(value, attribute.Key, node);
					}
				}
			}
		}
	}
}
