/*
 * Describes the default page as six length settings: width, height and four margins. Each setting
 * is held by a static LengthProperty descriptor that carries its name, an index, a default value,
 * display text and an allowed range. The public properties read and write through these
 * descriptors, passing the instance. The base class receives the same six descriptors through
 * Properties and PropertyList. The page defaults to 210 by 297 millimetres, the ISO A4 size, with
 * all four margins at zero.
 */
using LengthValue = Dalronia.Xml.Attributes.NumberAttribute;
using AttributeKind = Dalronia.Xml.Attributes.AttributeKind;

namespace Dalronia.Publisher.Configuration {
	/// <summary>
	/// The default page: its size and margins, read in points. The FO formatter clamps page
	/// sizes into MinPageSize..MaxPageSize.
	/// </summary>
	public class PageSettings : ConfigurableBase {
		/// <summary>
		/// The smallest and largest page side in points that a PDF page may have (3 to 14400 units).
		/// </summary>
		public const double MinPageSize = 3.0;
		public const double MaxPageSize = 14400.0;

		/// <summary>
		/// The second argument runs from 0 to 5 across the six descriptors, in the same order as
		/// the properties array below.
		/// </summary>
		private static readonly LengthProperty width = new LengthProperty( "width", 0, new LengthValue( 210.0, AttributeKind.Millimeter ) ) {
			DisplayName = "Width",
			Description = "Default page width.",
			Category = "Page Size",
			Minimum = MinPageSize,
			Maximum = MaxPageSize
		};

		private static readonly LengthProperty height = new LengthProperty( "height", 1, new LengthValue( 297.0, AttributeKind.Millimeter ) ) {
			DisplayName = "Height",
			Description = "Default page height.",
			Category = "Page Size",
			Minimum = MinPageSize,
			Maximum = MaxPageSize
		};

		/// <summary>
		/// Margins may go down to 0, but the two sizes may not go under MinPageSize. All six
		/// settings share MaxPageSize as their upper bound. The margin defaults are 0 in
		/// AttributeKind.Scale rather than in millimetres.
		/// </summary>
		private static readonly LengthProperty leftMargin = new LengthProperty( "margin-left", 2, new LengthValue( 0.0, AttributeKind.Scale ) ) {
			DisplayName = "Left Margin",
			Description = "Default left page margin.",
			Category = "Margins",
			Minimum = 0.0,
			Maximum = MaxPageSize
		};

		private static readonly LengthProperty topMargin = new LengthProperty( "margin-top", 3, new LengthValue( 0.0, AttributeKind.Scale ) ) {
			DisplayName = "Top Margin",
			Description = "Default top page margin.",
			Category = "Margins",
			Minimum = 0.0,
			Maximum = MaxPageSize
		};

		private static readonly LengthProperty rightMargin = new LengthProperty( "margin-right", 4, new LengthValue( 0.0, AttributeKind.Scale ) ) {
			DisplayName = "Right Margin",
			Description = "Default right page margin.",
			Category = "Margins",
			Minimum = 0.0,
			Maximum = MaxPageSize
		};

		private static readonly LengthProperty bottomMargin = new LengthProperty( "margin-bottom", 5, new LengthValue( 0.0, AttributeKind.Scale ) ) {
			DisplayName = "Bottom Margin",
			Description = "Default bottom page margin.",
			Category = "Margins",
			Minimum = 0.0,
			Maximum = MaxPageSize
		};

		/// <summary>
		/// Both overrides below return this one shared array, so every PageSettings instance
		/// exposes the same descriptors in this order.
		/// </summary>
		private static readonly ConfigurableProperty[] properties = { width, height, leftMargin, topMargin, rightMargin, bottomMargin };

		public PageSettings()
			: base( "page" )
		{ }

		/// <summary>
		/// Passes source to the base class under the same "page" name; how the values are taken
		/// from source is left to the base class.
		/// </summary>
		public PageSettings( PageSettings source )
			: base( "page", source )
		{ }

		/// <summary>
		/// The descriptor is shared by all instances, and it is given this object to read from or
		/// write to.
		/// </summary>
		public double Width {
			get { return width.GetLength( this ); }
			set { width.SetLength( this, value ); }
		}

		public double Height {
			get { return height.GetLength( this ); }
			set { height.SetLength( this, value ); }
		}

		public double LeftMargin {
			get { return leftMargin.GetLength( this ); }
			set { leftMargin.SetLength( this, value ); }
		}

		public double TopMargin {
			get { return topMargin.GetLength( this ); }
			set { topMargin.SetLength( this, value ); }
		}

		public double RightMargin {
			get { return rightMargin.GetLength( this ); }
			set { rightMargin.SetLength( this, value ); }
		}

		public double BottomMargin {
			get { return bottomMargin.GetLength( this ); }
			set { bottomMargin.SetLength( this, value ); }
		}

		protected override ConfigurableProperty[] Properties {
			get { return properties; }
		}

		protected override ConfigurableProperty[] PropertyList {
			get { return properties; }
		}
	}
}
