/*
 * Keeps the current document, styles and template paths in one static place for the workstation
 * UI, raising Changed when a path is set. Validity properties check these paths against file types
 * so that notices and commands can enable themselves. The job methods build merge or transform
 * jobs from the stored state or from arguments, run them behind a progress form and return the
 * finished job. The static constructor loads the engine and starts all paths as empty strings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using Dalronia.Publisher;
using Dalronia.Xml;
using Dalronia.Formatting;
using Dalronia.Dialogs;
using Dalronia.Config.Formatting;

namespace Dalronia.Workstation
{
	internal static class DocumentState
	{
		public delegate void ChangedHandler();
		/// <summary>
		/// Backed by a delegate set to an empty lambda, so setters can invoke it with no
		/// subscribers.
		/// </summary>
		public static event ChangedHandler Changed
		{
			add { changed += value; }
			remove { changed -= value; }
		}

		/// <summary>
		/// Publication file.
		/// </summary>
		public static string Document
		{
			get { return documentPath; }
			set
			{
				documentPath = value;

				if(!string.IsNullOrEmpty(documentPath))
				{
					// An existing file is detected by the engine, an absolute well-formed URI
					// counts as Url, anything else as Unknown; an empty path leaves the previous
					// source kind.
					if(File.Exists(documentPath)) documentSource = APEngine.DetectInputFormat(documentPath);
					else if(Uri.IsWellFormedUriString(documentPath, UriKind.Absolute)) documentSource = TransformSourceKind.Url;
					else documentSource = TransformSourceKind.Unknown;

					// Only a non-empty path becomes the document dialog's last path; clearing the
					// document leaves the previous one in place.
					Resources2.LastDocumentDialogPath = documentPath;
				}
				// Raised for every assignment, including clearing the path.
				changed();
			}
		}

		public static string StylesPath
		{
			get { return stylesPath; }
			set
			{
				stylesPath = value;
				changed();
			}
		}

		public static string TemplatePath
		{
			get { return templatePath; }
			set
			{
				templatePath = value;
				changed();
			}
		}

		public static TransformSourceKind DocumentSource
		{
			get { return documentSource; }
			// Unlike the path setters, this does not raise Changed.
			set { documentSource = value; }
		}

		public static PublisherSection FormatOptions
		{
			get { return formatOptions; }
			set { formatOptions = value; }
		}

		/// <summary>
		/// Verify set of valid documents.
		/// </summary>
		public static bool IsLoaded
		{
			get
			{
				bool result = false;

				try
				{
					// True if the path is a document file, or if the styles are valid, the
					// document exists and a styles path is set; any exception leaves false.
					result = FileTypeHelper.IsFileOfType(documentPath, FileTypeHelper.FileTypeKind.Document) || StylesAreValid && File.Exists(documentPath) && !string.IsNullOrEmpty(stylesPath);
				}
				catch { }
				return result;
			}
		}

		/// <summary>
		/// Verify styles file.
		/// </summary>
		public static bool StylesAreValid { get { return string.IsNullOrEmpty(stylesPath) || FileTypeHelper.IsFileOfType(stylesPath, FileTypeHelper.FileTypeKind.Styles); } }

		/// <summary>
		/// Verify background document.
		/// </summary>
		public static bool TemplateIsValid { get { return string.IsNullOrEmpty(templatePath) || FileTypeHelper.IsFileOfType(templatePath, FileTypeHelper.FileTypeKind.Document); } }

		/// <summary>
		/// An empty styles or template path counts as valid here, so only the document path is
		/// required.
		/// </summary>
		public static bool IsComplete { get { return !string.IsNullOrEmpty(documentPath) && IsLoaded && StylesAreValid && TemplateIsValid; } }

		/// <summary>
		/// Unlike IsComplete, this requires a styles path and ignores the template.
		/// </summary>
		public static bool CanFormatWithStyles { get { return !string.IsNullOrEmpty(documentPath) && !string.IsNullOrEmpty(stylesPath) && IsLoaded && StylesAreValid; } }

		/// <summary>
		/// The two Format overloads differ only in whether an output path is passed to the job.
		/// </summary>
		public static MergeJob Format(string outputPath, OutputFormatFlag outputFormat, FormatOptions options)
		{
			MergeJob job = new MergeJob(new ProcessJob.JobInput(documentPath, stylesPath, documentSource), templatePath, outputFormat, outputPath, formatOptions, options);
			new OperationForm(job).ShowProgress();
			return job;
		}

		public static MergeJob Format(OutputFormatFlag outputFormat, FormatOptions options)
		{
			MergeJob job = new MergeJob(new ProcessJob.JobInput(documentPath, stylesPath, documentSource), templatePath, outputFormat, formatOptions, options);
			new OperationForm(job).ShowProgress();
			return job;
		}

		/// <summary>
		/// Uses the caller's inputs and template instead of the stored paths, but still the stored
		/// formatOptions.
		/// </summary>
		public static MergeJob FormatWith(List<ProcessJob.JobInput> list, string template, OutputFormatFlag outputFormat, string outputPath, FormatOptions options)
		{
			MergeJob job = new MergeJob(list, template, outputFormat, outputPath, formatOptions, options);
			new OperationForm(job).ShowProgress();
			return job;
		}

		public static TransformJob Transform(string sourcePath, string stylesheetPath, string outputPath, TransformSourceKind sourceKind)
		{
			TransformJob job = new TransformJob(new ProcessJob.JobInput(sourcePath, stylesheetPath, sourceKind), outputPath);
			new OperationForm(job).ShowProgress();
			return job;
		}

        private static string documentPath;
        private static string stylesPath;
		private static string templatePath;
        private static TransformSourceKind documentSource;
		private static PublisherSection formatOptions;
        private static APEngine engine;
		static DocumentState()
		{
			LoadEngine();
			// Empty strings rather than null, so the string checks above never see null paths
			// unless a setter assigns one.
			documentPath = stylesPath = templatePath = string.Empty;
			formatOptions = new PublisherSection();
		}

		/// <summary>
		/// Load configuration file.
		/// </summary>
		private static void LoadEngine()
		{
			engine = new APEngine(false);
			engine.Load(string.Empty);
		}

        public static APEngine Reader
        {
            get { return engine; }
        }

		private static ChangedHandler changed = () => {};
	}
}
