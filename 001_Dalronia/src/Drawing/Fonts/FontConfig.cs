/*
 * Holds the default font settings (family, style, weight, small-caps variant, stretch, size), the
 * cache path, the pseudo-font options and the font collection for the "font" section of a
 * configuration tree. It also exposes them as attribute-tagged properties for a dynamic property
 * descriptor and editor grid. Load parses each default-font value into its field. A value that is
 * missing or fails to parse leaves the field as it was. Load then hands the section to the
 * settings object and then to the font collection, and Save writes the fields back as text and
 * delegates in the same order. Private ConverterMethod-tagged members serve the descriptor, and
 * the IFontQuery members expose the same fields to font lookup.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Text;
using System.Globalization;
using Dalronia.Core;
using Dalronia.Drawing.Fonts2;
using ConfigurationPropertyAttribute = Dalronia.Core.DynamicTypeDescriptor.ConfigurationPropertyAttribute;
using DisplayNameAttribute = Dalronia.Core.DynamicTypeDescriptor.DisplayNameAttribute;
using EnumValueAttribute = Dalronia.Core.DynamicTypeDescriptor.EnumValueAttribute;
using PseudoPropertyAttribute = Dalronia.Core.DynamicTypeDescriptor.PseudoPropertyAttribute;
using UnitFactorAttribute = Dalronia.Core.DynamicTypeDescriptor.UnitFactorAttribute;
using AssociatedPropertyAttribute = Dalronia.Core.DynamicTypeDescriptor.AssociatedPropertyAttribute;
using ConverterMethodAttribute = Dalronia.Core.DynamicTypeDescriptor.ConverterMethodAttribute;
using PropertyKind = Dalronia.Core.DynamicTypeDescriptor.PropertyKind;
using ConverterMember = Dalronia.Core.DynamicTypeDescriptor.ConverterMember;
using FontCollection = Dalronia.Drawing.Fonts2.FontInfo.FontCollection;
using FontDirectoryCollection = Dalronia.Drawing.Fonts2.FontDirectory.FontDirectoryCollection;
namespace Dalronia.Drawing.Fonts
{
	internal class FontConfig : ConfigNode, IFontQuery
    {
		/// <summary>
		/// Built with the one-argument constructor, so this default is a Custom-kind family and not
		/// one of the generic instances.
		/// </summary>
		private FontFamily _fontFamily = new FontFamily("Times");
		/// <summary>
		/// Starts at the enum's zero value; DefaultFont leaves the style out while it is zero.
		/// </summary>
		private FontStyle _fontStyle;
		private bool _fontVariant;
		/// <summary>
		/// Defaults of 400 weight, 100 stretch and 10pt size all lie inside the ranges the property
		/// setters accept.
		/// </summary>
		private ushort _fontWeight = FontWeights.Normal;
		private float _fontStretch = FontStretchValues.Normal;
		private double	_fontSize = 10;
		private FontCollection _fontSelection;
		/// <summary>
		/// Created before the collection, since both constructors build the collection around this
		/// same settings instance.
		/// </summary>
		private PseudoFontSettings _fontSettings = new PseudoFontSettings(null);
		/// <summary>
		/// Replaced by Load only when the "fonts-cache" property exists and has a non-null value.
		/// </summary>
		private string _cache = "fonts.xml";
		public FontConfig()
		{
			_fontSelection = new FontCollection(_fontSettings);
			// The system font folder is registered at construction, before any Load call.
			_fontSelection.AddSystemFolder();
		}
		public FontConfig(FontConfig initialConfig)
		{
			// Only the parent link is taken; no field is copied, so this instance starts from its
			// own defaults.
			Parent2 = initialConfig;
			_fontSelection = new FontCollection(_fontSettings);
			_fontSelection.AddSystemFolder();
		}
		/// <summary>
		/// This node has no children; every name gives null.
		/// </summary>
		public override ConfigNode GetChild(string name)
		{
			return null;
		}
		/// <summary>
		/// When the "font" section is absent nothing is read, and every field and both delegated
		/// objects keep their current state.
		/// </summary>
		protected override void Load(ConfigElement config)
		{
			ConfigElement fonts = config.GetSection("font", false);
			if (fonts != null)
			{
				ConfigElement usedFont = fonts.GetPropertyGroup("default", false);
				if (usedFont != null)
				{
					// GetOrAddProperty creates "family" if it is missing, so Load can add an entry
					// to the configuration. A null or non-string value makes ConvertFontFamilyFrom
					// return false and the family stays unchanged.
					ConfigElement confAttr = usedFont.GetOrAddProperty("family"); object value;
					// The descriptor, context and culture are passed as null;
					// ConvertFontFamilyFrom does not use them.
					if (ConvertFontFamilyFrom(
						null,
						null,
						null,
						confAttr.Value,
						out value))
					{
						// Only the first family read from the list is kept. For a list whose first
						// item is "serif", this is the shared generic serif instance.
						_fontFamily = (FontFamily)value; }
					// Each Parse call leaves its field unchanged when the text is null or not an
					// exact keyword.
					FontValueConverter.ParseFontStyle(usedFont["style"], ref _fontStyle);
					FontValueConverter.ParseWeight(usedFont["weight"], ref _fontWeight);
					FontValueConverter.ParseSmallCaps(usedFont["variant"], ref _fontVariant);
					FontValueConverter.ParseStretch(usedFont["stretch"], ref _fontStretch);
					// Accepted units are none or "pt". The field is written directly, so the
					// FontSize setter's 1 to 100 check does not run here.
					string size = usedFont["size"]; UnitConverter.ConvertLength(size, ref _fontSize, new string[] { "", "pt" });
				}
				ConfigElement font_settings = fonts.GetSection("fonts", false);
				if (font_settings != null)
				{
					ConfigElement font_cache = font_settings.GetProperty("fonts-cache", false);
					if (font_cache != null && font_cache.Value != null)
					{
						_cache = font_cache.Value;
					}
				}
				// The settings are loaded before the collection, and Save keeps the same order.
				_fontSettings.Load(fonts);
				_fontSelection.LoadFromConfig(fonts);
				return;
			}
			return;
		}
		/// <summary>
		/// Every default-font value is written on each save, creating the sections and groups when
		/// absent, even when a value still equals its default.
		/// </summary>
		protected override void Save(ConfigElement parent)
		{
			ConfigElement fonts = parent.GetOrAddSection("font");
			ConfigElement usedFont = fonts.GetOrAddPropertyGroup("default");
			usedFont.GetOrAddProperty("family").Value = _fontFamily.ToString();
			usedFont.GetOrAddProperty("style").Value = FontValueConverter.FormatFontStyle(_fontStyle);
			usedFont.GetOrAddProperty("weight").Value = FontValueConverter.FormatWeight(_fontWeight);
			usedFont.GetOrAddProperty("stretch").Value = FontValueConverter.FormatStretch(_fontStretch);
			usedFont.GetOrAddProperty("variant").Value = FontValueConverter.FormatSmallCaps(_fontVariant);
			usedFont.GetOrAddProperty("size").Value = _fontSize.ToString();
			ConfigElement font_settings = fonts.GetPropertyGroup("settings", true);
			font_settings.GetOrAddProperty("use-pseudo").Value = UnitConverter.ToString(_fontSettings.UsePseudo);
			font_settings.GetOrAddProperty("italic-angle").Value = UnitConverter.ToString(_fontSettings.ItalicAngle, 4);
			font_settings.GetOrAddProperty("backslant-angle").Value = UnitConverter.ToString(_fontSettings.BackslantAngle, 4);
			font_settings.GetOrAddProperty("bold-thickness").Value = UnitConverter.ToString(_fontSettings.BoldThickness, 4);
			font_settings.GetOrAddProperty("bold-shift").Value = UnitConverter.ToString(_fontSettings.BoldShift);
			font_settings.GetOrAddProperty("penalty-bolder").Value = UnitConverter.ToString(_fontSettings.PenaltyWeightBolder, 4);
			font_settings.GetOrAddProperty("penalty-lighter").Value = UnitConverter.ToString(_fontSettings.PenaltyWeightLighter, 4);
			font_settings.GetOrAddProperty("penalty-style-normal").Value = UnitConverter.ToString(_fontSettings.PenaltyStyleNormal, 4);
			font_settings.GetOrAddProperty("penalty-style-other").Value = UnitConverter.ToString(_fontSettings.PenaltyStyleOther, 4);
			font_settings.GetOrAddProperty("penalty-stretch-normal").Value = UnitConverter.ToString(_fontSettings.PenaltyStretchNormal, 4);
			font_settings.GetOrAddProperty("penalty-stretch-other").Value = UnitConverter.ToString(_fontSettings.PenaltyStretchOther, 4);
			ConfigElement font_setting = fonts.GetOrAddSection("fonts");
			// Written to the same "fonts"/"fonts-cache" location that Load reads it from.
			font_setting.GetOrAddProperty("fonts-cache").Value = _cache;
			_fontSettings.Save(fonts);
			_fontSelection.SaveToConfig(fonts);
				}
		/// <summary>
		/// Browsable(false) keeps the collection out of the property grid; it is reached only
		/// through code.
		/// </summary>
		[Browsable(false)]
		public FontCollection Entries
		{
			get	{ return _fontSelection; }
		}
		/// <summary>
		/// RefreshProperties.All makes the grid re-query every property after a change.
		/// ConvertSettingsTo gives this property empty text.
		/// </summary>
		[ConfigurationProperty(Key = "options")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Settings")]
		[Description("Set of font options used in font selection and font output.")]
		public PseudoFontSettings Settings
		{
			get { return _fontSettings; }
		}
		/// <summary>
		/// The setter takes any value without checks; keep it non-null, because Save and
		/// DefaultFont call ToString on it.
		/// </summary>
		[ConfigurationProperty(Key = "font-family", Group = "font")]
		[Description("Default font family.")]
		[Editor(typeof(FontFamilyEditor), typeof(UITypeEditor))]
		[DisplayName("Font Family")]
		[Category("Default Font")]
		public FontFamily		FontFamily
		{
			get { return _fontFamily;	}
			set	{ _fontFamily = value;	}
		}
		/// <summary>
		/// The keywords map to Normal, Italic, Bold and BoldItalic in that order, the same mapping
		/// FontValueConverter uses.
		/// </summary>
		[EnumValue("normal", FontStyle.Normal, 0)]
		[EnumValue("italic", FontStyle.Italic, 1)]
		[EnumValue("oblique", FontStyle.Bold, 2)]
		[EnumValue("backslant", FontStyle.BoldItalic, 3)]
		[ConfigurationProperty(Key = "font-style", Group = "font", Type = PropertyKind.Enum)]
		[PseudoProperty(true)]
		[DisplayName("Font Style")]
		[Description("Default font style.")]
		[Category("Default Font")]
		public FontStyle FontStyle
		{
			get { return _fontStyle; }
			set
			{
				// Any other enum value, such as an integer cast to FontStyle, throws
				// ArgumentException.
				FontStyle v = value;
				switch (v)
				{
                    case FontStyle.Normal:
					case FontStyle.Italic:
					case FontStyle.Bold:
					case FontStyle.BoldItalic:
						_fontStyle = value;
						break;
					default:
						throw new ArgumentException("Font-style valid values are normal, italic, oblique and backslant.");
                }
			}
		}
		/// <summary>
		/// Only normal and bold are offered as keywords, but the setter accepts any multiple of 100
		/// from 100 to 900. For example, 450 fails the modulo check and 1000 fails the maximum.
		/// </summary>
		[EnumValue("normal", FontWeights.Normal, 0)]
		[EnumValue("bold", FontWeights.Bold, 1)]
		[ConfigurationProperty(Key = "font-weight", Group = "font", Type = PropertyKind.Enum)]
		[DisplayName("Font Weight")]
		[Description("Default font weight.")]
		[Category("Default Font")]
		public ushort Weight
		{
			get	{ return _fontWeight; }
			set
			{
				if (value < FontWeights.MinValue) { throw new ArgumentException("Font-weight can not be less than 100."); }
				if (value > FontWeights.MaxValue) { throw new ArgumentException("Font-weight can not be greater than 900."); }
				if (value % 100 != 0)  { throw new ArgumentException("Font-weight valid values are 100,200,300,400,500,600,700,800 and 900"); }
				_fontWeight = value;
			}
		}
		/// <summary>
		/// Stores the variant flag: true stands for "small-caps" and false for "normal", per these
		/// EnumValue attributes and FontValueConverter.
		/// </summary>
		[ConfigurationProperty(Key = "font-variant", Group = "font", Type = PropertyKind.Enum)]
		[DisplayName("Font Variant")]
		[Description("Default font variant.")]
		[Category("Default Font")]
		[EnumValue("normal", false, 0)]
		[EnumValue("small-caps", true, 1)]
		[PseudoProperty(true)]
		public bool IsEmbeddable
		{
			get
			{
				return _fontVariant;
			}
			set
			{
				_fontVariant = value;
			}
		}
		/// <summary>
		/// The setter accepts any value strictly between 0 and 600, not only these keywords. A
		/// value such as 90 is kept and later formatted as a number, while Unset (-1) and Auto (-2)
		/// are rejected.
		/// </summary>
		[EnumValue("ultra-condensed", FontStretchValues.UltraCondensed, 0)]
		[EnumValue("extra-condensed", FontStretchValues.ExtraCondensed, 1)]
		[EnumValue("condensed", FontStretchValues.Condensed, 2)]
		[EnumValue("semi-condensed", FontStretchValues.SemiCondensed, 3)]
		[EnumValue("normal", FontStretchValues.Normal, 4)]
		[EnumValue("semi-expanded", FontStretchValues.SemiExpanded, 5)]
		[EnumValue("expanded", FontStretchValues.Expanded, 6)]
		[EnumValue("extra-expanded", FontStretchValues.ExtraExpanded, 7)]
		[EnumValue("ultra-expanded", FontStretchValues.UltraExpanded, 8)]
		[PseudoProperty(true)]
		[ConfigurationProperty(Key = "font-stretch", Group = "font", Type = PropertyKind.Enum)]
		[DisplayName("Font Stretch")]
		[Description("Default font stretch.")]
		[Category("Default Font")]
		public float Stretch
		{
			get
			{
				return _fontStretch;
			}
			set
			{
				if (value > 0 && value < 600)
				{
					_fontStretch = value;
				}
				else
				{
					throw new ArgumentException("Invalid font-stretch.");
				}
			}
		}
		[ConfigurationProperty(Key = "font-size", Group = "font", Type = PropertyKind.Length)]
		[DisplayName("Font Size")]
		[Category("Default Font")]
		[UnitFactor("", 1)]
		[UnitFactor("pt", 1)]
		[AssociatedProperty("font-size.units")]
		[Description("Default font size.")]
		public double FontSize
		{
			get
			{
				return _fontSize;
			}
			set
			{
				// The negated comparisons also reject NaN, which fails both >= 1 and <= 100; the
				// accepted range is 1 to 100 inclusive.
				if (!(value >= 1)) { throw new ArgumentException("Font-size can not be less than 1pt."); }
				if (!(value <= 100)) { throw new ArgumentException("Font-size can not be greater than 100pt."); }
				_fontSize = value;
			}
		}
		[ConfigurationProperty(Key = "folders")]
		[Description("Folders with fonts used in font selection.")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Font Folders")]
		internal FontDirectoryCollection FontFolders
		{
			get
			{
				return _fontSelection.Folders;
			}
			// The collection object is never replaced; the given value is applied to the existing
			// Folders instance through ApplyAction.
			set
			{
				_fontSelection.Folders.ApplyAction(value);
			}
		}
		[ConfigurationProperty(Key = "fonts-cache-path")]
		[DisplayName("Fonts Cache Path")]
		public string CachePath
		{
			get
			{
				return _cache;
			}
			// No check is made; Save writes whatever string is held, null included.
			set
			{
				_cache = value;
			}
		}
		/// <summary>
		/// Returns a new one-element array on each call, holding only the default family.
		/// </summary>
		FontFamily[] IFontQuery.Families
		{
			get
			{
				FontFamily[] families = new FontFamily[1];
				families[0] = _fontFamily;
				return families;
			}
		}
		/// <summary>
		/// These explicit interface members map straight to fields: Size2 to the stretch,
		/// IsEmbeddable to the small-caps flag, UnitsPerEm to the weight.
		/// </summary>
		float IFontQuery.Size2
		{
			get { return _fontStretch; }
		}
		FontStyle IFontQuery.Style
		{
			get { return _fontStyle; }
		}
		bool IFontQuery.IsEmbeddable
		{
			get { return _fontVariant; }
		}
		ushort IFontQuery.UnitsPerEm
		{
			get { return _fontWeight; }
		}
		/// <summary>
		/// IsSymbolic, HasKerning, HasOutlines and HasBitmaps are constant true, and Entries is
		/// always null.
		/// </summary>
		bool IFontQuery.IsSymbolic
		{
			get { return true; }
		}
		bool IFontQuery.HasKerning
		{
			get { return true; }
		}
		bool IFontQuery.HasOutlines
		{
			get { return true; }
		}
		bool IFontQuery.HasBitmaps
		{
			get { return true; }
		}
		IList IFontQuery.Entries
		{
			get { return null; }
		}
		/// <summary>
		/// The return value says whether this method handled the question, and result holds the
		/// answer. A "font-family" descriptor with string gives handled and true, and a "font"
		/// descriptor with string gives handled and false. Any other key or type gives not handled.
		/// </summary>
		[ConverterMethod(PropertyName = "font-family", ConverterRole = ConverterMember.CanConvertFrom)]
		[ConverterMethod(PropertyName = "font", ConverterRole = ConverterMember.CanConvertFrom)]
		[ConverterMethod(PropertyName = "font-family", ConverterRole = ConverterMember.CanConvertTo)]
		private bool CanConvertFontFamily(PropertyDescriptor descriptor, ITypeDescriptorContext context, Type type, out bool result)
		{
			// The descriptor must be non-null; its key comes from the
			// ConfigurationPropertyAttribute it carries.
			ConfigurationPropertyAttribute property = descriptor.Attributes[typeof(ConfigurationPropertyAttribute)] as ConfigurationPropertyAttribute;
			if (property != null && property.Key != null)
			{
				switch (property.Key)
				{
				case "font-family":
					if (type == typeof(string))
					{
						result = true;
						return true;
					}
					break;
				case "font":
					if (type == typeof(string))
					{
						result = false;
						return true;
					}
					break;
				}
			}
			result = false;
			return false;
		}
		[ConverterMethod(PropertyName = "font-family", ConverterRole = ConverterMember.ConvertTo)]
		private bool ConvertFontFamilyTo(PropertyDescriptor descriptor, ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType, out object result)
		{
			// The value must be non-null. Its text is the generic keyword for a generic family, or
			// the stored name otherwise.
			if (destinationType == typeof(string))
			{
				result = value.ToString();
				return true;
			}
			result = null;
			return false;
		}
		[ConverterMethod(PropertyName = "font-family", ConverterRole = ConverterMember.ConvertFrom)]
		private bool ConvertFontFamilyFrom(PropertyDescriptor descriptor, ITypeDescriptorContext context, CultureInfo culture, object value, out object result)
		{
			if (value is string)
			{
				string text = value as string;
				int position = 0;
				ArrayList families = new ArrayList();
				while (position < text.Length)
				{
					string name = UnitConverter.ReadListItem(text, ref position);
					// A null or empty item is skipped, since Create returns null for an empty
					// name.
					if (!string.IsNullOrEmpty(name))
					{
						families.Add(FontFamily.Create(name));
					}
				}
				if (families.Count > 0)
				{
					FontFamily[] array = new FontFamily[families.Count];
					families.CopyTo(array);
					result = array[0];
					return true;
				}
			}
			result = null;
			return false;
		}
		/// <summary>
		/// Builds a read-only summary text: size, then "pt ", then the family, wrapped in single
		/// quotes when its name contains a space. Weight is added only when it is not 400, and
		/// style only when it is non-zero. For size 12, family Times New Roman, weight 700 and zero
		/// style, it gives the size text followed by "pt 'Times New Roman' bold".
		/// </summary>
		[DisplayName("Default Font")]
		[ConfigurationProperty(Key = "font", Expandable = true)]
		[Description("Default font definition.")]
		private string DefaultFont
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				UnitConverter.Write(_fontSize, sb, 2);
				sb.Append("pt ");
				string fontFamilyName = _fontFamily.ToString();
				if (fontFamilyName.IndexOf(' ') >= 0)
				{
					sb.AppendFormat("'{0}'", fontFamilyName);
				}
				else sb.Append(fontFamilyName);
				if (_fontWeight != 400)
				{
					sb.Append(" ");
					sb.Append(FontValueConverter.FormatWeight(_fontWeight));
				}
				if (_fontStyle != 0)
				{
					sb.Append(" ");
					sb.Append(FontValueConverter.FormatFontStyle(_fontStyle));
				}
				return sb.ToString();
			}
		}
		/// <summary>
		/// Always reports "pt", and assigned values are discarded; it is the associated units
		/// property named on FontSize.
		/// </summary>
		[ConfigurationProperty(Key = "font-size.units")]
		[Browsable(false)]
		private string FontSizeUnits
		{
			get	{ return "pt"; }
			set	{  }
		}
		/// <summary>
		/// Gives empty text for the options value when a string is requested; other destination
		/// types are not handled.
		/// </summary>
		[ConverterMethod(PropertyName = "options", ConverterRole = ConverterMember.ConvertTo)]
		private bool ConvertSettingsTo(PropertyDescriptor descriptor, ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType, out object result)
		{
			if (destinationType == typeof(string))
			{
				result = string.Empty;
				return true;
			}
			result = null;
			return false;
		}

		/// <summary>
		/// Fills the selector only while it is empty, so the tree is built once. It adds the five
		/// generic families first, then one custom FontFamily per installed family, in the order
		/// InstalledFontCollection lists them.
		/// </summary>
		private class FontFamilyEditor
			: System.ComponentModel.Design.ObjectSelectorEditor
		{
            protected override void FillTreeWithData(Selector selector, ITypeDescriptorContext context, IServiceProvider default_provider)
			{
				if (selector.Nodes.Count == 0)
				{
					SelectorNode node = selector.AddNode("Generic : serif", FontFamily.Serif2, null);
					node.NodeFont = new System.Drawing.Font(System.Drawing.FontFamily.GenericSerif, 8);
					node.Text = "Generic : serif";
					node = selector.AddNode("Generic : sans-serif", FontFamily.SansSerif, null);
					node.NodeFont = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 8);
					node.Text = "Generic : sans-serif";
					node = selector.AddNode("Generic : monospace", FontFamily.Monospace2, null);
					node.NodeFont = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 8);
					node.Text = "Generic : monospace";
					// The cursive and fantasy nodes get no NodeFont or Text assignment here.
					node = selector.AddNode("Generic : cursive", FontFamily.Cursive2, null);
					node = selector.AddNode("Generic : fantasy", FontFamily.Fantasy2, null);

					System.Drawing.Text.InstalledFontCollection installedFontCollection = new System.Drawing.Text.InstalledFontCollection();
					foreach (System.Drawing.FontFamily fontFamily in installedFontCollection.Families)
					{
						// GetName(0) asks for the family name in the neutral language; that name
						// both labels the node and names the custom FontFamily.
						node = selector.AddNode(fontFamily.GetName(0), new FontFamily(fontFamily.GetName(0)), null);
                        // The node font uses the first style in fontStyleIndex that the family
                        // supports; with none available, the node keeps its default font.
                        foreach (System.Drawing.FontStyle fontStyle in fontStyleIndex)
                        {
                            if (fontFamily.IsStyleAvailable(fontStyle))
                            {
					            node.NodeFont = new System.Drawing.Font(fontFamily, 8, fontStyle);
                                break;
                            }
                        }
		                node.Text = fontFamily.GetName(0);
						fontFamily.Dispose();
					}
					installedFontCollection.Dispose();
				}
			}
			/// <summary>
			/// The order in which styles are tried for the preview font: regular, bold, italic,
			/// then bold italic.
			/// </summary>
			System.Drawing.FontStyle[] fontStyleIndex = new System.Drawing.FontStyle[]{ System.Drawing.FontStyle.Regular,
																						System.Drawing.FontStyle.Bold,
																						System.Drawing.FontStyle.Italic,
																						System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic };
        }
	}
}
