/*
 * Nine on/off settings for the alt output are kept here, covering how fonts, images and ICC colour
 * profiles are embedded. Load reads them from the "alt-output" section of a config element, and
 * Save writes them back, split into "fonts", "images" and "colors" groups. The same fields back
 * the public properties, which the dynamic type descriptor exposes under three expandable header
 * entries. Two setters switch off a dependent option, and two browsability callbacks hide that
 * option while its parent setting is off. Everything is read and written through the fields, so
 * Load, Save, the setters and the callbacks all see one shared state.
 */
namespace Dalronia.Drawing.Document.AltXml
{
using Rectangle2 = Dalronia.Core.Rectangle2;

	using System;
	using System.IO;
	using System.Collections;
	using System.ComponentModel;

	using Dalronia.Core;

	using Dalronia.Drawing.Fonts2;
	using Dalronia.Drawing.Document.Faces;
	using Dalronia.Drawing.Document.Content;
	using Dalronia.Drawing.Images;

	using DisplayNameAttribute = Dalronia.Core.DynamicTypeDescriptor.DisplayNameAttribute;
	using DescriptorPropertyAttribute = Dalronia.Core.DynamicTypeDescriptor.DescriptorPropertyAttribute;
	using DescriptorMethodAttribute = Dalronia.Core.DynamicTypeDescriptor.DescriptorMethodAttribute;
	using PropertyKind = Dalronia.Core.DynamicTypeDescriptor.PropertyKind;
	using ConverterMember = Dalronia.Core.DynamicTypeDescriptor.ConverterMember;
	using PropertyMember = Dalronia.Core.DynamicTypeDescriptor.PropertyMember;


	#region AltOutputSettings Class

	/// <summary>
	/// Summary description for Config.
	/// </summary>
	internal class AltOutputSettings : ConfigNode
	{
		/// <summary>
		/// These initial values are what a new node saves until Load or a setter changes them: font
		/// and image embedding start off, font, image and relative path embedding start on, and ICC
		/// embedding is on while ICC paths are off.
		/// </summary>
		bool embedFonts = false;
		bool embedFontsAlways = true;
		bool embedFontPaths = true;
		/// <summary>
		/// Only the EmbedSystemFonts setter forces this to false. Load and MakeFontSubsets assign
		/// it directly, so it can hold true while embedFonts is false.
		/// </summary>
		bool useFontSubsets = false;
		bool embedImages = false;
		bool embedImagePaths = true;
		/// <summary>
		/// Only the EmbedImagePaths setter forces this to false. Load and EmbedRelativePaths can
		/// set it true regardless of embedImagePaths.
		/// </summary>
		bool embedRelativeImagePaths = true;
		bool embedIcc = true;
		bool embedIccPaths = false;


		#region Constructors

		public AltOutputSettings()
			: base()
		{
		}

		public AltOutputSettings( AltOutputSettings parent )
			: base()
		{
			// Only this constructor links a parent. Its settings still start from the field
			// defaults, because nothing is copied from the parent.
			this.Parent2 = parent;
		}

		#endregion 

		#region Configuration implementation

		public override ConfigNode GetChild( string name )
		{
			// There are no child nodes: every name gives null, so all settings live in this node's
			// own section.
			return null;
		}

		/// <summary>
		/// Each setting stays at its field default when its key is missing, empty or fails to
		/// parse. The section and groups are created if absent.
		/// </summary>
		protected override void Load( ConfigElement p )
		{
			// The groups are read in the order fonts, images, colors. Each key is parsed on its
			// own, so one bad value affects only its own field.
			ConfigElement sec = p.GetOrAddSection( "alt-output" );
			if( sec != null )
			{
				ConfigElement fntsec = sec.GetOrAddPropertyGroup( "fonts" );
				if( fntsec != null )
				{
					string s = fntsec["embed"];
					if( s != null && s.Length > 0 )
					{
						// This assigns the field directly, without the EmbedSystemFonts setter. A
						// loaded false here therefore leaves subsets as they were, and their value
						// depends only on the later "subsets" key.
						try { embedFonts = UnitConverter.Parse2( s ); }
						catch {}
					}
					s = fntsec["embed-always"];
					if( s != null && s.Length > 0 )
					{
						try { embedFontsAlways = UnitConverter.Parse2( s ); }
						catch {}
					}
					s = fntsec["embed-path"];
					if( s != null && s.Length > 0 )
					{
						try { embedFontPaths = UnitConverter.Parse2( s ); }
						catch {}
					}
					s = fntsec["subsets"];
					if( s != null && s.Length > 0 )
					{
						try { useFontSubsets = UnitConverter.Parse2( s ); }
						catch {}
					}
				}

				// As with fonts, "embed-relative" is loaded straight into its field, so a false
				// "embed-path" does not clear it here.
				ConfigElement imgsec = sec.GetOrAddPropertyGroup( "images" );
				if( imgsec != null )
				{
					string s = imgsec["embed"];
					if( s != null && s.Length > 0 )
					{
						try { embedImages = UnitConverter.Parse2( s ); }
						catch {}
					}
					s = imgsec["embed-path"];
					if( s != null && s.Length > 0 )
					{
						try { embedImagePaths = UnitConverter.Parse2( s ); }
						catch {}
					}
					s = imgsec["embed-relative"];
					if( s != null && s.Length > 0 )
					{
						try { embedRelativeImagePaths = UnitConverter.Parse2( s ); }
						catch {}
					}
				}

				// The stored keys are "embed-icc" and "embed-icc-path". These differ from the
				// descriptor keys "colors.embed" and "colors.embed-path" on the properties below.
				ConfigElement colsec = sec.GetOrAddPropertyGroup( "colors" );
				if( colsec != null )
				{
					string s = colsec["embed-icc"];
					if( s != null && s.Length > 0 )
					{
						try { embedIcc = UnitConverter.Parse2( s ); }
						catch {}
					}
					s = colsec["embed-icc-path"];
					if( s != null && s.Length > 0 )
					{
						try { embedIccPaths = UnitConverter.Parse2( s ); }
						catch {}
					}
				}
			}
		}

		/// <summary>
		/// Writes every setting back, which creates the section and groups when they are missing.
		/// </summary>
		protected override void Save( ConfigElement p )
		{
			// The section and group are looked up again for every key. Each key name and group
			// must match what Load reads, or the saved value would not load back.
			// UnitConverter.ToString is the counterpart of the Parse2 calls in Load.
			p.GetOrAddSection( "alt-output" ).GetOrAddPropertyGroup( "fonts" ).GetOrAddProperty( "embed" ).Value = UnitConverter.ToString( embedFonts );
			p.GetOrAddSection( "alt-output" ).GetOrAddPropertyGroup( "fonts" ).GetOrAddProperty( "embed-always" ).Value = UnitConverter.ToString( embedFontsAlways );
			p.GetOrAddSection( "alt-output" ).GetOrAddPropertyGroup( "fonts" ).GetOrAddProperty( "embed-path" ).Value = UnitConverter.ToString( embedFontPaths );
			p.GetOrAddSection( "alt-output" ).GetOrAddPropertyGroup( "fonts" ).GetOrAddProperty( "subsets" ).Value = UnitConverter.ToString( useFontSubsets );
			p.GetOrAddSection( "alt-output" ).GetOrAddPropertyGroup( "images" ).GetOrAddProperty( "embed" ).Value = UnitConverter.ToString( embedImages );
			p.GetOrAddSection( "alt-output" ).GetOrAddPropertyGroup( "images" ).GetOrAddProperty( "embed-path" ).Value = UnitConverter.ToString( embedImagePaths );
			p.GetOrAddSection( "alt-output" ).GetOrAddPropertyGroup( "images" ).GetOrAddProperty( "embed-relative" ).Value = UnitConverter.ToString( embedRelativeImagePaths );
			p.GetOrAddSection( "alt-output" ).GetOrAddPropertyGroup( "colors" ).GetOrAddProperty( "embed-icc" ).Value = UnitConverter.ToString( embedIcc );
			p.GetOrAddSection( "alt-output" ).GetOrAddPropertyGroup( "colors" ).GetOrAddProperty( "embed-icc-path" ).Value = UnitConverter.ToString( embedIccPaths );
		}

		#endregion 

		#region Fonts

		/// <summary>
		/// Placeholder expandable header for the fonts group; its value is always empty and writes
		/// are ignored.
		/// </summary>
		[DisplayName( "Fonts Options" )]
		[Description( "Alt font-related options" )]
		[Category( "Alt Output Options" )]
		[DescriptorProperty( Key = "fonts", Expandable = true )]
		string Fonts
		{
			get { return string.Empty; }
			set {}
		}

		/// <summary>
		/// With RefreshProperties.All, a property grid re-queries every property after this one
		/// changes. That lets IsSubsetsBrowsable run again, so "Make Font Subsets" appears or
		/// disappears.
		/// </summary>
		[DescriptorProperty( Key = "fonts.embed", Group = "fonts", Type = PropertyKind.Boolean )]
		[DisplayName( "Embed System Fonts" )]
		[Description( "Allows to embed system fonts" )]
		[RefreshProperties( RefreshProperties.All )]
		[Category( "Alt Output Options" )]
		public bool EmbedSystemFonts
		{
			get { return embedFonts; }
			set
			{
				// Turning embedding off also clears subsets, so subsets are never left on while
				// embedding is off.
				if( false == ( embedFonts = value ) )
				{
					useFontSubsets = false;
				}
			}
		}

		/// <summary>
		/// No other setting depends on this flag, and it has no browsability callback.
		/// </summary>
		[DescriptorProperty( Key = "fonts.embed-always", Group = "fonts", Type = PropertyKind.Boolean )]
		[DisplayName( "Embed System Fonts Always" )]
		[Description( "Allows to use embeddable system fonts only" )]
		[Category( "Alt Output Options" )]
		public bool EmbedSystemFontsAlways
		{
			get { return embedFontsAlways; }
			set
			{
				embedFontsAlways = value;
			}
		}

		[DescriptorProperty( Key = "fonts.embed-path", Group = "fonts", Type = PropertyKind.Boolean )]
		[DisplayName( "Embed System Fonts Paths" )]
		[Description( "Allows to embed system font paths" )]
		[Category( "Alt Output Options" )]
		public bool EmbedSystemFontsPaths
		{
			get { return embedFontPaths; }
			set
			{
				embedFontPaths = value;
			}
		}

		/// <summary>
		/// The setter does not check embedFonts. The grid hides this option while embedding is off,
		/// but code can still set it to true.
		/// </summary>
		[DescriptorProperty( Key = "fonts.subsets", Group = "fonts", Type = PropertyKind.Boolean )]
		[DisplayName( "Make Font Subsets" )]
		[Description( "Allows to make font subsets" )]
		[Category( "Alt Output Options" )]
		public bool MakeFontSubsets
		{
			get { return useFontSubsets; }
			set
			{
				useFontSubsets = value;
			}
		}

		/// <summary>
		/// Subsets are shown only while font embedding is on; returning true marks the answer as
		/// handled.
		/// </summary>
		[DescriptorMethod( PropertyName = "fonts.subsets", Member = PropertyMember.IsBrowsable )]
		bool IsSubsetsBrowsable( System.ComponentModel.PropertyDescriptor descriptor, out bool browsable )
		{
			// Example: with embedFonts false, browsable is false and the subsets entry is hidden.
			// The method always returns true, so its answer is always used.
			browsable = embedFonts;
			return true;
		}

		/// <summary>
		/// This is shared by the three header entries. For a string source it returns true with
		/// result false: the call is handled and conversion is refused, so the always-empty headers
		/// cannot be typed into. For any other source type it returns false, leaving the answer
		/// unhandled.
		/// </summary>
		[DescriptorMethod( PropertyName = "fonts", ConverterRole = ConverterMember.CanConvertFrom )]
		[DescriptorMethod( PropertyName = "colors", ConverterRole = ConverterMember.CanConvertFrom )]
		[DescriptorMethod( PropertyName = "images", ConverterRole = ConverterMember.CanConvertFrom )]
		bool CanConvertFromString( System.ComponentModel.PropertyDescriptor descriptor, System.ComponentModel.ITypeDescriptorContext context, System.Type sourceType, out bool result )
		{
			if( sourceType == typeof( string ) )
			{
				result = false;
				return true;
			}
			result = true;
			return false;
		}

		#endregion

		#region Images

		/// <summary>
		/// This is the header for the images group. Like Fonts, its value is always empty and
		/// writes are ignored.
		/// </summary>
		[DisplayName( "Image Options" )]
		[Description( "Alt image-related options" )]
		[Category( "Alt Output Options" )]
		[DescriptorProperty( Key = "images", Expandable = true )]
		string Images
		{
			get { return string.Empty; }
			set {}
		}

		[DescriptorProperty( Key = "images.embed", Group = "images", Type = PropertyKind.Boolean )]
		[DisplayName( "Embed Images" )]
		[Description( "Allows to embed images" )]
		[Category( "Alt Output Options" )]
		public bool EmbedImages
		{
			get { return embedImages; }
			set
			{
				embedImages = value;
			}
		}

		/// <summary>
		/// RefreshProperties.All makes the grid re-run IsRelativePathsBrowsable after this changes,
		/// so the relative option is shown or hidden to match.
		/// </summary>
		[DescriptorProperty( Key = "images.embed-path", Group = "images", Type = PropertyKind.Boolean )]
		[DisplayName( "Embed Images Paths" )]
		[Description( "Allows to embed image paths" )]
		[RefreshProperties( RefreshProperties.All )]
		[Category( "Alt Output Options" )]
		public bool EmbedImagePaths
		{
			get { return embedImagePaths; }
			set
			{
				// Turning absolute paths off also clears relative paths.
				if( false == ( embedImagePaths = value ) )
				{
					embedRelativeImagePaths = false;
				}
			}
		}

		/// <summary>
		/// The setter does not check embedImagePaths. Turning this on leaves embedImagePaths
		/// unchanged, even when that is false.
		/// </summary>
		[DescriptorProperty( Key = "images.embed-relative", Group = "images", Type = PropertyKind.Boolean )]
		[DisplayName( "Embed Relative Paths" )]
		[Description( "Allows to embed relative image paths" )]
		[RefreshProperties( RefreshProperties.All )]
		[Category( "Alt Output Options" )]
		public bool EmbedRelativePaths
		{
			get { return embedRelativeImagePaths; }
			set
			{
				embedRelativeImagePaths = value;
			}
		}

		[DescriptorMethod( PropertyName = "images.embed-relative", Member = PropertyMember.IsBrowsable )]
		bool IsRelativePathsBrowsable( System.ComponentModel.PropertyDescriptor descriptor, out bool browsable )
		{
			// Example: with embedImagePaths false, browsable is false and "Embed Relative Paths"
			// is hidden. With it true, the option is shown.
			browsable = embedImagePaths;
			return true;
		}

		#endregion

		#region Colors

		/// <summary>
		/// This is the header for the colors group, with an empty value and ignored writes. No
		/// browsability callback exists for this group, so both ICC options are always listed.
		/// </summary>
		[DisplayName( "Colors Options" )]
		[Description( "Alt color-related options" )]
		[Category( "Alt Output Options" )]
		[DescriptorProperty( Key = "colors", Expandable = true )]
		string Colors
		{
			get { return string.Empty; }
			set {}
		}

		/// <summary>
		/// The descriptor key "colors.embed" names this property for the grid only. In the config
		/// file it is stored as "embed-icc".
		/// </summary>
		[DescriptorProperty( Key = "colors.embed", Group = "colors", Type = PropertyKind.Boolean )]
		[DisplayName( "Embed ICC Profiles" )]
		[Description( "Allows to embed icc profiles" )]
		[RefreshProperties( RefreshProperties.All )]
		[Category( "Alt Output Options" )]
		public bool EmbedIccProfiles
		{
			get { return embedIcc; }
			set
			{
				embedIcc = value;
			}
		}

		/// <summary>
		/// This is stored as "embed-icc-path" in the config, not under this descriptor key. Its
		/// setter has no dependency on EmbedIccProfiles.
		/// </summary>
		[DescriptorProperty( Key = "colors.embed-path", Group = "colors", Type = PropertyKind.Boolean )]
		[DisplayName( "Embed ICC Profiles Paths" )]
		[Description( "Allows to embed icc profiles paths" )]
		[RefreshProperties( RefreshProperties.All )]
		[Category( "Alt Output Options" )]
		public bool EmbedIccProfilesPaths
		{
			get { return embedIccPaths; }
			set
			{
				embedIccPaths = value;
			}
		}

		#endregion
	}

	#endregion
}
