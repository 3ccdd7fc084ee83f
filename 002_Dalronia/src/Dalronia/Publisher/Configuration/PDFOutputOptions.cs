/*
 * Exposes PDF output settings as typed properties over static option descriptors, each read and
 * written per instance through ConfigurableBase, together with the security and general output
 * settings passed to the constructor. Conformance presets are stored as display strings and
 * converted with ConformanceToString and ConformanceFromString. Derived rules decide whether fonts
 * must be embedded or subset and whether image resolutions are capped at the configured Dpi.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;

using Dalronia.Publisher.Configuration;


namespace Dalronia.Publisher.Configuration
{
	/// <summary>
	/// Configuration section named "pdf-output"; Properties lists the usual options, and
	/// AllProperties adds the ICC profile and the registry name.
	/// </summary>
	internal class PdfOutputOptions:ConfigurableBase
	{
		private readonly SecuritySettings m_Security;
		private readonly GeneralOutputOptions m_OutputOptions;

		/// <summary>
		/// Each option gets a distinct index as its second argument, 0 through 12 in declaration
		/// order.
		/// </summary>
		private static readonly BooleanOption option_std_type1 = new BooleanOption ("use-std-type1", 0, false)
				{
					DisplayName = "Use Standard Type1 Fonts",
					Description = "Allows to use standard PDF Type1 fonts",
					Category = "Fonts Options"
				};

		private static readonly BooleanOption option_std_type1_only = new BooleanOption ("use-std-type1-only", 1, false)
				{
					DisplayName = "Use Only Standard Type1 Fonts",
					Description = "Allows to use only standard PDF Type1 fonts",
					Category = "Fonts Options"
				};

		private static readonly BooleanOption		option_ignore_opacity	=
			new BooleanOption ("ignore-opacity", 2, false) {
				DisplayName = "Ignore Image Opacity",
				Description = "Ignores opacity in images.",
				Category = "Image Options"
			};

		/// <summary>
		/// Declared before option_conformance_level because static initializers run in text order
		/// and that option's IgnoredOptions array refers to this one and to option_registry_name;
		/// declared after it, both would still be null there.
		/// </summary>
		private static readonly StringOption		option_icc_profile		=
			new StringOption ("icc-profile", 3, "") {
				DisplayName = "ICC Profile",
				Description = "ICC Profile",
				Category = "Conformance"
			};

		/// <summary>
		/// Choices are "custom" followed by the keys of the output intent's RegistryNames.
		/// </summary>
		private static readonly ChoiceOption		option_registry_name	=
			new ChoiceOption ("registry-name", 4, "custom") {
				DisplayName = "Registry name",
				Description = "Registry name",
				Category = "Conformance",
				Values = GetRegistryNameValues ()
			};

		/// <summary>
		/// Default value and choices are strings produced by ConformanceToString, which
		/// ConformanceLevel parses back.
		/// </summary>
		private static readonly ChoiceOption		option_conformance_level=
			new ChoiceOption ("conformance-level", 5, ConformanceToString (ConfigPreset.Default)) {
				DisplayName = "Conformance level",
				Description = "Conformance level",
				Category = "Conformance",
				Values = new string[] {
					ConformanceToString (ConfigPreset.Default),
					ConformanceToString (ConfigPreset.PDF_A_1a),
					ConformanceToString (ConfigPreset.PDF_A_1b),
					ConformanceToString (ConfigPreset.PDFX_1_1a_2001),
					ConformanceToString (ConfigPreset.PDFX_1_1a_2003),
					ConformanceToString (ConfigPreset.PDFX_3_2002),
					ConformanceToString (ConfigPreset.PDFX_3_2003),
					ConformanceToString (ConfigPreset.PDFX_4),
				},
				IgnoredOptions = new ConfigurableProperty [] { option_icc_profile, option_registry_name },
			};

		private static readonly BooleanOption		option_use_encoding		=
			new BooleanOption ("use-encoding", 6, true) {
				DisplayName = "Use Encoding",
				Description = "Use Encoding",
				Category = "General"
			};

		private static BooleanOption			option_use_bookmarks	=
			new BooleanOption ("use-bookmarks", 7, true) {
				DisplayName = "Use Bookmarks",
				Description = "Enable Bookmarks in output PDF document",
				Category = "General"
			};

		private static readonly BooleanOption		option_embed_cmap		=
			new BooleanOption ("embed-cmap", 8, false) {
				DisplayName = "Embed CMAP",
				Description = "Embed CMAP, only works with embeded fonts",
				Category = "General"
			};
		private static readonly BooleanOption		option_embed_fonts		=
			new BooleanOption ("embed-fonts", 9, true) {
				DisplayName = "Embed Fonts",
				Description = "Embed Fonts to PDF",
				Category = "General"
			};
		private static readonly BooleanOption		option_use_ansi			=
			new BooleanOption ("use-ansi-encoding", 10, false) {
				DisplayName = "Use Ansi Encoding",
				Description = "Use Ansi Encoding for TrueType fonts",
				Category = "General"
			};

		private static readonly BooleanOption		option_subset_fonts		=
			new BooleanOption ("subset-fonts", 11, true) {
				DisplayName = "Subset Fonts",
				Description = "Subset Fonts when embeding to PDF",
				Category = "General"
			};
		private static readonly BooleanOption		option_optimize_pdf		=
			new BooleanOption ("optimize-pdf-size", 12, false) {
				DisplayName = "Optimize PDF size",
				Description = "Use DeviceRGB instead of sRGB, JPEG instead of bitmap",
				Category = "General"
			};

		/// <summary>
		/// Leaves out the ICC profile and registry name, which appear only in s_CustomProperties.
		/// </summary>
		private static readonly ConfigurableProperty[]		s_Properties =
			new ConfigurableProperty[] {
				option_std_type1,
				option_std_type1_only,
				option_ignore_opacity,
				option_conformance_level,
				option_use_encoding,
				option_use_bookmarks,
				option_embed_cmap,
				option_embed_fonts,
				option_use_ansi,
				option_subset_fonts,
				option_optimize_pdf,
			};

		private static readonly ConfigurableProperty[]		s_CustomProperties =
			new ConfigurableProperty[] {
				option_std_type1,
				option_std_type1_only,
				option_ignore_opacity,
				option_conformance_level,
				option_use_encoding,
				option_use_bookmarks,
				option_embed_cmap,
				option_embed_fonts,
				option_use_ansi,
				option_subset_fonts,
				option_optimize_pdf,
				option_icc_profile,
				option_registry_name,
			};

		/// <summary>
		/// "pdf-output" is the section name given to ConfigurableBase; the second constructor also
		/// passes a parent.
		/// </summary>
		public PdfOutputOptions(SecuritySettings security, GeneralOutputOptions outputOptions) : base ("pdf-output")
		{
			m_Security = security;
			m_OutputOptions = outputOptions;
		}

		public PdfOutputOptions(SecuritySettings security, GeneralOutputOptions outputOptions, ConfigurableBase parent) : base ("pdf-output", parent)
		{
			m_Security = security;
			m_OutputOptions = outputOptions;
		}

		public SecuritySettings Security
		{
			get{return m_Security;}
		}

		/// <summary>
		/// Returns the GeneralOutputOptions whose DownsampleImages and Dpi drive ClampResolution.
		/// </summary>
		public GeneralOutputOptions Resampling
		{
			get{return m_OutputOptions;}
		}

		public bool UseStandardType1Fonts
		{
			get{return option_std_type1.GetValue(this);}
			set{option_std_type1.SetValue(this, value);}
		}

		public bool UseOnlyStandardType1Fonts
		{
			get{return option_std_type1_only.GetValue(this);}
			set{option_std_type1_only.SetValue(this, value);}
		}

		public bool IgnoreImageOpacity
		{
			get{return option_ignore_opacity.GetValue(this);}
			set{option_ignore_opacity.SetValue(this, value);}
		}

		public string IccProfile
		{
			get{return option_icc_profile.GetValue(this);}
			set{option_icc_profile.SetValue(this, value);}
		}

		public string RegistryName
		{
			get{return option_registry_name.GetValue(this);}
			set{option_registry_name.SetValue(this, value);}
		}

		/// <summary>
		/// The getter throws ArgumentOutOfRangeException if the stored string is not one of the
		/// known conformance names.
		/// </summary>
		public ConfigPreset ConformanceLevel
		{
			get{return ConformanceFromString(option_conformance_level.GetValue(this));}
			set{option_conformance_level.SetValue(this, ConformanceToString(value));}
		}

		public bool UseEncoding
		{
			get{return option_use_encoding.GetValue(this);}
			set{option_use_encoding.SetValue(this, value);}
		}

		public bool UseBookmarks
		{
			get{return option_use_bookmarks.GetValue(this);}
			set{option_use_bookmarks.SetValue(this, value);}
		}

		public bool EmbedCmap
		{
			get{return option_embed_cmap.GetValue(this);}
			set{option_embed_cmap.SetValue(this, value);}
		}

		public bool EmbedFonts
		{
			get{return option_embed_fonts.GetValue(this);}
			set{option_embed_fonts.SetValue(this, value);}
		}

		public bool UseAnsiEncoding
		{
			get{return option_use_ansi.GetValue(this);}
			set{option_use_ansi.SetValue(this, value);}
		}

		public bool SubsetFonts
		{
			get{return option_subset_fonts.GetValue(this);}
			set{option_subset_fonts.SetValue(this, value);}
		}

		public bool OptimizePdfSize
		{
			get{return option_optimize_pdf.GetValue(this);}
			set{option_optimize_pdf.SetValue(this, value);}
		}

		/// <summary>
		/// When DownsampleImages is on, caps width and height at Dpi and returns true only if
		/// either changed; otherwise it leaves both and returns false. With Dpi 150, width 300 and
		/// height 100, the result is 150, 100 and true.
		/// </summary>
		public bool ClampResolution(Image theImage, ref double width, ref double height)
		{
			// Pixel size scaled by resolution/72 on each axis; a 10,000 by 10,000 image at 72 dpi
			// gives exactly 1e8, which does not exceed the limit. Whichever branch runs, the same
			// Dpi cap applies.
			if(theImage.Width * theImage.HorizontalResolution / 72 *
				(theImage.Height * theImage.VerticalResolution / 72) > 1e8)
			{
				double newWidth = width;
				double newHeight = height;

				if(m_OutputOptions.DownsampleImages)
				{
					newWidth = Math.Min(m_OutputOptions.Dpi, newWidth);
					newHeight = Math.Min(m_OutputOptions.Dpi, newHeight);
				}

				bool result = newWidth != width || newHeight != height;

				width = newWidth;
				height = newHeight;

				return result;
			}
			else if(m_OutputOptions.DownsampleImages)
			{
				double newWidth = Math.Min(m_OutputOptions.Dpi, width);
				double newHeight = Math.Min(m_OutputOptions.Dpi, height);

				bool result = newWidth != width || newHeight != height;

				width = newWidth;
				height = newHeight;

				return result;
			}

			return false;
		}

		/// <summary>
		/// True for palettes of up to 256 entries, an empty palette included.
		/// </summary>
		public bool HasIndexedPalette(System.Drawing.Bitmap imageBitmap)
		{
			return imageBitmap.Palette.Entries.Length < 257;
		}

		/// <summary>
		/// Returns DeviceRGB whatever the bitmap.
		/// </summary>
		public ConfigScope SelectOptimizedImageFilter(System.Drawing.Bitmap imageBitmap)
		{
			return ConfigScope.DeviceRGB;
		}

		/// <summary>
		/// Returns DeviceRGB whatever the bitmap.
		/// </summary>
		public ConfigScope SelectImageFilter(System.Drawing.Bitmap imageBitmap)
		{
			return ConfigScope.DeviceRGB;
		}

		/// <summary>
		/// Strict and every listed PDF/X and PDF/A preset force embedding; any other preset follows
		/// EmbedFonts.
		/// </summary>
		public bool RequiresEmbeddedFonts
		{
			get
			{
				switch(ConformanceLevel)
				{
					case ConfigPreset.Strict:
					case ConfigPreset.PDFX_1_1a_2001:
					case ConfigPreset.PDFX_1_1a_2003:
					case ConfigPreset.PDFX_3_2002:
					case ConfigPreset.PDFX_3_2003:
					case ConfigPreset.PDFX_4:
					case ConfigPreset.PDF_A_1a:
					case ConfigPreset.PDF_A_1b:
						return true;
					default:
						return EmbedFonts;
				}
			}
		}

		/// <summary>
		/// Subsetting is required only when fonts are embedded and SubsetFonts is on.
		/// </summary>
		public bool RequiresSubsetFonts
		{
			get
			{
				return RequiresEmbeddedFonts && SubsetFonts;
			}
		}

		protected override ConfigurableProperty[] Properties
		{
			get{return s_Properties;}
		}

		protected override ConfigurableProperty[] AllProperties
		{
			get{return s_CustomProperties;}
		}

		/// <summary>
		/// Maps each preset to its stored name; any other value, Strict included, throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public static string ConformanceToString (ConfigPreset value)
		{
			switch (value) {
				case ConfigPreset.Default:
					return "default";
				case ConfigPreset.PDFX_1_1a_2001:
					return "PDF/X-1a 2001";
				case ConfigPreset.PDFX_1_1a_2003:
					return "PDF/X-1a 2003";
				case ConfigPreset.PDFX_3_2002:
					return "PDF/X-3 2002";
				case ConfigPreset.PDFX_3_2003:
					return "PDF/X-3 2003";
				case ConfigPreset.PDFX_4:
					return "PDF/X-4";
				case ConfigPreset.PDF_A_1a:
					return "PDF/A-1a";
				case ConfigPreset.PDF_A_1b:
					return "PDF/A-1b";
				default:
					throw new ArgumentOutOfRangeException ("conformance");
			}
		}

		/// <summary>
		/// Reverses ConformanceToString with exact, case-sensitive matching; null or unknown text
		/// throws ArgumentOutOfRangeException.
		/// </summary>
		public static ConfigPreset ConformanceFromString (string conformance)
		{
			if (conformance == "default")
				return ConfigPreset.Default;
			else if (conformance == "PDF/X-1a 2001")
				return ConfigPreset.PDFX_1_1a_2001;
			else if (conformance == "PDF/X-1a 2003")
				return ConfigPreset.PDFX_1_1a_2003;
			else if (conformance == "PDF/X-3 2002")
				return ConfigPreset.PDFX_3_2002;
			else if (conformance == "PDF/X-3 2003")
				return ConfigPreset.PDFX_3_2003;
			else if (conformance == "PDF/X-4")
				return ConfigPreset.PDFX_4;
			else if (conformance == "PDF/A-1a")
				return ConfigPreset.PDF_A_1a;
			else if (conformance == "PDF/A-1b")
				return ConfigPreset.PDF_A_1b;
			else
				throw new ArgumentOutOfRangeException ("");
		}

		/// <summary>
		/// Slot 0 holds "custom", and the remaining slots hold the RegistryNames keys in the
		/// dictionary's enumeration order.
		/// </summary>
		private static string[] GetRegistryNameValues ()
		{
			string[] result = new string[Dalronia.PDF.PdfDocument.OutputIntent.RegistryNames.Count + 1];

			result.SetValue ("custom", 0);
			Dalronia.PDF.PdfDocument.OutputIntent.RegistryNames.Keys.CopyTo (result, 1);

			return result;
		}
	}
}
