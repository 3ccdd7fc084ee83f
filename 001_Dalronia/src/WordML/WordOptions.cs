/*
 * Holds the WordML conversion settings on top of a wrapped base configuration. Load reads four
 * values from the "word" section of a config element and Save writes them back. Child lookups go
 * to the base configuration. The converter entry points fill in the source name and size before
 * converting. The converter reads the stored values through the alias properties, while the
 * property grid edits them through the attributed ones.
 */
namespace Dalronia.WordML {
	using System;
	using System.ComponentModel;
	using Dalronia.Core;

	internal class WordOptions : ConfigNode
	{
		/// <summary>
		/// All three flags stay false until Load finds a value that parses.
		/// </summary>
		private bool bookmarks;
		private bool physicalPageNumbers;
		private bool avoidBlankPages;
		/// <summary>
		/// Holds the number exactly as parsed; its unit is kept separately in overlapUnits, which
		/// starts as "pt", so an overlap never set reads as 0 pt.
		/// </summary>
		private double overlap;
		private ConfigNode baseConfig;
		public ConfigTarget units;
		/// <summary>
		/// Set from outside rather than by Load. Load2 in the handler sets only sourceName, so
		/// sourceLength keeps its earlier value there, which is 0 on a new instance.
		/// </summary>
		public string sourceName;
		public long sourceLength;
		private string overlapUnits = "pt";

		public WordOptions(ConfigNode config)
		{
			baseConfig = config;
		}

		public WordOptions(ConfigNode config, WordOptions initialConfig)
		{
			baseConfig = config;
			// Only this constructor sets Parent2, giving it the passed WordOptions.
			Parent2 = initialConfig;
		}

		///<summary>
		/// Resolves a named configuration through the underlying configuration.
		///</summary>
		/// <param name="name">Name of linked config</param>
		public override ConfigNode GetChild(string name)
		{
			// This node's own values are never consulted here, so the base configuration passed to
			// the constructor must not be null.
			return baseConfig.GetChild(name);
		}

		/// <param name="element"></param>
		protected override void Load(ConfigElement element)
		{
			ConfigElement section = element.GetOrAddSection("word");
			if(section != null) {
				// A missing or empty attribute is skipped, and the field keeps its current value.
				string s = section["bookmarks"];
				if( s != null && s.Length > 0 ) {
					// A value that fails to parse is swallowed the same way, so one bad setting
					// does not stop the others from loading.
					try {
						bookmarks = UnitConverter.Parse2(s);
					} catch {
					}
				}
				s = section["physical"];
				if( s != null && s.Length > 0 ) {
					try {
						physicalPageNumbers = UnitConverter.Parse2(s);
					} catch {
					}
				}
				s = section["avoid-blanks"];
				if( s != null && s.Length > 0 ) {
					try {
						avoidBlankPages = UnitConverter.Parse2(s);
					} catch {
					}
				}
				s = section["overlap"];
				if( s != null && s.Length > 0 ) {
					try {
						string parsedUnits;
						// ParseLength reports the unit alongside the number.
						double d = UnitConverter.ParseLength(s, out parsedUnits);
						// A NaN result changes neither field, so overlap and overlapUnits are
						// always updated as a pair.
						if( !double.IsNaN(d) ) {
							overlap = d;
							overlapUnits = parsedUnits;
						}
					} catch {
					}
				}
			}
		}

		/// <param name="element"></param>
		protected override void Save(ConfigElement element)
		{
			// Every flag is written back through UnitConverter.ToString, so a later Load reads the
			// same keys that Save produced.
			element.GetOrAddSection("word").GetOrAddProperty("bookmarks").Value = UnitConverter.ToString(bookmarks);
			element.GetOrAddSection("word").GetOrAddProperty("physical").Value = UnitConverter.ToString(physicalPageNumbers);
			element.GetOrAddSection("word").GetOrAddProperty("avoid-blanks").Value = UnitConverter.ToString(avoidBlankPages);
			// The overlap is written together with its unit, which lets a Load after this Save
			// restore both the number and the unit.
			element.GetOrAddSection("word").GetOrAddProperty("overlap").Value = UnitConverter.ToString(overlap, overlapUnits);
		}

		/// <summary>
		/// Other name of units: the mail-merge data the fields are resolved from.
		/// </summary>
		[Browsable(false)]
		public ConfigTarget MergeFieldSource {
			get { return units; }
			set { units = value; }
		}

		/// <summary>
		/// Other names, as the WordML writers read them: the source file's name and size (the
		/// FILENAME and FILESIZE fields), the overlap in points (taken off every body bottom
		/// margin), and avoid-blanks (trailing empty blocks are removed).
		/// </summary>
		[Browsable(false)]
		public string FileName { get { return sourceName; } }
		[Browsable(false)]
		public long FileSize { get { return sourceLength; } }
		[Browsable(false)]
		public ConfigTarget FieldData { get { return units; } }
		[Browsable(false)]
		public double ReservedBottomHeight { get { return overlap; } }
		[Browsable(false)]
		public double BottomPadding { get { return overlap; } }
		[Browsable(false)]
		public bool RemoveEmptyBlocks { get { return avoidBlankPages; } }

		[Browsable(false)]
		public ConfigNode BaseConfig {
			get {
				return baseConfig;
			}
		}

		[Category("WordML Options")]
		[DynamicTypeDescriptor.Param(Key="bookmarks", Type=DynamicTypeDescriptor.PropertyKind.Boolean)]
		[DynamicTypeDescriptor.DisplayNameAttribute("Add Bookmarks")]
		[Description("Add bookmarks to PDF")]
		public bool Bookmarks {
			get {return bookmarks;}
			set {bookmarks = value;}
		}

		[DynamicTypeDescriptor.DisplayNameAttribute("Use Physical Page Numbers")]
		[Description("Use physical page numbers")]
		[DynamicTypeDescriptor.Param(Key="physical", Type=DynamicTypeDescriptor.PropertyKind.Boolean)]
		[Category("WordML Options")]
		public bool PhysicalPageNumbers {
			get {return physicalPageNumbers;}
			set {physicalPageNumbers = value;}
		}

		[Category("WordML Options")]
		[DynamicTypeDescriptor.Param(Key="avoid-blanks", Type=DynamicTypeDescriptor.PropertyKind.Boolean)]
		[DynamicTypeDescriptor.DisplayNameAttribute("Avoid Blank Pages")]
		[Description("Allow to avoid blank pages in document")]
		public bool AvoidBlankPages {
			get {return avoidBlankPages;}
			set {avoidBlankPages = value;}
		}

		[Category("Formatting")]
		[DynamicTypeDescriptor.Param(Key="overlap", Type=DynamicTypeDescriptor.PropertyKind.Length)]
		[RefreshPropertiesAttribute(RefreshProperties.Repaint)]
		[DynamicTypeDescriptor.Units("mm", 2.834645669291339)]
		[DynamicTypeDescriptor.Units("cm", 28.346456692913385)]
		[DynamicTypeDescriptor.Units("in", 72d)]
		[DynamicTypeDescriptor.Units("px", 0.7443)]
		[DynamicTypeDescriptor.Units("pt", 1d)]
		[DynamicTypeDescriptor.DisplayNameAttribute("Overlap")]
		[Description("Allows to overlap page-margings for specified value.")]
		[DynamicTypeDescriptor.UnitsProperty("overlap.units")]
		public double Overlap {
			get {return overlap;}
			set { overlap = value; }
		}

		/// <summary>
		/// This property is private and is reached only through the "overlap.units" key that
		/// Overlap's UnitsProperty attribute names.
		/// </summary>
		[DynamicTypeDescriptor.Param(Key="overlap.units")]
		[Browsable(false)]
		string OverlapUnits {
			get { return overlapUnits; }
			set { overlapUnits = value; }
		}
	}
}
