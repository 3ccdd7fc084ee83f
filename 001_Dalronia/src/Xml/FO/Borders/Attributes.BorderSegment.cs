/*
 * Turns an element's border attribute into a concrete border segment and defines how two segments
 * rank against each other. Create picks one of three nested kinds from its style argument, fills
 * in color, line type and width, then calls Init, which resolves width keywords and the width
 * value into LengthValue through the given context. NoneBorder, InsetBorder and LineBorder each
 * define their own >=, <=, == and IsAtLeast. NoneBorder ranks by length; InsetBorder by weighted
 * width, then position rank, then darkness; LineBorder by priority when collapsed, otherwise by
 * style code and length. The collapsed, forced and priority flags are mutable and are set after
 * construction.
 */
using AttributeNames = Dalronia.Xml.FO.Formatting.XslFoSchema;
using ElementVisitor = Dalronia.Xml.FO.Flow.Iterators;
using ResolveContext = Dalronia.Xml.IContext;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using System;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using Dalronia.Xml.FO.Formatting;
using Dalronia.Xml.FO.Attributes;

namespace Dalronia.Xml.FO.Borders
{
	abstract internal class BorderSegment : BorderSpecification
	{
		/// <summary>
		/// Returns None when the element or attr is null or the style type is 0. Style 3 yields
		/// InsetBorder, 4 yields NoneBorder, and any other value yields LineBorder, which alone
		/// receives the collapsed, priority and forced settings and the halving.
		/// </summary>
		public static BorderSpecification Create(BorderAttribute attr, ElementVisitor.AlignmentContext alignment, int style, byte mode, int transform_style)
		{
			if (alignment.Element != null && attr != null && (attr.Style == null || attr.Style.Type != 0))
			{
				if (attr.Color == null)
				{
					// The inherited color is written back into attr, so the caller's attribute
					// object keeps it after this call.
					attr.Color = alignment.Element[AttributeNames.Color];
				}
				
				// Passed to SetForced below: a missing conditionality or the discard value lets
				// ShouldKeep honour its force argument.
				bool is_auto = attr.Conditionality == null || attr.Conditionality.Type == BorderAttribute.DiscardValue;

				// Any color value that is not a ColorAttribute leaves the segment transparent.
				IColor color = RgbColor.Transparent;
				ColorAttribute c = attr.Color as ColorAttribute;
				if (c != null)
				{
					color = new RgbColor(c.R, c.G, c.B, c.A);
				}

				// Negative style types fall back to 0, which every IsEmpty in this file treats as
				// empty.
				int line_type = 0;
				if (attr.Style != null && attr.Style.Type > 0)
				{
					line_type = attr.Style.Type;
				}

				BorderSegment ln;
				if (style == 3)
				{
					// Length starts at 0 here; Init computes the real value from attr.Width.
					ln = new InsetBorder(0, line_type, color, attr.Width);
					ln.Init((FoOptions)alignment.Properties.Configuration, (ResolveContext)alignment.Properties);
				}
				else
					if (style == 4)
				{
					ln = new NoneBorder(0, line_type, color, attr.Width);
					ln.Init((FoOptions)alignment.Properties.Configuration, (ResolveContext)alignment.Properties);
				}
				else
				{
					ln = new LineBorder(0, line_type, color, attr.Width);
					
					// Mode 2 makes this segment's LineBorder comparisons use only Priority.
					ln.IsCollapsed = mode == 2;
					ln.Priority = transform_style;
					ln.SetForced(is_auto);
					ln.Init((FoOptions)alignment.Properties.Configuration, (ResolveContext)alignment.Properties);
					// The halving must follow Init, because Init overwrites LengthValue. For
					// example, a width resolving to 2pt gives Length 1 unless mode is 3. Calling
					// Init again later undoes the halving.
					if(mode != 3)
						ln.Length /= 2;
				}
				return ln;
			}
			return None;
		}

		/// <summary>
		/// Protected so the nested constructors can seed it; Init replaces it.
		/// </summary>
		protected double LengthValue;
		public override double Length
		{
			get
			{
				return LengthValue;
			}
			set
			{
				LengthValue = value;
			}
		}

		/// <summary>
		/// Set by SetForced and reported as IsConditional.
		/// </summary>
		private bool is_double;
        /// <summary>
        /// With the forced flag set, a true force argument keeps the segment on its own; otherwise
        /// the result comes from BorderSpecification.IsEmpty.
        /// </summary>
        public override bool ShouldKeep(bool force)
        {
            if (is_double)
            {
                return force || BorderSpecification.IsEmpty(this);
            }
            return BorderSpecification.IsEmpty(this);
        }
		public override bool IsConditional
		{
			get
			{
				return is_double;
			}
		}
		public void SetForced(bool value)
		{
			is_double = value;
		}

		protected byte StyleCode;
		/// <summary>
		/// The setter casts to byte, so values above 255 wrap; for example, 300 is stored as 44.
		/// </summary>
		public override int Style
		{
			get
			{
				return StyleCode;
			}
			set
			{
				StyleCode = (byte)value;
			}
		}

		protected IColor BorderColor;
		public override IColor Color
		{
			get
			{
				return BorderColor;
			}
			set
			{
				BorderColor = value;
			}
		}

		protected int PriorityValue;
		public int Priority
		{
			get
			{
				return PriorityValue;
			}
			set
			{
				PriorityValue = value;
			}
		}

		private bool is_center;
		/// <summary>
		/// When true, every LineBorder comparison operator looks only at Priority.
		/// </summary>
		public bool IsCollapsed
		{
			get
			{
				return is_center;
			}
			set
			{
				is_center = value;
			}
		}

		/// <summary>
		/// Starts true on every new segment, and no Clone here copies it, so a clone always reports
		/// true.
		/// </summary>
		private bool is_auto = true;
		public bool IsLeading
		{
			get
			{
				return is_auto;
			}
			set
			{
				is_auto = value;
			}
		}

		/// <summary>
		/// Holds the width attribute. Init may replace a width keyword with a point length, and
		/// Clone passes on whatever value is stored.
		/// </summary>
		protected IAttributeValue StyleAttribute;

		/// <summary>
		/// Must run after the constructor has set StyleCode and StyleAttribute. Styles 0 and 9, or
		/// a missing width, give a length of 0 even when a width exists.
		/// </summary>
		public void Init(FoOptions config, ResolveContext context)
		{
			if (StyleAttribute != null && StyleCode != 0 && StyleCode != 9)
			{
				// The thick, medium and thin keywords become fixed point lengths taken from
				// config; any other width value is kept as it is.
				switch (StyleAttribute.Type)
				{
					case BorderAttribute.ThickWidth:
						StyleAttribute = new Dalronia.Xml.LengthValue(config.BlockBorderThick, Dalronia.Xml.LengthValue.LengthUnit.Point);
						break;
					case BorderAttribute.MediumWidth:
						StyleAttribute = new Dalronia.Xml.LengthValue(config.BlockBorderMedium, Dalronia.Xml.LengthValue.LengthUnit.Point);
						break;
					case BorderAttribute.ThinWidth:
						StyleAttribute = new Dalronia.Xml.LengthValue(config.BlockBorderThin, Dalronia.Xml.LengthValue.LengthUnit.Point);
						break;
				}

				LengthValue = StyleAttribute.ToLength(context, 0).Value;
			}
			else
			{
				LengthValue = 0;
			}
		}

		#region Overrided methods
		/// <summary>
		/// Both parentSize overloads leave the segment unchanged; the length comes only from the
		/// two-argument Init.
		/// </summary>
		public override void Init(double parentSize, FoOptions config)
		{
			
		}

		public override void Init(double parentSize, FoOptions config, ResolveContext context)
		{
			
		}

		/// <summary>
		/// Both Colors must be non-null. Alpha is compared in addition to Color.Equals.
		/// </summary>
		public override bool SameAs(BorderSpecification line)
		{
			return Style == line.Style && Length == line.Length && Color.Equals(line.Color) && Color.Alpha == line.Color.Alpha;
		}
		#endregion

		public class NoneBorder : BorderSegment
		{
			public static BorderSpecification None
			{
				get
				{
					return none;
				}
			}
			/// <summary>
			/// Shared default instance with style 0, so IsEmpty reports it as empty.
			/// </summary>
			private static BorderSpecification none = new NoneBorder();

			/// <summary>
			/// Follows the same steps as the outer Create but always builds a NoneBorder, with no
			/// flags and no halving.
			/// </summary>
			public static BorderSpecification Create(BorderAttribute attr, ElementVisitor.AlignmentContext alignment)
			{
				if (alignment.Element != null && attr != null && (attr.Style == null || attr.Style.Type != 0))
				{
					if (attr.Color == null)
					{
						attr.Color = alignment.Element[AttributeNames.Color];
					}

					IColor color = RgbColor.Transparent;
					ColorAttribute c = attr.Color as ColorAttribute;
					if (c != null)
					{
						color = new RgbColor(c.R, c.G, c.B, c.A);
					}

					int line_type = 0;
					if (attr.Style != null && attr.Style.Type > 0)
					{
						line_type = attr.Style.Type;
					}

					NoneBorder ln = new NoneBorder(0, line_type, color, attr.Width);

					ln.Init((FoOptions)alignment.Properties.Configuration, (ResolveContext)alignment.Properties);

					return ln;
				}
				return None;
			}

			#region Constructors
			public NoneBorder()
			{
			}

			public NoneBorder(double length, int line_type, IColor color, IAttributeValue width)
			{
				LengthValue = length;
				StyleCode = (byte)line_type;
				BorderColor = color;
				StyleAttribute = width;
			}
			#endregion

            /// <summary>
            /// Ignores force and the forced flag.
            /// </summary>
            public override bool ShouldKeep(bool force)
            {
                return IsEmpty(this);
            }

			public override bool IsConditional
			{
				get
				{
					return false;
				}
			}

			#region Overrided methods
			public override BorderSpecification Clone()
			{
				return new NoneBorder(LengthValue, StyleCode, BorderColor, StyleAttribute);
			}
			#endregion

			#region Equality - Inequality methods
			public static bool IsEmpty(BorderSpecification line)
			{
				// Null, style 0 and style 9 all count as empty.
				return (object)line == null || line.Style == 0 || line.Style == 9;
			}

			/// <summary>
			/// An empty b always loses, an empty a then loses, and otherwise length decides. Inside
			/// this operator, b == null goes through the overloaded ==, which handles null.
			/// </summary>
			public static bool operator >= (NoneBorder a, NoneBorder b)
			{
				if (
					b == null ||
					b.Style == 0 || 
					b.Style == 9)
				{
					return true;
				}
				if (
					a == null ||
					a.Style == 0 ||
					a.Style == 9)
				{
					return false;
				}

				// Equal lengths return true, so with lengths 1 and 1 a >= b holds while a <= b,
				// the plain negation, is false.
				return a.Length == b.Length || a.Length >= b.Length;
			}

			public static bool operator <= (NoneBorder a, NoneBorder b)
			{
				return !(a >= b);
			}

			public static bool operator == (NoneBorder a, NoneBorder b)
			{
				// Casting to object tests for null without re-entering this operator.
				bool aIsNull = a as object == null;
				bool bIsNull = b as object == null;

				if (aIsNull || bIsNull)
				{
					if (aIsNull)
					{
						return bIsNull;
					}
					return false;
				}

				// Color is not part of equality.
				return
					a.Style == b.Style &&
					a.Length == b.Length;
			}

			public static bool operator != (NoneBorder a, NoneBorder b)
			{
				return !(a == b);
			}
			#endregion
			#region As in object
			public override bool Equals(object obj)
			{
				return obj != null && obj is NoneBorder && this == obj as NoneBorder;
			}

			public override int GetHashCode()
			{
				return Color.GetHashCode() ^ Style.GetHashCode() ^ Length.GetHashCode();
			}
			#endregion

			/// <summary>
			/// The argument must be a NoneBorder or null; null counts as empty and returns true.
			/// </summary>
			public override bool IsAtLeast(BorderSpecification line)
			{
				return this >= (NoneBorder)line;
			}
		}

		public class InsetBorder : BorderSegment
		{
			public static BorderSpecification Create(BorderAttribute attr, ElementVisitor.AlignmentContext alignment)
			{
				if (alignment.Element != null && attr != null && (attr.Style == null || attr.Style.Type != 0))
				{
					if (attr.Color == null)
					{
						attr.Color = alignment.Element[AttributeNames.Color];
					}

					IColor color = RgbColor.Transparent;
					ColorAttribute c = attr.Color as ColorAttribute;
					if (c != null)
					{
						color = new RgbColor(c.R, c.G, c.B, c.A);
					}

					int line_type = 0;
					if (attr.Style != null && attr.Style.Type > 0)
					{
						line_type = attr.Style.Type;
					}

					InsetBorder ln = new InsetBorder(0, line_type, color, attr.Width);

					ln.Init((FoOptions)alignment.Properties.Configuration, (ResolveContext)alignment.Properties);

					return ln;
				}
				return None;
			}

			#region Constructors
			public InsetBorder()
			{
			}

			public InsetBorder(double length, int line_type, IColor color, IAttributeValue width)
			{
				LengthValue = length;
				StyleCode = (byte)line_type;
				BorderColor = color;
				StyleAttribute = width;
			}
			#endregion

            public override bool ShouldKeep(bool force)
            {
                return IsEmpty(this);
            }

			public override bool IsConditional
			{
				get
				{
					return false;
				}
			}

			#region Overrided methods
			public override BorderSpecification Clone()
			{
				return new InsetBorder(LengthValue, StyleCode, BorderColor, StyleAttribute);
			}
			#endregion

			#region Equality - Inequality methods of < and >
			
			/// <summary>
			/// The multiplier applied to Length in &gt;=. For example, style 1 with length 2 weighs
			/// 50, while style 7 with length 10 weighs only 10. Unlisted styles weigh 0.
			/// </summary>
			protected static int GetStyleWeight(int line_type)
			{
				switch (line_type)
				{
					case 7:
						return 1;
					case 8:
						return 3;
					case 5:
						return 4;
					case 6:
						return 5;
					case 3:
						return 24;
					case 1:
						return 25;
				}
				return 0;
			}

			/// <summary>
			/// Only style 0 is empty here; style 9 is treated as a real segment.
			/// </summary>
			public static bool IsEmpty(BorderSpecification line)
			{
				return (object)line == null || line.Style == 0;
			}

			/// <summary>
			/// Second tie-breaker. Style 7 ranks highest at 6 and style 1 lowest at 1; unlisted
			/// styles rank 0.
			/// </summary>
			protected static int GetStyleRank(int line_type)
			{
				switch (line_type)
				{
					case 7:
						return 6;
					case 8:
						return 5;
					case 5:
						return 4;
					case 6:
						return 3;
					case 3:
						return 2;
					case 1:
						return 1;
				}
				return 0;
			}

			/// <summary>
			/// Returns true only when first is strictly darker. Identical colors give false, so a
			/// full tie in &gt;= returns false.
			/// </summary>
			protected static bool IsDarkerThan(IColor first, IColor second)
			{
				// sum of components
				RgbColor spirit = first.ToRgb();
				RgbColor judas = second.ToRgb();

				// Green counts double. For example, pure red scores 255 and pure green 510, so red
				// is darker.
				double spirit_weight = spirit.Red + spirit.Blue + 2 * spirit.Green;
				double judas_weight = judas.Red + judas.Blue + 2 * judas.Green;

				if (spirit_weight != judas_weight)
				{
					return spirit_weight < judas_weight;
				}

				spirit_weight = spirit.Blue + 2 * spirit.Green;
				judas_weight = judas.Blue + 2 * judas.Green;

				if (spirit_weight != judas_weight)
				{
					return spirit_weight < judas_weight;
				}

				spirit_weight = spirit.Green;
				judas_weight = judas.Green;

				return spirit_weight < judas_weight;
			}

			public static bool operator >= (InsetBorder a, InsetBorder b)
			{
				// An empty b means a wins; an empty a then loses.
				if (
					b == null ||
					b.Style == 0)
				{
					return true;
				}
				if (
					a == null ||
					a.Style == 0)
				{
					return false;
				}

				// Factor of thin and or double
				double w_a = a.Length * GetStyleWeight(a.Style);
				double w_b = b.Length * GetStyleWeight(b.Style);

				// For example, a with style 1 and length 2 scores 50, and b with style 3 and
				// length 3 scores 72, so a >= b is false.
				if (w_a != w_b)
				{
					return w_a >= w_b;
				}

				// Factor of position - from inside to outside
				double p_a = GetStyleRank(a.Style);
				double p_b = GetStyleRank(b.Style);

				if (p_a != p_b)
				{
					return p_a >= p_b;
				}

				// Color intensive - True if a darker then b
				return IsDarkerThan(a.Color, b.Color);
			}

			public static bool operator <= (InsetBorder a, InsetBorder b)
			{
				// This is the plain negation, so a full tie (>= false) makes <= true.
				return !(a >= b);
			}

			public static bool operator == (InsetBorder a, InsetBorder b)
			{
				bool aIsNull = a as object == null;
				bool bIsNull = b as object == null;

				if (aIsNull || bIsNull)
				{
					if (aIsNull)
					{
						return bIsNull;
					}
					return false;
				}

				// Equality compares only style and length.
				return
					a.Style == b.Style &&
					a.Length == b.Length;
			}

			public static bool operator != (InsetBorder a, InsetBorder b)
			{
				return !(a == b);
			}
			#endregion

			#region As in object
			public override bool Equals(object obj)
			{
				return obj != null && obj is InsetBorder && this == obj as InsetBorder;
			}

			public override int GetHashCode()
			{
				return Color.GetHashCode() ^ Style.GetHashCode() ^ Length.GetHashCode();
			}
			#endregion

			public override bool IsAtLeast(BorderSpecification line)
			{
				// The argument must be an InsetBorder or null; null returns true.
				return this >= (InsetBorder)line;
			}
		}

		public class LineBorder : BorderSegment
		{
			#region Constructors
			public LineBorder()
			{
			}

			public LineBorder(double length, int line_type, IColor color, IAttributeValue width)
			{
				LengthValue = length;
				StyleCode = (byte)line_type;
				BorderColor = color;
				StyleAttribute = width;
			}

			/// <summary>
			/// Builds an already collapsed segment with priority ts, for callers that skip Create.
			/// </summary>
			public LineBorder(double length, int line_type, IColor color, IAttributeValue width, int ts)
			{
				LengthValue = length;
				StyleCode = (byte)line_type;
				BorderColor = color;
				StyleAttribute = width;
				PriorityValue = ts;
				this.is_center = true;
			}
			#endregion

			#region Overrided methods
			/// <summary>
			/// Unlike the other Clones, this one carries over priority, the collapsed flag and the
			/// forced flag.
			/// </summary>
			public override BorderSpecification Clone()
			{
				BorderSegment ln = new LineBorder(LengthValue, StyleCode, BorderColor, StyleAttribute);
				ln.Priority = Priority;
				ln.IsCollapsed = IsCollapsed;
				ln.SetForced(is_double);
				return ln;
			}

			public override bool IsAtLeast(BorderSpecification line)
			{
				// && binds before ||, so this holds for style 0 at any length, or for style 9 only
				// with positive length. Otherwise the argument must be a LineBorder for the cast.
				if (line.Style == 0 || line.Style == 9 && line.Length > 0)
				{
					return true;
				}
				return this >= (LineBorder)line;
			}
			#endregion

			/// <summary>
			/// Both operands must be non-null. A collapsed a compares only priorities and ignores
			/// whether b is collapsed. Otherwise style 9 wins (even against another 9), style 0
			/// loses, a longer length wins, and a length tie goes to the higher style code. For
			/// example, style 3 with length 1 against style 1 with length 1 gives true.
			/// </summary>
			public static bool operator >= (LineBorder a, LineBorder b)
			{
				if (a.IsCollapsed)
				{
					return a.Priority >= b.Priority;
				}
				else
				{
					if (a.Style == 9)
					{
						return true;
					}
					if (b.Style == 9)
					{
						return false;
					}

					if (a.Style == 0 && b.Style != 0)
					{
						return false;
					}
					if (b.Style == 0 && a.Style != 0)
					{
						return true;
					}

					if (a.Length != b.Length)
					{
						return a.Length >= b.Length;
					}
				}

				return a.Style >= b.Style;
			}

			public static bool operator <= (LineBorder a, LineBorder b)
			{
				if (a.IsCollapsed)
				{
					return a.Priority <= b.Priority;
				}
				// A non-collapsed a with equal style and length gives true here even though >= is
				// also true.
				return a.Style == b.Style && a.Length == b.Length || !(a >= b);
			}

			public static bool operator == (LineBorder a, LineBorder b)
			{
				// A collapsed a compares only Priority, like the other operators.
				if (a.IsCollapsed)
				{
					return a.Priority == b.Priority;
				}
				return a.Style == b.Style && a.Length == b.Length;
			}

			public static bool operator != (LineBorder a, LineBorder b)
			{
				if (a.IsCollapsed)
				{
					return !(a.Priority == b.Priority);
				}
				return a.Style != b.Style || !(a.Length == b.Length);
			}

			public static bool IsEmpty(BorderSpecification line)
			{
				// The argument must be non-null; styles 0 and 9 count as empty.
				return line.Style == 0 || line.Style == 9;
			}

			public override bool Equals(object obj)
			{
				return obj != null && obj is BorderSpecification  && this == obj as BorderSpecification;
			}

			public override int GetHashCode()
			{
				return Color.GetHashCode() ^ Style.GetHashCode() ^ Length.GetHashCode();
			}
		}
	}
}
