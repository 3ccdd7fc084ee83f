/*
 * Keeps the font family names used for the double-struck, script and fraktur math variants,
 * starting from built-in defaults. Load reads them from the fonts group of a mathml section, and
 * Save writes all three back. The attributed properties describe them for property editing under
 * one expandable Font Options entry.
 */
using System;
using System.ComponentModel;

using Dalronia.Core;

namespace Dalronia.MathML
{
	internal class MathMLFontSettings : ConfigNode
	{
		private string doubleStruckFont  = "Euclid Math Two";
		private string scriptFont = "Euclid Math One";
		private string frakturFont = "Euclid Fraktur";

		public MathMLFontSettings() {}
		public MathMLFontSettings(MathMLFontSettings initialConfig) : base()
		{
			Parent2 = initialConfig;
		}

		public override ConfigNode GetChild(string name)
		{
			// we don't need named nodes
			return null;
		}

		protected override void Load(ConfigElement element)
		{
			// When no mathml section is returned, the current values stay as they are, whether
			// defaults or from an earlier load.
			ConfigElement math = element.GetSection("mathml", false);
			if (math != null)
			{
				ConfigElement fonts = math.GetOrAddPropertyGroup("fonts");
				if (fonts != null)
				{
					// Each key is read in its own try block, so a failing lookup leaves just that
					// font unchanged while the other two still load.
					try { DoubleStruckFont = fonts["double-struck"]; }
					catch {}
					try { ScriptFont = fonts["script"]; }
					catch {}
					try { FrakturFont = fonts["fraktur"]; }
					catch {}
				}
			}
		}

		protected override void Save(ConfigElement element)
		{
			// Each line walks section, group and property through GetOrAdd calls, so saving works
			// on an empty element and overwrites values already there.
			element.GetOrAddSection("mathml").GetOrAddPropertyGroup("fonts").GetOrAddProperty("double-struck").Value = doubleStruckFont;
			element.GetOrAddSection("mathml").GetOrAddPropertyGroup("fonts").GetOrAddProperty("script").Value = scriptFont;
			element.GetOrAddSection("mathml").GetOrAddPropertyGroup("fonts").GetOrAddProperty("fraktur").Value = frakturFont;
		}

		#region Properties of this configuration
		#region proxy attribute
		/// <summary>
		/// Claims conversion only from string. For any other source type it returns false and sets
		/// useDefault to true.
		/// </summary>
		[PropertyConverter(PropertyName="fonts", ConverterRole=ConverterMember.CanConvertFrom)]
		private bool CanConvertFonts(PropertyDescriptor descriptor, ITypeDescriptorContext context, Type sourceType, out bool useDefault)
		{
			if (sourceType == typeof(string))
			{
				useDefault = false;
				return true;
			}
			else
			{
				useDefault = true;
				return false;
			}
		}
		#endregion
		#region [Category("MathML Options")]
		/// <summary>
		/// Has no value of its own: reads give an empty string and writes are dropped. It exists to
		/// carry the expandable fonts key that the three properties below are grouped under.
		/// </summary>
		[Category("MathML Options"), Description("Set of font-related MathML options."), PropertyKey(Key="fonts", Expandable=true), DisplayName("Font Options")]
		private string FontOptions
		{
			get {return string.Empty;}
			set {}
		}

		[Description("Font family for double-struck variant"), Category("MathML Options"), PropertyKey(Key="fonts.double-struck", Group="fonts"), DisplayName("Double-Struck")]
		public string DoubleStruckFont
		{
			get {return doubleStruckFont;}
			set {doubleStruckFont = value;}
		}

		[PropertyKey(Key="fonts.script", Group="fonts"), Description("Font family for script variant"), Category("MathML Options"), DisplayName("Script")]
		public string ScriptFont
		{
			get {return scriptFont;}
			set {scriptFont = value;}
		}

		[DisplayName("Fraktur"), Description("Font family for fraktur variant"), Category("MathML Options"), PropertyKey(Key="fonts.fraktur", Group="fonts")]
		public string FrakturFont
		{
			get {return frakturFont;}
			set {frakturFont = value;}
		}
		#endregion
		#endregion
	}
}
