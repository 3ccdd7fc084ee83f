/*
 * Holds the word-input settings group: line-breaking character sets, a stream path, field updating
 * before printing and the bookmark source. Each property reads and writes its value through a
 * shared static option descriptor, passing this instance to get or set it. The descriptor carries
 * the option name, default and display metadata.
 */
namespace Dalronia.Publisher.Configuration
{
	class WordInputSettings : ConfigurableBase
	{
		/// <summary>
		/// Characters a line may not start with, used as the default of can-not-start-line.
		/// </summary>
		private const string cantStartLine = @"!),.:;?]}¢·–—’”•‥…‧′╴、。〉》」』】〕〞︰︱︳︴︶︸︺︼︾﹀﹂﹄﹏﹐﹑﹒﹔﹕﹖﹗﹚﹜﹞！），．：；？］｜｝､";

		/// <summary>
		/// Characters after which a line may not break, used as the default of can-not-end-line.
		/// </summary>
		private const string cantEndLine = @"([{£¥‘“‵〈《「『【〔〝︵︷︹︻︽︿﹁﹃﹙﹛﹝（｛";

		private const string defaultStreamPath = "";

		private static readonly ChoiceOption cantStartLineA = new ChoiceOption(
			"can-not-start-line",
			0,
			cantStartLine)
		{
			DisplayName = "Can Not Start Line",
			Description = "Defines the Word line-break algorithm. It's the set of characters that can not start new line.",
			Category = "Typography"
		};

		private static readonly ChoiceOption cantEndLineA = new ChoiceOption(
			"can-not-end-line",
			0,
			cantEndLine)
		{
			DisplayName = "Can Not End Line",
			Description = "Defines the Word line-break algorithm. It's the set of characters after which line-break can not be done.",
			Category = "Typography"
		};

		private static readonly ChoiceOption _serializeToZip = new ChoiceOption(
			"serializeToZip",
			0,
			defaultStreamPath)
		{
			DisplayName = "Serialize package to stream",
			Description = "Define path where stream should be serialized.",
			Category = "Debug"
		};

		/// <summary>
		/// Field updating before printing defaults to true.
		/// </summary>
		private static readonly BooleanOption updateFieldsBeforePrinting = new BooleanOption(
			"update-fields-before-printing",
			2,
			true)
		{
			DisplayName = "Update Fields",
			Description = "Updates fields before printing.",
			Category = "Typography"
		};

		/// <summary>
		/// Defaults to Headings; ValidValues lists Headings and Bookmarks as the choices.
		/// </summary>
		private static readonly ChoiceOption bookmarksSourceA = new ChoiceOption(
			"bookmarks-source",
			3,
			"Headings")
		{
			DisplayName = "Bookmarks source",
			Description = "What used for bookmarks generation",
			Category = "Word",
			ValidValues = new string[] { "Headings", "Bookmarks" },
			HasTypeConverter = true
		};

		#region ConfigurableBase Members

		/// <summary>
		/// Both Properties and PropertyList return this same array.
		/// </summary>
		private static readonly ConfigurableProperty[] pluginProperties = new ConfigurableProperty[] {
                cantStartLineA,
                cantEndLineA,
                updateFieldsBeforePrinting,
                bookmarksSourceA
        };

		protected override ConfigurableProperty[] Properties
		{
			get { return pluginProperties; }
		}

		protected override ConfigurableProperty[] PropertyList
		{
			get { return pluginProperties; }
		}

		#endregion

		#region Properties

		public string CanNotStartLine
		{
			get { return cantStartLineA.GetValue(this); }
			set { cantStartLineA.SetValue(this, value); }
		}

		public string CanNotEndLine
		{
			get { return cantEndLineA.GetValue(this); }
			set { cantEndLineA.SetValue(this, value); }
		}

		/// <summary>
		/// StreamPath is backed by _serializeToZip.
		/// </summary>
		public string StreamPath
		{
			get { return _serializeToZip.GetValue(this); }
			set { _serializeToZip.SetValue(this, value); }
		}

		public bool UpdateFieldsBeforePrinting
		{
			get { return updateFieldsBeforePrinting.GetValue(this); }
			set { updateFieldsBeforePrinting.SetValue(this, value); }
		}

		public string BookmarksSource
		{
			get { return bookmarksSourceA.GetValue(this); }
			set { bookmarksSourceA.SetValue(this, value); }
		}

		#endregion

		#region ctors

		public WordInputSettings()
			: base("word-input")
		{
		}

		/// <summary>
		/// Uses the same group name, attached to a parent configuration.
		/// </summary>
		public WordInputSettings(
			ConfigurableBase parent)
			: base("word-input", parent)
		{
		}

		#endregion
	}
}
