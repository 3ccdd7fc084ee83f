/*
 * Holds one static registry of text filters keyed by ExportKind, shared by every provider
 * subclass. Each subclass registers its filters and implements saving, loading and resetting
 * against a file name, and it exposes its value and key.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;
using Dalronia.Dialogs;

namespace Dalronia.Config.Formatting
{
	public abstract class SettingsProvider
	{
		private static Dictionary<ExportKind, ThemeStyle.TextFilter> converters = new Dictionary<ExportKind, ThemeStyle.TextFilter> ();

		protected ExportKind key;

		protected static void RegisterConverter (ExportKind key, ThemeStyle.TextFilter converter)
		{
			// Indexer assignment replaces any filter already registered for this key instead of
			// throwing on a duplicate.
			converters[key] = converter;
		}

		public static ThemeStyle.TextFilter GetConverter (ExportKind key)
		{
			// An unregistered key makes the dictionary throw KeyNotFoundException.
			return converters[key];
		}

		public abstract void Save (string fileName);

		public abstract void Load (string fileName);

		public abstract void Reset ();

		[Browsable (false)]
		public abstract object Value 
		{
			get;
		}

		[Browsable (false)]
		public ExportKind Key
		{
			get { return key; }
		}
	}
}
