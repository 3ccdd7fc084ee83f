/*
 * Holds the pseudo-font emulation settings and the font-selection penalties, and publishes them as
 * attributed properties through DynamicTypeDescriptor. Italic angle, backslant angle and bold
 * thickness are grouped under the use-pseudo switch, and six penalties are grouped under a
 * selection preset. Every getter reads the parent's value instead of its own while the object is
 * inherited and has a parent. The nested converter shows the object as "Parent Settings" or
 * "Custom Settings" and turns a picked label into a SettingsChoice, which ApplySource then uses to
 * switch inheritance on or off. Save and Load move the values to and from a "font-settings" group
 * of a config element, and the PropertyChange handlers at the end report which properties are
 * read-only or expandable.
 */
using System;
using System.ComponentModel;
using System.Globalization;

using Dalronia.Core;
using PropertyDefinitionAttribute = Dalronia.Core.DynamicTypeDescriptor.ConfigurationPropertyAttribute;
using ToggleAttribute = Dalronia.Core.DynamicTypeDescriptor.PseudoPropertyAttribute;
using ReflectAttribute = Dalronia.Core.DynamicTypeDescriptor.UnitsPropertyAttribute;
using ValueListAttribute = Dalronia.Core.DynamicTypeDescriptor.UnitsAttribute;
using PropertyChangeAttribute = Dalronia.Core.DynamicTypeDescriptor.PropertyHandlerAttribute;

namespace Dalronia.Drawing.Fonts2
{
	/// <summary>
	/// The converter lets the whole object be edited as one of two labels while staying expandable
	/// to its properties.
	/// </summary>
	[TypeConverter(typeof(PseudoFontSettings.PseudoFontSettingsConverter))]
	internal class PseudoFontSettings : DynamicTypeDescriptor
	{
		/// <summary>
		/// Carries only a picked label; the null parent means the base values it holds are never
		/// read as a parent's.
		/// </summary>
		private class SettingsChoice : PseudoFontSettings
		{
			internal string ChoiceName;
			
			public SettingsChoice(string choiceName) : base(null)
			{
				ChoiceName = choiceName;
			}
		}
		
		internal class PseudoFontSettingsConverter : ExpandableObjectConverter
		{
			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				if(sourceType == typeof(string)) return true;
				return base.CanConvertFrom (context, sourceType);
			}
			
			public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
			{
				// Any string is wrapped without checking; ApplySource ignores labels it does not
				// know.
				if(value is string) return new SettingsChoice(value as string);
				return base.ConvertFrom (context, culture, value);
			}

			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
			{
				if(destinationType == typeof(string)) return true;
				return base.CanConvertTo (context, destinationType);
			}
			
			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
			{
				if(destinationType == typeof(string))
				{
					if(value is SettingsChoice)
						return (value as SettingsChoice).ChoiceName;
					else
					{
						// The label follows the _isInherited field, not IsInherited, so the flag
						// alone decides it even when there is no parent.
						PseudoFontSettings val = value as PseudoFontSettings;
						if(val!=null)
						{
							if(val._isInherited) return "Parent Settings";
							return "Custom Settings";
						}
						return string.Empty;
					}
				}
				return base.ConvertTo (context, culture, value, destinationType);
			}
			
			public override bool GetStandardValuesSupported (ITypeDescriptorContext context)
			{
				return true;
			}
			
			public override bool GetStandardValuesExclusive (ITypeDescriptorContext context)
			{
				// Exclusive, so only the two listed labels can be picked.
				return true;
			}
			
			public override StandardValuesCollection GetStandardValues (ITypeDescriptorContext context)
			{
				// New instances are built on each call, and ApplySource matches them by ChoiceName
				// rather than by reference.
				SettingsChoice[] values = {
									   new SettingsChoice("Parent Settings"),
									   new SettingsChoice("Custom Settings")
								   };
				return new StandardValuesCollection(values);
			}
		}
		
		private bool _isInherited=false;
		
		private PseudoFontSettings _parent;
		
		private bool _pseudoBoldShift=false;
		/// <summary>
		/// The initial penalty values below match the "CSS Defaults" preset in SelectionMode.
		/// </summary>
		private string _selectionMode = "CSS Defaults";
		private bool _usePseudoFonts=true;
		/// <summary>
		/// Angles are held in radians; the units strings only record which suffix to write back on
		/// Save.
		/// </summary>
		private double _pseudoItalicAngle=0.12;
		private string _unitsPseudoItalicAngle="";
		private double _pseudoBackslantAngle=0.12;
		private string _unitsPseudoBacklantAngle="";
		private double _pseudoBoldThickness=0.02;
		private string _unitsPseudoBoldThickness="";
		
		private int _penaltyStretchNormal=40;
		private int _penaltyStretchOther=80;
		private int _penaltyStyleNormal=80;
		private int _penaltyStyleOther=1400;
		private int _penaltyBolder=1400;
		private int _penaltyLighter=120;
		
		public PseudoFontSettings(PseudoFontSettings parent)
		{
			// The object starts inherited exactly when a parent is given.
			_isInherited = (_parent = parent) != null;
		}
		
		/// <summary>
		/// Both conditions are needed, so a set flag with no parent still reads this object's own
		/// fields.
		/// </summary>
		private bool IsInherited {
			get{
				return _isInherited && _parent != null;
			}
		}
		
		/// <summary>
		/// Other properties name "use-pseudo" as their Group, and RefreshProperties.All makes the
		/// editor re-read them when this value changes.
		/// </summary>
		[PropertyDefinition(Key = "use-pseudo", Type = PropertyKind.Enum, Expandable = true)]
		[Toggle(true)]
		[DisplayNameAttribute("Pseudo-Fonts")]
		[Description("Allows using font style and metrics emulation via modification of the closest font match.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[MultiChoice("Disable", false, 1)]
		[MultiChoice("Enable", true, 0)]
		public bool UsePseudo {
			get
			{
				if(IsInherited) return _parent.UsePseudo;
				return _usePseudoFonts;
			}
			set
			{
				// Writes the own field even while inherited; the value only shows once inheritance
				// is turned off.
				_usePseudoFonts = value;
			}
		}
		
		[PropertyDefinition(Key = "italic-angle", Type = PropertyKind.Length, Group = "use-pseudo")]
		[Reflect("italic-angle.units"), ValueList("", 1), ValueList("rad", 1), ValueList("deg", (Math.PI / 180)) ]
		[DisplayNameAttribute("Italic Angle")]
		[Description("Specifies angle for italic style emulation.")]
		public double ItalicAngle {
			get
			{
				if(IsInherited) return _parent.ItalicAngle;
				return _pseudoItalicAngle;
			}
			set
			{
				// The range is 0 up to but not including pi/4 radians; the default of 0.12 rad is
				// about 6.9 degrees, and NaN fails because both comparisons are false.
				if(!(value >= 0 && value < Math.PI/4)) throw new ArgumentException("Italic angle must be between 0 and PI*0.25.");
				_pseudoItalicAngle = value;
			}
		}
		
		/// <summary>
		/// Hidden companion that holds the unit suffix the Reflect attribute on ItalicAngle points
		/// to.
		/// </summary>
		[PropertyDefinition(Key = "italic-angle.units")]
		[Browsable(false)]
		private string UnitsPItalicAngle {
			get
			{
				if(IsInherited) return _parent.UnitsPItalicAngle;
				return _unitsPseudoItalicAngle;
			}
			set{
				_unitsPseudoItalicAngle = value;
			}
		}
		
		[PropertyDefinition(Key = "backslant-angle", Type = PropertyKind.Length, Group = "use-pseudo")]
		[Reflect("backslant-angle.units"), ValueList("", 1), ValueList("rad", 1), ValueList("deg", (Math.PI / 180)) ]
		[DisplayNameAttribute("Backslant Angle")]
		[Description("Specifies angle for backslant style emulation.")]
		public double BackslantAngle {
			get
			{
				if(IsInherited) return _parent.BackslantAngle;
				return _pseudoBackslantAngle;
			}
			set
			{
				if(!(value >= 0 && value < Math.PI/4)) throw new ArgumentException("Backslant angle must be between 0 and PI*0.25.");
				_pseudoBackslantAngle = value;
			}
		}
		
		[PropertyDefinition(Key = "backslant-angle.units")]
		[Browsable(false)]
		private string UnitsPBackslantAngle {
			get
			{
				if(IsInherited) return _parent.UnitsPBackslantAngle;
				return _unitsPseudoBacklantAngle;
			}
			set{
				_unitsPseudoBacklantAngle = value;
			}
		}
		
		[PropertyDefinition(Key = "bold-thickness", Type = PropertyKind.Length, Group = "use-pseudo")]
		[Reflect("bold-thickness.units"), ValueList("", 1)]
		[DisplayNameAttribute("Bold Thickness")]
		[Description("Specifies pseudo-bold thickness as the ratio of font size.")]
		public double BoldThickness {
			get
			{
				if(IsInherited) return _parent.BoldThickness;
				return _pseudoBoldThickness;
			}
			set
			{
				// Inclusive range of 0 to 0.1, a ratio of font size; the default is 0.02.
				if(!(value >= 0 && value <= 0.1)) throw new ArgumentException("Pseudo-bold thickness must be between 0 and 0.1.");
				_pseudoBoldThickness = value;
			}
		}
		
		[PropertyDefinition(Key = "bold-thickness.units")]
		[Browsable(false)]
		private string UnitsPBoldThickness {
			get
			{
				if(IsInherited) return _parent.UnitsPBoldThickness;
				return _unitsPseudoBoldThickness;
			}
			set{
				_unitsPseudoBoldThickness = value;
			}
		}
		
		[PropertyDefinition(Key = "bold-shift", Type = PropertyKind.Boolean, Group = "use-pseudo")]
		[DisplayNameAttribute("Bold Shift")]
		[Description("Increases pseudo-bold symbol width by the value of bold thickness.")]
		public bool BoldShift {
			get
			{
				if(IsInherited) return _parent.BoldShift;
				return _pseudoBoldShift;
			}
			set
			{
				_pseudoBoldShift = value;
			}
		}
		
		[PropertyDefinition(Key = "selection", Type = PropertyKind.Enum, Expandable = true)]
		[DisplayNameAttribute("Selection Penalties")]
		[Description("Penalties for non-exact font match.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[MultiChoice("CSS Defaults", 1)]
		[MultiChoice("Use Pseudo", 2)]
		[MultiChoice("(Custom)", 3)]
		private string SelectionMode {
			get
			{
				if(IsInherited) return _parent.SelectionMode;
				return _selectionMode;
			}
			set
			{
				// A preset name overwrites all six penalties, for example "Use Pseudo" raises
				// stretch-other to 1400 and lowers style-other to 160; "(Custom)" or any other
				// string is only stored, and the current penalties stay as they are.
				switch(_selectionMode = value)
				{
					case "CSS Defaults":
						_penaltyStretchNormal = 40;
						_penaltyStretchOther = 80;
						_penaltyStyleNormal = 80;
						_penaltyStyleOther = 1400;
						_penaltyBolder = 1400;
						_penaltyLighter = 120;
						break;
					case "Use Pseudo":
						_penaltyStretchNormal = 40;
						_penaltyStretchOther = 1400;
						_penaltyStyleNormal = 80;
						_penaltyStyleOther = 160;
						_penaltyBolder = 1400;
						_penaltyLighter = 120;
						break;
				}
			}
		}
		
		[DisplayNameAttribute("Penalty Weight Lighter")]
		[Description("Penalty for selecting font lighter than requested.")]
		[PropertyDefinition(Key = "penalty-lighter", Group = "selection")]
		public int PenaltyWeightLighter {
			get
			{
				if(IsInherited) return _parent.PenaltyWeightLighter;
				return _penaltyLighter;
			}
			set
			{
				// The presets in SelectionMode write the fields directly, so their values do not
				// pass through this range check.
				if(value<0 || value > 1000) throw new ArgumentException("Valid range of values is [0;1000].");
				_penaltyLighter = value;
			}
		}
		
		[DisplayNameAttribute("Penalty Weight Bolder")]
		[Description("Penalty for selecting font bolder than requested.")]
		[PropertyDefinition(Key = "penalty-bolder", Group = "selection")]
		public int PenaltyWeightBolder {
			get
			{
				if(IsInherited) return _parent.PenaltyWeightBolder;
				return _penaltyBolder;
			}
			set
			{
				if(value<0 || value > 1000) throw new ArgumentException("Valid range of values is [0;1000].");
				_penaltyBolder = value;
			}
		}
		
		[DisplayNameAttribute("Penalty Style (Normal)")]
		[Description("Penalty for selecting normal font instead of the requested italic or backslant font.")]
		[PropertyDefinition(Key = "penalty-style-normal", Group = "selection")]
		public int PenaltyStyleNormal {
			get
			{
				if(IsInherited) return _parent.PenaltyStyleNormal;
				return _penaltyStyleNormal;
			}
			set
			{
				if(value<0 || value > 1000) throw new ArgumentException("Valid range of values is [0;1000].");
				_penaltyStyleNormal = value;
			}
		}
		
		[DisplayNameAttribute("Penalty Style (Other)")]
		[Description("Penalty for selecting styled font with style different from requested.")]
		[PropertyDefinition(Key = "penalty-style-other", Group = "selection")]
		public int PenaltyStyleOther {
			get
			{
				if(IsInherited) return _parent.PenaltyStyleOther;
				return _penaltyStyleOther;
			}
			set
			{
				if(value<0 || value > 1000) throw new ArgumentException("Valid range of values is [0;1000].");
				_penaltyStyleOther = value;
			}
		}
		
		[DisplayNameAttribute("Penalty Stretch (Normal)")]
		[Description("Penalty for selecting font with normal stretch instead of the requested stretch font.")]
		[PropertyDefinition(Key = "penalty-stretch-normal", Group = "selection")]
		public int PenaltyStretchNormal {
			get
			{
				if(IsInherited) return _parent.PenaltyStretchNormal;
				return _penaltyStretchNormal;
			}
			set
			{
				if(value<0 || value > 1000) throw new ArgumentException("Valid range of values is [0;1000].");
				_penaltyStretchNormal = value;
			}
		}
		
		[DisplayNameAttribute("Penalty Stretch (Other)")]
		[Description("Penalty for selecting stretched font with stretch different from requested.")]
		[PropertyDefinition(Key = "penalty-stretch-other", Group = "selection")]
		public int PenaltyStretchOther {
			get
			{
				if(IsInherited) return _parent.PenaltyStretchOther;
				return _penaltyStretchOther;
			}
			set
			{
				if(value<0 || value > 1000) throw new ArgumentException("Valid range of values is [0;1000].");
				_penaltyStretchOther = value;
			}
		}
		
		/// <summary>
		/// Only a SettingsChoice with one of the two known labels changes anything, and it flips
		/// only the inherit flag, so the object's own values are kept for a later switch back to
		/// custom.
		/// </summary>
		public void ApplySource(PseudoFontSettings other)
		{
			SettingsChoice other_ = other as SettingsChoice;
			if(other_ != null)
			{
				switch(other_.ChoiceName)
				{
							case "Parent Settings":
								_isInherited = true;
								return;
							case "Custom Settings":
								_isInherited = false;
								return;
				}
			}
		}
		
		public void Save (ConfigNode.ConfigElement _container)
		{
			// Inherited settings write nothing, so on Load the missing section makes them
			// inherited again.
			if(IsInherited) return;
			
			var section = _container.GetPropertyGroup("font-settings", true);
			
			// Each value goes through its getter; the angles carry their recorded unit suffix.
			section.GetOrAddProperty("use-pseudo").Value = UnitConverter.ToString(UsePseudo);
			section.GetOrAddProperty("italic-angle").Value = UnitConverter.ToString(ItalicAngle, UnitsPItalicAngle);
			section.GetOrAddProperty("backslant-angle").Value = UnitConverter.ToString(BackslantAngle, UnitsPBackslantAngle);
			section.GetOrAddProperty("bold-thickness").Value = UnitConverter.ToString(BoldThickness, 4);
			section.GetOrAddProperty("bold-shift").Value = UnitConverter.ToString(BoldShift);
			
			var selection = section.GetOrAddPropertyGroup("penalties");
			// A preset is stored only as the group's value, since Load reapplies the preset to
			// restore the six penalties.
			if(SelectionMode != "(Custom)")
			{
				selection.Value = SelectionMode;
			}
			else
			{
				selection.GetOrAddProperty("weight-bolder").Value = UnitConverter.ToString((double)PenaltyWeightBolder, 2);
				selection.GetOrAddProperty("weight-lighter").Value = UnitConverter.ToString((double)PenaltyWeightLighter, 2);
				selection.GetOrAddProperty("style-normal").Value = UnitConverter.ToString((double)PenaltyStyleNormal, 2);
				selection.GetOrAddProperty("style-other").Value = UnitConverter.ToString((double)PenaltyStyleOther, 2);
				selection.GetOrAddProperty("stretch-normal").Value = UnitConverter.ToString((double)PenaltyStretchNormal, 2);
				selection.GetOrAddProperty("stretch-other").Value = UnitConverter.ToString((double)PenaltyStretchOther, 2);
			}
		}
		
		/// <summary>
		/// A null container, or one with no "font-settings" group, makes the settings inherited
		/// when there is a parent; a present group makes them custom.
		/// </summary>
		public void Load (ConfigNode.ConfigElement _container)
		{
			if(_container == null)
			{
				_isInherited = _parent != null;
				return;
			}
			
			_isInherited = false;
			
			var section = _container.GetPropertyGroup("font-settings", false);
			if(section != null)
			{
				string value = section["use-pseudo"];
				// Each entry is parsed on its own; an empty, missing or unparsable value keeps the
				// current value.
				if(value != null && value.Length>0)
				{
					try
					{
						UsePseudo = UnitConverter.Parse2(value);
					}
					catch{}
				}

				value = section["italic-angle"];
				if(value != null && value.Length>0)
				{
					try
					{
						// The returned index picks the unit from the array passed in; degrees are
						// turned into radians, so 30 deg is stored as about 0.5236, and any other
						// index throws into the empty catch.
						switch(UnitConverter.ParseLength(value, ref _pseudoItalicAngle, new string[] { "", "rad", "deg" }))
						{
							case 0:	_unitsPseudoItalicAngle=""; break;
							case 1:	_unitsPseudoItalicAngle="rad"; break;
							case 2: _unitsPseudoItalicAngle="deg"; _pseudoItalicAngle*=Math.PI/180; break;
							default: throw new InvalidOperationException();
						}
					}
					catch{}
				}

				value = section["backslant-angle"];
				if(value != null && value.Length>0)
				{
					try
					{
						switch(UnitConverter.ParseLength(value, ref _pseudoBackslantAngle, new string[] { "", "rad", "deg" }))
						{
							case 0:	_unitsPseudoBacklantAngle=""; break;
							case 1:	_unitsPseudoBacklantAngle="rad"; break;
							case 2: _unitsPseudoBacklantAngle="deg"; _pseudoBackslantAngle*=Math.PI/180; break;
							default: throw new InvalidOperationException();
						}
					}
					catch{}
				}

				value = section["bold-thickness"];
				if(value != null && value.Length>0)
				{
					try
					{
						// Assigned to the field rather than through BoldThickness, so the 0 to 0.1
						// check does not run here.
						_pseudoBoldThickness = UnitConverter.ToDouble(value);
					}
					catch{}
				}
				
				value = section["bold-shift"];
				if(value != null && value.Length>0)
				{
					try
					{
						_pseudoBoldShift = UnitConverter.Parse2(value);
					}
					catch{}
				}
				
				var selection = section.GetPropertyGroup("penalties", false);
				if(selection != null)
				{
					// A group with no value means a custom list of penalties; a value is applied
					// as a preset name, and an unknown name is stored as it stands.
					bool loadCustom = selection.Value == null;
					if(!loadCustom)
					{
						try
						{
							SelectionMode = selection.Value;
						}
						catch
						{
							SelectionMode = "(Custom)";
							loadCustom = true;
						}
					}
					
					if(loadCustom)
					{
						// Each penalty is parsed with its current value passed as the fallback,
						// and a value that fails parsing or range checking leaves the old penalty
						// in place.
						SelectionMode = "(Custom)";
						value = selection["weight-bolder"];
						if(value != null && value.Length>0)
						{
							try
							{
								PenaltyWeightBolder = UnitConverter.ToInt32(value, PenaltyWeightBolder);
							}
							catch{}
						}
						
						value = selection["weight-lighter"];
						if(value != null && value.Length>0)
						{
							try
							{
								PenaltyWeightLighter = UnitConverter.ToInt32(value, PenaltyWeightLighter);
							}
							catch{}
						}
						
						value = selection["style-normal"];
						if(value != null && value.Length>0)
						{
							try
							{
								PenaltyStyleNormal = UnitConverter.ToInt32(value, PenaltyStyleNormal);
							}
							catch{}
						}
						
						value = selection["style-other"];
						if(value != null && value.Length>0)
						{
							try
							{
								PenaltyStyleOther = UnitConverter.ToInt32(value, PenaltyStyleOther);
							}
							catch{}
						}

						value = selection["stretch-normal"];
						if(value != null && value.Length>0)
						{
							try
							{
								PenaltyStretchNormal = UnitConverter.ToInt32(value, PenaltyStretchNormal);
							}
							catch{}
						}
						
						value = selection["stretch-other"];
						if(value != null && value.Length>0)
						{
							try
							{
								_penaltyStretchOther = UnitConverter.ToInt32(value, _penaltyStretchOther);
							}
							catch{}
						}
					}
				}
			}
			else
			{
				_isInherited = _parent != null;
			}
		}

		// List all dependencies
		
		[PropertyChange(PropertyName = "use-pseudo", ConverterRole = ConverterMember.GetPropertiesSupported)]
		private bool GetPropertiesSupported(PropertyDescriptor d, ITypeDescriptorContext c, out bool ret)
		{
			// ret gives the use-pseudo property's GetPropertiesSupported answer; it follows
			// UsePseudo, which follows the parent while inherited.
			ret = UsePseudo;
			return true;
		}
		
		[PropertyChange(PropertyName = "penalty-stretch-other", Member = PropertyMember.IsReadOnly)]
		[PropertyChange(PropertyName = "penalty-lighter", Member = PropertyMember.IsReadOnly)]
		[PropertyChange(PropertyName = "penalty-bolder", Member = PropertyMember.IsReadOnly)]
		[PropertyChange(PropertyName = "penalty-style-normal", Member = PropertyMember.IsReadOnly)]
		[PropertyChange(PropertyName = "penalty-style-other", Member = PropertyMember.IsReadOnly)]
		[PropertyChange(PropertyName = "penalty-stretch-normal", Member = PropertyMember.IsReadOnly)]
		private bool SP1(PropertyDescriptor d, out bool ret)
		{
			// The penalties are editable only when the own mode is "(Custom)" and the object is
			// not inherited; this reads the field, so a parent's mode does not matter.
			ret = _selectionMode != "(Custom)" || IsInherited;
			return true;
		}
		
		[PropertyChange(PropertyName = "use-pseudo", Member = PropertyMember.IsReadOnly)]
		[PropertyChange(PropertyName = "bold-thickness", Member = PropertyMember.IsReadOnly)]
		[PropertyChange(PropertyName = "backslant-angle", Member = PropertyMember.IsReadOnly)]
		[PropertyChange(PropertyName = "italic-angle", Member = PropertyMember.IsReadOnly)]
		[PropertyChange(PropertyName = "bold-shift", Member = PropertyMember.IsReadOnly)]
		[PropertyChange(PropertyName = "selection", Member = PropertyMember.IsReadOnly)]
		private bool SP2(PropertyDescriptor d, out bool ret)
		{
			// While inherited, the switch, the preset and every emulation value are read-only,
			// because the getters show the parent's values.
			ret = IsInherited;
			return true;
		}
	}
}
