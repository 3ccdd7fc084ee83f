/*
 * Holds the workstation's current job as static state: the document, template and style paths, the
 * detected input format, and the publisher settings. It also holds one shared APEngine, loaded
 * when the class is first used. The UI sets the paths through properties that raise Changed, and
 * asks the HasValid and Can properties whether formatting or transforming is possible. Format,
 * FormatWithSources and Transform each build an operation and load user fonts and the ideograph
 * config into the shared engine, recording failures as warnings in the operation's log. Each then
 * runs the operation through an OperationForm and returns it so its log can be shown.
 */
using System;
using System.Collections.Generic;
using Dalronia.Publisher;
using Dalronia.Publisher.Events;
using Dalronia.Xml2PDF.Workstation.Utils;
using System.IO;
using Dalronia.Xml2PDF;
using Dalronia.Xml2PDF.Workstation.Utils.ConfigManagement;

namespace Dalronia.Xml2PDF.Workstation
{
    internal static class ReportService
    {
        #region Fields
        private static string documentPath;

        private static string templatePath;

        private static string stylePath; 
        
        private static LegacyFormat documentSource;

        private static PublisherConfigurationSection settings;
        
        private static APEngine engine;
        #endregion Fields

        #region Ctor
        /// <summary>
        /// The engine is loaded first. If that throws, the type fails to initialize and every later
        /// access to ReportService throws TypeInitializationException. Paths start empty rather
        /// than null, so the checks below work before anything is chosen.
        /// </summary>
        static ReportService()
        {
            InitializeEngine();

            string empty = string.Empty;

            stylePath = empty;
            templatePath = empty;
            documentPath = empty;

            settings = new PublisherConfigurationSection();
        }

        private static void InitializeEngine()
        {
            engine = new APEngine(false);

            engine.Load(ConfigValidator.ValidPath);
        }
        #endregion Ctor

        #region Events & Event handlers
        public delegate void ChangeHandler();
        /// <summary>
        /// Raised synchronously by the Document, TemplatePath and StylePath setters. Setting
        /// DocumentSource or Settings does not raise it.
        /// </summary>
        public static event ChangeHandler Changed;
        #endregion Events & Event handlers

        #region Properties
        public static APEngine Engine
        {
            get { return engine; }
        }

        public static string Document
        {
            get { return documentPath; }

            set
            {
                // A null value is ignored and raises no Changed. An empty string is stored and
                // raises Changed, but leaves documentSource as it was.
                if (value == null)
                    return;

                documentPath = value;

                if (documentPath.EndsWith("/"))
                    documentPath = documentPath.Substring(0, documentPath.Length - 1);

                if (!string.IsNullOrEmpty(documentPath))
                {
                    // An existing local file takes precedence over URL detection. A path that is
                    // neither an existing file nor a well-formed absolute URI is marked Unknown.
                    if (File.Exists(documentPath))
                    {
                        documentSource = APEngine.DetectInputFormat(documentPath);
                    }
                    else if (Uri.IsWellFormedUriString(documentPath, UriKind.Absolute))
                    {
                        documentSource = LegacyFormat.Url;
                    }
                    else
                    {
                        documentSource = LegacyFormat.Unknown;
                    }

                    // Only existing files are remembered as the open dialog's last path; URLs are
                    // not.
                    if (File.Exists(documentPath))
                    {
                        SettingsHelper.OpenDocumentDialogLastPath = documentPath;
                    }
                }

                if (Changed != null)
                    Changed();
            }
        }

        public static string TemplatePath
        {
            get
            {
                return templatePath;
            }
            set
            {
                templatePath = value;

                if (Changed != null)
                    Changed();
            }
        }

        public static string StylePath
        {
            get
            {
                return stylePath;
            }
            set
            {
                stylePath = value;

                if (Changed != null)
                    Changed();
            }
        }

        public static LegacyFormat DocumentSource
        {
            get { return documentSource; }
            set { documentSource = value; }
        }

        public static PublisherConfigurationSection Settings
        {
            get { return settings; ; }
            set { settings = value; }
        }

        public static bool HasValidDocument
        {
            get
            {
                bool result = false;
                try
                {
                    // A document passes if it matches the all-documents filter, or if it is an
                    // existing file with a non-empty, valid template. Any exception from these
                    // checks leaves the result false.
                    result =
                        FileFilters.IsValidInput(documentPath, FileFilters.FilterKind.AllDocuments) ||
                        (HasValidTemplate && File.Exists(documentPath) && !string.IsNullOrEmpty(templatePath));
                }
                catch { }

                return result;
            }
        }

        public static bool HasValidTemplate
        {
            get
            {
                // An unset template counts as valid here; CanTransform separately requires one.
                if (string.IsNullOrEmpty(templatePath))
                    return true;
                return FileFilters.IsValidInput(templatePath, FileFilters.FilterKind.XslDocuments);
            }
        }

        public static bool HasValidStyle
        {
            get
            {
                if (string.IsNullOrEmpty(stylePath))
                    return true;
                return FileFilters.IsValidInput(stylePath, FileFilters.FilterKind.AllDocuments);
            }
        }

        public static bool CanFormat
        {
            get
            {
                // Requires a document, and any template or style that is set must pass its filter.
                return !string.IsNullOrEmpty(documentPath) &&
                    HasValidDocument && HasValidTemplate && HasValidStyle;
            }
        }

        public static bool CanTransform
        {
            get
            {
                return !string.IsNullOrEmpty(documentPath) &&
                    !string.IsNullOrEmpty(templatePath) &&
                    HasValidDocument && HasValidTemplate;
            }
        }
        #endregion Properties

        #region Private Methods
        private static void LoadUserFonts(ConversionLog log)
        {
            // Read from settings on each call, so a Settings object replaced through the setter
            // applies to the next operation.
            string fontsPath = settings.Fonts.UserFontsPath;

            // A failed load only adds a warning to the operation's log; the operation still runs.
            if (!engine.AddResourceSet(fontsPath))
            {
                log.Log.Warning(
                    LogLevel.Warning,
                    string.Format("Failed to load user fonts from \"{0}\"", fontsPath),
                    "Settings");
            }
        }

        private static void LoadIdeographConfig(ConversionLog log)
        {
            string configPath = settings.Fonts.IdeographConfigPath;

            if (!engine.LoadFontFile(configPath))
            {
                log.Log.Warning(
                    LogLevel.Warning,
                    string.Format("Failed to ideograph config from \"{0}\"", configPath),
                    "Settings");
            }
        } 
        #endregion Private Methods

        public static PublishOperation Format(
            string outputPath,
            OutputFormat format,
            ApplicationConfig config)
        {
            PublishOperation result = new PublishOperation(
                new Operation.OperationItem(
                    documentPath, templatePath, documentSource),
                stylePath, format, outputPath, settings, config);


            // Fonts are loaded after the operation exists, so any warnings land in its log, and
            // before RunOperation is called.
            LoadUserFonts(result.Log);
            LoadIdeographConfig(result.Log);

            OperationForm form = new OperationForm(result);
            form.RunOperation();

            return result;
        }

        /// <summary>
        /// Same as the overload above, but no output path is passed to PublishOperation.
        /// </summary>
        public static PublishOperation Format(
            OutputFormat format,
            ApplicationConfig config)
        {
            PublishOperation result = new PublishOperation(
                new Operation.OperationItem(
                    documentPath, templatePath, documentSource),
                stylePath, format, settings, config);

            LoadUserFonts(result.Log);
            LoadIdeographConfig(result.Log);

            OperationForm form = new OperationForm(result);
            form.RunOperation();

            return result;
        }

        public static PublishOperation FormatWithSources(
            List<Operation.OperationItem> items,
            string style,
            OutputFormat format,
            string outputPath,
            ApplicationConfig config)
        {
            // Uses the given items and style instead of the stored paths, while settings still
            // come from the shared state.
            PublishOperation result = new PublishOperation(items, style, format, outputPath, settings, config);

            LoadUserFonts(result.Log);
            LoadIdeographConfig(result.Log);

            OperationForm form = new OperationForm(result);
            form.RunOperation();

            return result;
        }

        public static TransformOperation Transform(
            string document,
            string template,
            string outputPath,
            LegacyFormat source)
        {
            // The document, template and input format come from the arguments, not from the stored
            // state.
            TransformOperation result = new TransformOperation(new Operation.OperationItem(document, template, source), outputPath);
            LoadUserFonts(result.Log);
            LoadIdeographConfig(result.Log);

            OperationForm form = new OperationForm(result);
            form.RunOperation();

            return result;
        }
    }
}
