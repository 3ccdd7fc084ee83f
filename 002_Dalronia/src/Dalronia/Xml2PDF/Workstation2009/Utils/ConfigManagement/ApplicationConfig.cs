/*
 * Holds user-adjustable application settings as a serializable object whose properties carry
 * property-grid metadata: category, display name, description, visibility and, for two of them, a
 * custom converter. Each property reads and writes a backing field whose initializer gives the
 * starting value. ReformatAlways and MultipageSuffixMask are marked not browsable.
 */
using System;
using System.ComponentModel;

namespace Dalronia.Xml2PDF.Workstation2009.Utils.ConfigManagement
{
	[Serializable()]
	public class ApplicationConfig
	{
		/// <summary>
		/// The field initializer below uses this value, and the DefaultValue attribute on
		/// MultipageSuffixMask repeats the same literal, so both must change together.
		/// </summary>
		internal static readonly string DefaultSuffixMask = "_page{0}";

		private bool reformatAlways = false;
		private bool rememberStylesheet = false;

		private OutputSavingPolicy savingPolicy = OutputSavingPolicy.OverwriteWithPrompt;
		private string multipageSuffixMask = DefaultSuffixMask;

		internal ApplicationConfig()
		{			
		}

		/// <summary>
		/// The converter shows the enum through the Description text of its members rather than
		/// their names.
		/// </summary>
		[Category("Common"),
		TypeConverter(typeof(DescriptionEnumConverter)),
		Browsable(true),
		Description("Saving policy of the output files. Applicable when file with the same name exists already."),
		DisplayName("Output file saving policy")
		]
		internal OutputSavingPolicy SavingPolicy
		{
			get { return savingPolicy; }
			set { savingPolicy = value; }
		}
		
		/// <summary>
		/// Shown as Yes or No through the converter; DefaultValue(false) matches the field
		/// initializer.
		/// </summary>
		[Category("Common"),		
		TypeConverter(typeof(YesNoBooleanConverter)),
		Browsable(true),
		Description("Indicates whether stylesheet should be reset when input document changes"),
		DisplayName("Remember stylesheet"),
		DefaultValue(false)
		]
		internal bool RememberStylesheet
		{
			get { return rememberStylesheet; }
			set { rememberStylesheet = value; }
		}
		
		[Category("Common"),
		Description("Forces reformatting of documents instead of Save-As behaviour when applicable"),
		DisplayName("Reformat always"),
		DefaultValue(false),
		Browsable(false)
		]
		internal bool ReformatAlways
		{
			get { return reformatAlways; }
			set { reformatAlways = value; }
		}

		/// <summary>
		/// A property grid compares the current value with this DefaultValue text to decide whether
		/// it counts as changed, so it must equal DefaultSuffixMask.
		/// </summary>
		[Category("Common"),
		DefaultValue("_page{0}"),
		Description
		(
			"Document suffix mask for saving multipage output documents in a singlepage formats. " +
			"Example: \"_page{0}\" mask will result in \"[DocumentName]_page0\", " +
			"\"[DocumentName]_page1\", etc."
		),
		DisplayName("Multipage document saving mask"),
		Browsable(false)
		]
		internal string MultipageSuffixMask
		{
			get { return multipageSuffixMask; }
			set{ multipageSuffixMask = value; }
		}
		
	}
}
