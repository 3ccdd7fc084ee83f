/*
 * Defines the "fonts" configuration section with a font family, a size and a size scale. Each of
 * the three is reached through a static, shared descriptor, with defaults "Arial", 10 and 1.2.
 * Values are stored per instance and, when absent, inherited from a parent FontSettings.
 * AllProperties and SerializedProperties return the same array, so all three appear both in the
 * property grid and in XML.
 */
using System.ComponentModel;
using Dalronia.Publisher;
using Dalronia.Fonts;
using Dalronia.Fonts.Callbacks;

namespace Dalronia.Publisher.Configuration {
	using PageLayout = Dalronia.Fonts.Callbacks.PageLayout;
	public class FontSettings : ConfigSection {
		/// <summary>
		/// Default Font
		/// </summary>
		public string DefaultFont {
			// Resolves through this section, then its ancestors, then the descriptor default.
			get { return fontFamilyProperty.GetValue( this ); }
			set { fontFamilyProperty.SetValue( this, value ); }
		}
		/// <summary>
		/// Default Font Size
		/// </summary>
		public double DefaultFontSize {
			get { return fontSizeProperty.GetValue( this ); }
			// Validated against the inclusive range 8 to 40. Example: setting 41 throws
			// ArgumentOutOfRangeException, and a read-only section throws
			// InvalidOperationException before the check.
			set { fontSizeProperty.SetValue( this, value ); }
		}
		/// <summary>
		/// Default Font Size Scaling
		/// </summary>
		public double DefaultFontSizeScale {
			get { return fontSizeScaleProperty.GetValue( this ); }
			// Accepts 1 through 2 inclusive. For example, 0.5 throws ArgumentOutOfRangeException.
			set { fontSizeScaleProperty.SetValue( this, value ); }
		}


		#region Property descriptors

		/// <summary>
		/// Default Font
		/// </summary>
		private static readonly StringProperty fontFamilyProperty = new StringProperty( "font-family", 0, "Arial" ) { DisplayName = "Default Font", Description = "Default Font Family", Category = "Default Font" };
		/// <summary>
		/// Default Font Size
		/// </summary>
		private static readonly DoubleProperty fontSizeProperty = new DoubleProperty( "font-size", 1, 10 ) { DisplayName = "Default Font Size", Description = "Default Font Size", Category = "Default Font", Min = 8, Max = 40 };
		/// <summary>
		/// Default Font Size Scaling
		/// </summary>
		private static readonly DoubleProperty fontSizeScaleProperty = new DoubleProperty( "font-size-scale", 2, 1.2 ) { DisplayName = "Default Font Size Scaling", Description = "Default Font Size Scaling", Category = "Default Font", Min = 1, Max = 2 };
		#endregion

		protected override ConfigProperty[] AllProperties {
			get { return properties; }
		}
		protected override ConfigProperty[] SerializedProperties {
			get { return properties; }
		}

		/// <summary>
		/// Static initializers run in textual order, so the descriptor fields above must stay
		/// declared before this array or it would hold nulls. Their indexes 0, 1 and 2 must stay
		/// distinct, because they key the stored values.
		/// </summary>
		private static readonly ConfigProperty[] properties = {
			fontFamilyProperty,
			fontSizeProperty,
			fontSizeScaleProperty
		};

		private Dalronia.Fonts.FontInfo fontInfo = new Dalronia.Fonts.FontInfo( false, 0.20943951023931953, 0.20943951023931953 );
		/// <summary>
		/// Inits a new instance of <see cref="T:Dalronia.Publisher.Configuration.FontSettings"></see>.
		/// </summary>
		public FontSettings()
			: base( "fonts" )
		{
		}


		/// <summary>
		/// Values this section does not set are read from the given parent.
		/// </summary>
		public FontSettings( FontSettings parent )
			: base( "fonts", parent )
		{
		}

		public FontInfo Metrics {
			get { return default( FontInfo ); }
		}
		/// <summary>
		/// Builds a new PageLayout with FontSourceKind2.Default on every read.
		/// </summary>
		public PageLayout Source {
			get { return new PageLayout( FontSourceKind2.Default ); }
		}
	}
}
