/*
 * Supplies the formatting layer with fixed warning texts and a text direction that combines an
 * angle with an orientation. It also provides a box of font metric positions rebased on an
 * alignment line, and border specifications with a conflict-resolution ordering. PlacedBox uses a
 * TextDirection to decide whether metrics are read in flipped form and how its shift is computed.
 * BorderSpecification.Create turns a parsed border attribute into one of three border kinds. A
 * conditional or fixed border holds the raw width value, and its Length stays 0 until Init
 * resolves that value against the formatting options.
 */
using AttributeNames = Dalronia.Xml.FO.Formatting.XslFoSchema;
using ResolveContext = Dalronia.Xml.IContext;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using System;
using Dalronia.Xml.FO.Formatting;
using Dalronia.Xml.ElementTree;
using Dalronia.Xml.FO.Formatting.Elements;
namespace Dalronia.Xml.FO.Borders
{
	/// <summary>
	/// Message texts used for warnings and errors; AreaTreeName is a fixed name string kept
	/// alongside them.
	/// </summary>
	internal sealed class ErrorMessages
	{ 
		public const string UndefinedCharacter = "Undefined character";

		public const string LineOverflow  = "Line owerflow";

		public const string UndefinedRepeatablePageMaster = "Undefined page-master in the repeatable page-master-specifier";
		public const string UndefinedConditionalPageMaster = "Undefined page-master in the conditional page-master-specifier";
		public const string HyphenationFileNotFound = "Hyphenation file not found";

		public const string InvalidTextAlign = "Invalid text-align";
		public const string TableHeaderTooBig = "Table header is too big and is discarded";
		public const string TableDoesNotFit = " The fo:table doesn't fit into given page layout.";
		public const string TableFooterTooBig = "Table footer is too big and is discarded";
		public const string TableTooBig = "Table is too big and is discarded";

		public const string ExternalImageNotFound = "External image was not found";
		public const string TableWidthCannotEnlarge = "The table width can not be enlarged";
		public const string ContentOverflow = "Content overflow";
		public const string InvalidPageLayout = "Invalid page layout";

		public const string InvalidCharacter = "Invalid fo:character";
		public const string SimplePageMasterNotFound = "Appropriate fo:simple-page-master not found.";
		public const string ColorProfileNotFound = "Color profile not found.";

		public const string EmptyInlineInFootnote = "There is an empty fo:inline in the fo:footnote.";
		public const string InconsistentKeeps = "Inconsistent keeps found.";

		public const string AttributeCountInvalid = "Number of attributes must be 1,3 or 4.";
		public const string ColorspaceChannelMismatch = "Number of colorspace channels must be congruent with numbers of colorspace attributes.";
		public const string UnknownColorspace = "Unknown colorspace.";
		public const string InvalidDimensions = "Invalid dimensions.";
		public const string LeaderPatternTooLong = "Leader-pattern is too long for specified leader-length.  Leader-length will be increased";
		public const string UndefinedColorProfile = "Undefined Color profile";
		public const string FontNotEmbedded = "Font not embeded";
		public const string FontNotFound = "Font not found";
		public const string FontCharsetIncomplete = "Font doesn't include the whole charset";

		public const string InternalError = "Internal Error";

		public const string InvalidPageSequence = "Invalid page sequence";
		public const string InvalidPageLayoutDefinition = "Invalid page layout";
		public const string InvalidPageMaster = "Invalid page master";

		public const string NoContentToFormat = "No contents to format";

		public ErrorMessages()
		{
		}
		public const string AreaTreeName = "Dalronia.AreaTree";
	}

	/// <summary>
	/// Immutable pairing of a rotation angle with a base orientation; the constructor computes the
	/// resolved direction once by rotating the base orientation by the angle.
	/// </summary>
	internal struct TextDirection
	{
		private int angle;
		private Dalronia.Core.Orientation direction;
		private Dalronia.Core.Orientation trueDirection;

		public int Angle
		{
			get { return angle; }
		}
		public Dalronia.Core.Orientation Direction
		{
			get { return direction; }
		}
		public Dalronia.Core.Orientation ResolvedDirection
		{
			get { return trueDirection; }
		}
		/// <summary>
		/// Both flags test the resolved direction, not the base one.
		/// </summary>
		public bool IsFlipped
		{
			get { return trueDirection.IsVertical; }
		}
		public bool IsOpposed
		{
			get { return trueDirection.IsHorizontal; }
		}

		public TextDirection( int angle, Dalronia.Core.Orientation direction )
		{
			this.angle = angle;
			this.direction = direction;
			this.trueDirection = Dalronia.Core.Orientation.Rotate( direction, angle );
		}

	}

	/// <summary>
	/// Positions of a font's metric lines along one axis, all measured relative to the alignment
	/// line chosen by Side. Fields start as NaN, and TopEdge and BottomEdge stay NaN unless a
	/// caller assigns them.
	/// </summary>
	internal class PlacedBox
	{
		protected TextDirection Rotation;
		protected Dalronia.Drawing.Fonts.MetricKey Side;

		protected double Shift = double.NaN;
		public double Before = double.NaN;
		public double After = double.NaN;
		public double Start = double.NaN;
		public double End = double.NaN;
		public double Near = double.NaN;
		public double Far = double.NaN;
		public double Leading = double.NaN;
		public double Trailing = double.NaN;

		public double TopEdge = double.NaN;
		public double BottomEdge = double.NaN;

		public PlacedBox( Dalronia.Drawing.Fonts.IFontMetrics global, Dalronia.Drawing.Fonts.MetricKey align, TextDirection direction)
		{
			// The metrics are fetched for the alignment key, in flipped form when the resolved
			// direction is vertical.
			Dalronia.Drawing.Fonts.GlyphMetrics baseLine = global.GetPosition( align, direction.IsFlipped );

			this.Side =  align;

			// Each metric goes into a fixed named slot, the same pairing the indexer reads back,
			// so this[Side] below returns the alignment value.
			this.Leading = baseLine.StemV;
			this.Trailing = baseLine.StemH;

			this.Before = baseLine.None;
			this.After = baseLine.Ascender;
			this.Start = baseLine.Descender;
			this.End = baseLine.LineGap;
			this.Near = baseLine.CapHeight;
			this.Far = baseLine.XHeight;

			// The rotation must be stored before the indexer is used, because the Bottom, Top,
			// Middle and Baseline keys consult Orientation.IsOpposed.
			this.Rotation = direction;

			// Subtracting the alignment value puts the alignment line at 0. For example, with Side
			// Ascender and an ascender of 800, After becomes 0 and a descender of -200 becomes
			// -1000 in Start. If the indexer yields NaN for Side, every rebased field becomes NaN.
			double offset = this[ this.Side ];

			this.Leading -= offset;
			this.Trailing -= offset;
			this.Before -= offset;
			this.After -= offset;
			this.Start -= offset;
			this.End -= offset;
			this.Near -= offset;
			this.Far -= offset;
			// Shift keeps the original alignment value. For the adjustment below, an angle of -90
			// maps to (-90 % 360 + 360) % 360 = 270, which is at least 180; an angle of 90 stays
			// 90 and keeps the plain offset.
			this.Shift = offset;
			// For angles from 180 up to 360 the shift also subtracts the rebased Leading and
			// Trailing. A negative angle is first mapped into the range 0 to 360.
			if ( ( ( this.Orientation.Angle % 360 + 360 ) % 360 ) >= 180 )
				this.Shift = -this.Leading - this.Trailing + this.Shift;
		}

		public double Offset
		{
			get { return Shift; }
		}

		/// <summary>
		/// Mirrors the box by negating every position and the shift; NaN fields stay NaN.
		/// </summary>
		public void Invert()
		{
			this.Before  *= -1;
			this.After  *= -1;
			this.Start  *= -1;
			this.End  *= -1;
			this.Near  *= -1;
			this.Far  *= -1;
			this.Leading  *= -1;
			this.Trailing *= -1;
			this.TopEdge *= -1;
			this.BottomEdge *= -1;
			this.Shift *= -1;
		}

		public TextDirection Orientation
		{
			get { return Rotation; }
		}
		/// <summary>
		/// Reads a position by metric key. Bottom, Top, Middle and Baseline have a value only when
		/// the resolved direction is horizontal and give NaN otherwise, and any key not listed
		/// returns BottomEdge.
		/// </summary>
		public double this[ Dalronia.Drawing.Fonts.MetricKey index ]
		{
			get
			{
				switch ( index ) 
				{
					case Dalronia.Drawing.Fonts.MetricKey.None:
						return this.Before;

					case Dalronia.Drawing.Fonts.MetricKey.Ascender:
						return this.After;
					case Dalronia.Drawing.Fonts.MetricKey.Descender:
						return this.Start;

					case Dalronia.Drawing.Fonts.MetricKey.LineGap:
						return this.End;
					case Dalronia.Drawing.Fonts.MetricKey.CapHeight:
						return this.Near;

					case Dalronia.Drawing.Fonts.MetricKey.XHeight:
						return this.Far;
					case Dalronia.Drawing.Fonts.MetricKey.StemV:
						return this.Leading;
					case Dalronia.Drawing.Fonts.MetricKey.StemH:
						return this.Trailing;
					case Dalronia.Drawing.Fonts.MetricKey.ItalicAngle:
						return this.TopEdge;
					case Dalronia.Drawing.Fonts.MetricKey.Bottom:
						if ( this.Orientation.IsOpposed )
							return this.BottomEdge;
						else 
							return double.NaN;
					case Dalronia.Drawing.Fonts.MetricKey.Top:
						if ( this.Orientation.IsOpposed )
							return this.TopEdge;
						else 
							return double.NaN;

					case Dalronia.Drawing.Fonts.MetricKey.Middle:
						if ( this.Orientation.IsOpposed )
							return this.Leading;
						else 
							return double.NaN;

					case Dalronia.Drawing.Fonts.MetricKey.Baseline:
						if ( this.Orientation.IsOpposed )
							return this.Trailing;
						else 
							return double.NaN;

					default:
						return this.BottomEdge;
				}
			}
		}
	}


	/// <summary>
	/// Resolved border for one side, compared during border conflict resolution. The base class
	/// itself acts as an empty border: zero length, style none, transparent color, conditional, and
	/// it ignores its setters.
	/// </summary>
	internal class BorderSpecification
	{
		/// <summary>
		/// Returns the shared None border for a null attribute or for style none. Otherwise, a
		/// missing conditionality or conditionality code 14 gives a ConditionalBorder, and any
		/// other code a FixedBorder. The width starts at 0 and is filled in later by Init from
		/// info.Width.
		/// </summary>
		public static BorderSpecification Create( Attributes.BorderAttribute info, Formatting.Elements.FoElement fo, Dalronia.Drawing.FontProvider context ) 
		{
			if ( info != null )
			{
				if ( ( info.Style == null ) || ( info.Style.Type != NoneStyle ) )
				{
					bool allowBorderConflictResolution = 
						( ( info.Conditionality == null ) ||
						  ( info.Conditionality.Type == 14 ) );
	
					Dalronia.Drawing.Colors.IColor clr =  Dalronia.Drawing.Colors.RgbColor.Transparent;
	
					// The color comes from the border attribute. Only when that is not a
					// ColorAttribute does the element's own color property supply it, and with
					// neither the border stays transparent.
					ColorAttribute color = info.Color as ColorAttribute;
					if ( ( color == null )&&( fo != null ) )
					{
						color =  fo[ AttributeNames.Color ] as ColorAttribute;
						if ( color != null )
							clr = color.Create(context);
					}
					else if ( color != null )
						clr = color.Create(context);
	
					
					// A missing style and a non-positive style code both become 0, the none code.
					int style = 0;
					if ( ( info.Style != null ) && ( info.Style.Type > 0 ) ) 
					{
						style = info.Style.Type;
					}
	
					if ( allowBorderConflictResolution )
						return new ConditionalBorder(0, style, clr, info.Width);
					else 
						return new FixedBorder(0, style, clr, info.Width);
				}
			}
			return None;
		}

		public virtual bool IsConditional
		{
			get { return true; }
		}

		/// <summary>
		/// Decides whether this border survives; the base version always keeps it.
		/// </summary>
		public virtual bool ShouldKeep(bool canInherit) 
		{
			return true;
		}

		public virtual double Length
		{
			get { return 0;}
			set {}
		}
		

		public virtual int Style 
		{
			get { return NoneStyle;}
			set {}
		}

		public virtual Dalronia.Drawing.Colors.IColor Color 
		{
			get { return Dalronia.Drawing.Colors.RgbColor.Transparent; }
			set {}
		}


		/// <summary>
		/// Returns a plain base instance, not a copy of any subclass state; the subclasses override
		/// this.
		/// </summary>
		public virtual BorderSpecification Clone()
		{
			return new BorderSpecification();
		}

		public virtual void Init( double percent, FoOptions config, ResolveContext context )
		{
		}
		public virtual void Init( double percent, FoOptions config)
		{
		}

		public static BorderSpecification None
		{
			get
			{
				return noBorder;
			}
		}

		public virtual bool IsAtLeast( BorderSpecification infoB )
		{
			return this >= infoB;
		}

		/// <summary>
		/// Unlike ==, SameAs also requires equal colors.
		/// </summary>
		public virtual bool SameAs( BorderSpecification infoB )
		{
			return this.Style == infoB.Style &&
				this.Length == infoB.Length &&
				this.Color.Equals( infoB.Color );
		}

		/// <summary>
		/// Ranks two borders for conflict resolution. A null second ranks lower, hidden beats
		/// everything, and a non-none style beats none; after that the greater length wins, and
		/// equal lengths fall back to the higher style code. Example: solid 2pt against double 1pt
		/// gives true on length alone, two 1pt borders compare their style codes, and two none
		/// borders of equal length give false.
		/// </summary>
		public static bool operator >= ( BorderSpecification first, BorderSpecification second )
		{
			if ( (object) second == null )
				return true;

			if ( (object) first == null )
				return false;

			if ( first.Style == HiddenStyle )
				return true;

			if ( second.Style == HiddenStyle )
				return false;

			if ( first.Style == NoneStyle && 
				 second.Style == NoneStyle &&
				 first.Length == second.Length	)
				return false;

			if ( first.Style == NoneStyle &&
				 second.Style != NoneStyle )
				return false;

			if ( second.Style == NoneStyle &&
				 first.Style != NoneStyle )
				return true; 

			if ( first.Length != second.Length )
				return ( first.Length >= second.Length );

			return ( first.Style >= second.Style );
		}

		/// <summary>
		/// True when style and length both match, or when first does not rank at least as high as
		/// second.
		/// </summary>
		public static bool operator <= ( BorderSpecification first, BorderSpecification second )
		{
			return  ( (
					   ( first.Style == second.Style ) &&
					   ( first.Length == second.Length )
					  )
				      ||
					  !( first >= second )
					 );
		}
		/// <summary>
		/// Equality looks only at style and length; color is ignored.
		/// </summary>
		public static bool operator == ( BorderSpecification first, BorderSpecification second )
		{
			return
				first.Style == second.Style &&
				first.Length == second.Length;
		}
		public static bool operator != ( BorderSpecification first, BorderSpecification second )
		{
			return
				first.Style != second.Style ||
				first.Length != second.Length;
		}

		/// <summary>
		/// Null, none and hidden all count as empty.
		/// </summary>
		public static bool IsEmpty( BorderSpecification border ) 
		{
			return ( 
					 (object)border == null || 
					 border.Style == NoneStyle ||
					 border.Style == HiddenStyle
					);
		}

		public override bool Equals( object o )
		{
			return ( o != null && o is BorderSpecification && this == o as BorderSpecification );
		}
		
		public override int GetHashCode()
		{
			return this.Color.GetHashCode() ^ this.Style.GetHashCode() ^ this.Length.GetHashCode();
		}

		/// <summary>
		/// Single instance behind None, shared by every caller.
		/// </summary>
		private static BorderSpecification noBorder = new NoBorder();

		/// <summary>
		/// Style codes used by the base class; Init tests the same values 0 and 9 directly.
		/// </summary>
		private const int NoneStyle = 0;
		private const int HiddenStyle = 9;


		/// <summary>
		/// Border that may be overridden: ShouldKeep is true when the caller allows inheritance or
		/// when the border is empty.
		/// </summary>
		private class ConditionalBorder : BorderSpecification
		{

			public ConditionalBorder(double width, int style, Dalronia.Drawing.Colors.IColor color, IAttributeValue widthValue)
				: base()
			{
				this.Width = width;
				this.StyleCode = (byte) style;
				this.BorderColor = color;
				this.WidthValue = widthValue;
			}

			/// <summary>
			/// Width is the resolved length in use, while WidthValue keeps the attribute value it
			/// is computed from.
			/// </summary>
			protected double Width;
			protected byte StyleCode;
			protected Dalronia.Drawing.Colors.IColor BorderColor;
			protected IAttributeValue WidthValue;

			public override double Length
			{
				get { return this.Width; }
				set { this.Width = value; }
			}

			public override bool ShouldKeep(bool canInherit)
			{
				return canInherit || BorderSpecification.IsEmpty(this);
			}

			public override int Style
			{
				get { return this.StyleCode; }
				set { this.StyleCode = (byte)value; }
			}

			public override Dalronia.Drawing.Colors.IColor Color 
			{
				get { return this.BorderColor; }
				set { this.BorderColor = value; }
			}

			public override BorderSpecification Clone()
			{
				return new ConditionalBorder( this.Width, this.StyleCode, this.BorderColor, this.WidthValue );
			}

			/// <summary>
			/// Resolves the width for visible styles. The keyword codes 12, 11 and 10 are replaced
			/// by the configured thick, medium and thin point widths, other values are converted
			/// through ToLength with percent, and a missing value defaults to the medium width.
			/// Once replaced, WidthValue holds the point length, so a later Init reuses it. None
			/// and hidden styles get width 0.
			/// </summary>
			public override void Init( double percent, FoOptions config )
			{
				if ( (this.StyleCode!=0) && (this.StyleCode!=9) ) //hidden=9, none=0
				{
					if ( this.WidthValue!=null ) 
					{
						switch ( this.WidthValue.Type )
						{
							case 12: this.WidthValue = new LengthValue( config.BlockBorderThick, LengthValue.LengthUnit.Point ); break;
							case 11: this.WidthValue = new LengthValue( config.BlockBorderMedium, LengthValue.LengthUnit.Point ); break;
							case 10: this.WidthValue = new LengthValue( config.BlockBorderThin, LengthValue.LengthUnit.Point ); break;
						}

						this.Width = this.WidthValue.ToLength( null, percent ).Value;
					}
					else //default border width to config
					{
						this.WidthValue = new LengthValue( config.BlockBorderMedium, LengthValue.LengthUnit.Point );
						this.Width = this.WidthValue.ToLength( null, percent ).Value;
					}
				}
				else 
					this.Width = 0;
			}

			/// <summary>
			/// Same resolution, but existing width values are converted with the given context.
			/// Afterwards a negative or NaN width is reset to 0, with a warning when the context is
			/// a BlockProperties.
			/// </summary>
			public override void Init( double percent, FoOptions config, ResolveContext context )
			{
				if ( (this.StyleCode!=0) && (this.StyleCode!=9) )  //hidden=9, none=0
				{
					if ( this.WidthValue!=null ) 
					{
						switch ( this.WidthValue.Type )
						{
							case 12: this.WidthValue = new LengthValue( config.BlockBorderThick, LengthValue.LengthUnit.Point ); break;
							case 11: this.WidthValue = new LengthValue( config.BlockBorderMedium, LengthValue.LengthUnit.Point ); break;
							case 10: this.WidthValue = new LengthValue( config.BlockBorderThin, LengthValue.LengthUnit.Point ); break;
						}
						this.Width = this.WidthValue.ToLength( context, percent ).Value;
					}
					else //default border width to config
					{
						this.WidthValue = new LengthValue( config.BlockBorderMedium, LengthValue.LengthUnit.Point );
						this.Width = this.WidthValue.ToLength( null, percent ).Value;
					}
				}
				else 
					this.Width = 0;

                // The negated test catches NaN as well as negative widths, since any comparison
                // with NaN is false.
                if (!(this.Width >= 0))
                {
                    Dalronia.Xml.FO.Flow.Iterators.BlockProperties errorContext = context as Dalronia.Xml.FO.Flow.Iterators.BlockProperties;
                    if (errorContext != null)
                        errorContext.AddWarning("Invalid border width.");
                    this.Width = 0;
                }
			}

		}

		/// <summary>
		/// Border that cannot be overridden: it is not conditional, and it is kept only when empty,
		/// whatever the caller allows.
		/// </summary>
		private class FixedBorder : BorderSpecification.ConditionalBorder
		{
			public FixedBorder( double width, int style, Dalronia.Drawing.Colors.IColor color, IAttributeValue widthValue)
				: base( width, style, color, widthValue ) {}



			public override bool IsConditional
			{
				get
				{
					return false;
				}
			}

			public override BorderSpecification Clone()
			{
				return new FixedBorder( this.Width, this.StyleCode, this.BorderColor, this.WidthValue );
			}

			public override bool ShouldKeep( bool canInherit ) 
			{
				return  BorderSpecification.IsEmpty( this );
			}
		}

		/// <summary>
		/// Shared empty border returned by None; every setter is ignored, so the singleton cannot
		/// change.
		/// </summary>
		private class NoBorder : BorderSpecification
		{
			public NoBorder() {}

			public override bool IsConditional
			{
				get { return true; }
			}

			public override Dalronia.Drawing.Colors.IColor Color 
			{
				get { return Drawing.Colors.RgbColor.Transparent; }
				set {}
			}

			public override int Style 
			{
				get { return NoneStyle;}
				set {}
			}

			public override double Length
			{
				get { return 0.0;}
				set {}
			}
		}

	}

}
