/*
 * Builds, shows and remembers the standard file-open, file-save and folder-browse dialogs for each
 * kind of file the workstation asks the user for. A static constructor fills per-kind title and
 * filter tables before first use. Each Show method follows the same path: a Prepare step resets a
 * single shared dialog instance and seeds its start directory and filter index from ConfigPaths,
 * the dialog is shown modally, and on OK a Store step writes the user's choice back to ConfigPaths
 * so the next call of that kind starts there. Save calls may also back up an existing target and
 * append an extension chosen from the selected filter.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using Dalronia.Publisher;
using Dalronia.Config.Formatting;
using OverwriteMode = Dalronia.Xml2PDF.Workstation.Utils.ConfigManagement.OverwriteMode;

namespace Dalronia.Dialogs {
    public static class DialogHelper {
        #region Диалоги
        /// <summary>
        /// One instance per dialog type is created lazily and then reused by every call, so each
        /// Prepare step must reset any property an earlier call of another kind may have changed.
        /// </summary>
        static OpenFileDialog OpenFileDialog = null;
        static SaveFileDialog SaveFileDialog = null;
        static FolderBrowserDialog FolderBrowserDialog = null;
        #endregion

        #region Заголовки диалогов
        /// <summary>
        /// Every member of each kind enum has an entry here. A new enum member needs one too, or
        /// the indexer in the Prepare steps throws KeyNotFoundException.
        /// </summary>
        static Dictionary<OpenFileKind, string> OpenDialogTitles = new Dictionary<OpenFileKind, string>();
        static Dictionary<SaveFileKind, string> SaveDialogTitles = new Dictionary<SaveFileKind, string>();
        static Dictionary<FolderKind, string> FolderDialogTitles = new Dictionary<FolderKind, string>();
        #endregion

        #region Фильтры для диалогов
        /// <summary>
        /// Filter strings come from FileTypeHelper. The filter index remembered in ConfigPaths
        /// refers to positions in these strings, so reordering a filter changes what a stored index
        /// selects.
        /// </summary>
        static Dictionary<OpenFileKind, string> OpenDialogFilters = new Dictionary<OpenFileKind, string>();
        static Dictionary<SaveFileKind, string> SaveDialogFilters = new Dictionary<SaveFileKind, string>();
        #endregion

        /// <summary>
        /// Runs once, before the first access to any member of the class, so the tables are full
        /// before any dialog is prepared.
        /// </summary>
        static DialogHelper() {
            InitTitles();
            InitFilters();
        }

        private static void InitTitles() {
            OpenDialogTitles[OpenFileKind.SourceDocument] = "Choose a source document";
            OpenDialogTitles[OpenFileKind.TransformableDocument] = "Choose a transformable source document";
            OpenDialogTitles[OpenFileKind.StylesheetDocument] = "Choose a stylesheet document for source document";
            OpenDialogTitles[OpenFileKind.BackgroundDocument] = "Choose a document to appear in background";
            OpenDialogTitles[OpenFileKind.AllDocumentsBackground] = "Choose a document to appear in background of all documents being formatted";
            OpenDialogTitles[OpenFileKind.MergeFiles] = "Choose files to load them in the merge list";
            OpenDialogTitles[OpenFileKind.FormatConfigFile] = "Choose a configuration file that contains formatting settings";
            OpenDialogTitles[OpenFileKind.AppConfigFile] = "Choose a configuration file that contains application settings";
            OpenDialogTitles[OpenFileKind.MergeListStylesheet] = "Choose a stylesheet document to associate it with selected documents in the merge list";
            OpenDialogTitles[OpenFileKind.TransformStylesheet] = "Choose a stylesheet document for a document being transformed";
            OpenDialogTitles[OpenFileKind.Certificate] = "Choose a digital certificate for document signing";
            OpenDialogTitles[OpenFileKind.IccProfile] = "Choose an ICC profile file";

            SaveDialogTitles[SaveFileKind.MergeResults] = "Set a file to store results of file merging";
            SaveDialogTitles[SaveFileKind.Format] = "Set a file to store formatted document";
            // Reads the Format entry set on the line above, so these two assignments must keep
            // their order.
            SaveDialogTitles[SaveFileKind.FormattedOutput] = SaveDialogTitles[SaveFileKind.Format];
            SaveDialogTitles[SaveFileKind.FormatConfigOutput] = "Set a file to store formatting configuration";
            SaveDialogTitles[SaveFileKind.AppConfigOutput] = "Set a file to store application configuration";
            SaveDialogTitles[SaveFileKind.Transform] = "Set a file to store transform results";

            FolderDialogTitles[FolderKind.MergeFolder] = "Choose a folder to load it's files in the merge list";
            FolderDialogTitles[FolderKind.OutputFolder] = "Choose a folder to store formatted files";
            FolderDialogTitles[FolderKind.MergeFolderRecursive] = "Choose a folder to load it's files and subfolders in the merge list";
        }

        private static void InitFilters() {
            OpenDialogFilters[OpenFileKind.SourceDocument] = FileTypeHelper.GetFilter(FileTypeHelper.FileTypeKind.Source);
            OpenDialogFilters[OpenFileKind.TransformableDocument] = FileTypeHelper.GetFilter(FileTypeHelper.FileTypeKind.Transformable);
            // These aliases copy entries assigned earlier in the method. SourceDocument and
            // StylesheetDocument must be set before the lines that read them, or the lookup
            // throws.
            OpenDialogFilters[OpenFileKind.BackgroundDocument] = OpenDialogFilters[OpenFileKind.SourceDocument];
            OpenDialogFilters[OpenFileKind.AllDocumentsBackground] = OpenDialogFilters[OpenFileKind.SourceDocument];
            OpenDialogFilters[OpenFileKind.StylesheetDocument] = FileTypeHelper.GetFilter(FileTypeHelper.FileTypeKind.Stylesheet);
            OpenDialogFilters[OpenFileKind.FormatConfigFile] = FileTypeHelper.GetFilter(FileTypeHelper.FileTypeKind.FormatConfig);
            OpenDialogFilters[OpenFileKind.AppConfigFile] = FileTypeHelper.GetFilter(FileTypeHelper.FileTypeKind.AppConfig);
            OpenDialogFilters[OpenFileKind.MergeFiles] = OpenDialogFilters[OpenFileKind.SourceDocument];
            OpenDialogFilters[OpenFileKind.MergeListStylesheet] = OpenDialogFilters[OpenFileKind.StylesheetDocument];
            OpenDialogFilters[OpenFileKind.TransformStylesheet] = OpenDialogFilters[OpenFileKind.StylesheetDocument];
            OpenDialogFilters[OpenFileKind.Certificate] = FileTypeHelper.GetFilter(FileTypeHelper.FileTypeKind.Certificate);
            OpenDialogFilters[OpenFileKind.IccProfile] = FileTypeHelper.GetFilter(FileTypeHelper.FileTypeKind.IccProfile);

            SaveDialogFilters[SaveFileKind.Format] = FileTypeHelper.GetFilter(FileTypeHelper.FileTypeKind.Output);
            SaveDialogFilters[SaveFileKind.Transform] = FileTypeHelper.GetFilter(FileTypeHelper.FileTypeKind.Transformable);
            SaveDialogFilters[SaveFileKind.FormatConfigOutput] = FileTypeHelper.GetFilter(FileTypeHelper.FileTypeKind.FormatConfig);
            SaveDialogFilters[SaveFileKind.AppConfigOutput] = FileTypeHelper.GetFilter(FileTypeHelper.FileTypeKind.AppConfig);
            SaveDialogFilters[SaveFileKind.MergeResults] = SaveDialogFilters[SaveFileKind.Format];
            SaveDialogFilters[SaveFileKind.FormattedOutput] = FileTypeHelper.GetFilter(FileTypeHelper.FileTypeKind.FormattedOutput);
        }

        /// <summary>
        /// The parameter hides the static field of the same name. The caller stores the returned
        /// instance back into the field, which is how a newly created dialog becomes the shared
        /// one.
        /// </summary>
        private static SaveFileDialog PrepareSaveDialog(SaveFileDialog SaveFileDialog, SaveFileKind kind, string fileName) {
            if (SaveFileDialog == null) {
                SaveFileDialog = new SaveFileDialog();
            }
            SaveFileDialog.Title = SaveDialogTitles[kind];
            SaveFileDialog.Filter = SaveDialogFilters[kind];
            // Set to true on every call because ShowSaveDialog turns it off for non-prompting
            // overwrite modes, and the reused instance would otherwise keep that setting.
            SaveFileDialog.OverwritePrompt = true;
            SaveFileDialog.ValidateNames = true;
            SaveFileDialog.AddExtension = true;
            SaveFileDialog.SupportMultiDottedExtensions = true;
            SaveFileDialog.FileName = fileName;

            switch (kind) {
                default: break;

                case SaveFileKind.Format:
                case SaveFileKind.FormattedOutput:
                    if (!string.IsNullOrEmpty(ConfigPaths.LastFormatOutputFile)) {
                        SaveFileDialog.InitialDirectory = ConfigPaths.LastSourceDocument;
                    }
                    // Restores the filter the user last picked for this kind. FormattedOutput
                    // reads the same index as Format, but StoreSaveDialogState only writes it
                    // after a Format save.
                    SaveFileDialog.FilterIndex = ConfigPaths.FormatOutputFilterIndex;
                    break;

                case SaveFileKind.FormatConfigOutput:
                    // The FileInfo constructor throws on a null, empty or malformed path. In that
                    // case the catch falls back to the executable's folder and the default file
                    // name. When it succeeds, only the last path segment becomes the proposed
                    // name, for example "C:\cfg\print.conf" gives "print.conf".
                    try {
                        var FileInfo = new FileInfo(ConfigPaths.ConfigurationFile);
                        SaveFileDialog.InitialDirectory = ConfigPaths.ConfigurationFile;
                        SaveFileDialog.FileName = FileInfo.Name;
                    } catch {
                        SaveFileDialog.InitialDirectory = ConfigPaths.ExeDirectory;
                        SaveFileDialog.FileName = ConfigPaths.DefaultConfigurationFileName;
                    }
                    SaveFileDialog.FilterIndex = ConfigPaths.ConfigurationFilterIndex;
                    break;

                case SaveFileKind.AppConfigOutput:
                    try {
                        var FileInfo = new FileInfo(ConfigPaths.ApplicationConfigurationFile);
                        SaveFileDialog.InitialDirectory = ConfigPaths.ApplicationConfigurationFile;
                        SaveFileDialog.FileName = FileInfo.Name;
                    } catch {
                        SaveFileDialog.InitialDirectory = ConfigPaths.ExeDirectory;
                        SaveFileDialog.FileName = ConfigPaths.DefaultApplicationConfigurationFileName;
                    }
                    SaveFileDialog.FilterIndex = ConfigPaths.ApplicationConfigurationFilterIndex;
                    break;

                case SaveFileKind.Transform:
                    if (!string.IsNullOrEmpty(ConfigPaths.LastTransformableDocument)) {
                        SaveFileDialog.InitialDirectory = ConfigPaths.LastTransformableDocument;
                    }
                    SaveFileDialog.FilterIndex = ConfigPaths.TransformOutputFilterIndex;
                    break;

                case SaveFileKind.MergeResults:
                    // The start location is only replaced when a remembered value exists.
                    // Otherwise the shared instance keeps whatever InitialDirectory an earlier
                    // call left.
                    if (!string.IsNullOrEmpty(ConfigPaths.LastMergeResultsFile)) {
                        SaveFileDialog.InitialDirectory = ConfigPaths.LastMergeResultsFile;
                    }
                    SaveFileDialog.FilterIndex = ConfigPaths.MergeResultsFilterIndex;
                    break;
            }

            return SaveFileDialog;
        }

        /// <summary>
        /// Same prepare pattern as the file dialogs: create on first use, then overwrite the
        /// settings that depend on the kind.
        /// </summary>
        private static FolderBrowserDialog FolderDialog(FolderBrowserDialog FolderBrowserDialog, FolderKind kind) {
            if (FolderBrowserDialog == null) {
                FolderBrowserDialog = new FolderBrowserDialog();
            }

            // FolderBrowserDialog has no Title, so the per-kind text goes into Description, which
            // is shown above the folder tree.
            FolderBrowserDialog.Description = FolderDialogTitles[kind];

            switch (kind) {
                default: break;

                case FolderKind.MergeFolder:
                    // If nothing is remembered, SelectedPath keeps the folder from the previous
                    // use of the shared instance, whatever kind that was.
                    if (!string.IsNullOrEmpty(ConfigPaths.LastMergeFolder)) {
                        FolderBrowserDialog.SelectedPath = ConfigPaths.LastMergeFolder;
                    }
                    break;

                case FolderKind.OutputFolder:
                    if (!string.IsNullOrEmpty(ConfigPaths.LastOutputFolder)) {
                        FolderBrowserDialog.SelectedPath = ConfigPaths.LastOutputFolder;
                    }
                    break;

                case FolderKind.MergeFolderRecursive:
                    if (!string.IsNullOrEmpty(ConfigPaths.LastMergeFolderRecursive)) {
                        FolderBrowserDialog.SelectedPath = ConfigPaths.LastMergeFolderRecursive;
                    }
                    break;
            }

            return FolderBrowserDialog;
        }

        /// <summary>
        /// Applies the common open-dialog settings, then kind-specific start location and filter
        /// index. The caller stores the returned instance in the static field.
        /// </summary>
        private static OpenFileDialog PrepareOpenDialog(OpenFileDialog OpenFileDialog, OpenFileKind kind) {
            if (OpenFileDialog == null) {
                OpenFileDialog = new OpenFileDialog();
            }

            // These resets run on every call because the instance is shared. For example,
            // Multiselect is set back to false after a MergeFiles call turned it on, and FileName
            // is cleared so no earlier choice is preselected.
            OpenFileDialog.AddExtension = true;
            OpenFileDialog.CheckFileExists = true;
            OpenFileDialog.Multiselect = false;
            OpenFileDialog.SupportMultiDottedExtensions = true;
            OpenFileDialog.ValidateNames = true;
            OpenFileDialog.Title = OpenDialogTitles[kind];
            OpenFileDialog.Filter = OpenDialogFilters[kind];
            // Makes the dialog put the process's current directory back after closing, so browsing
            // does not change relative-path resolution elsewhere.
            OpenFileDialog.RestoreDirectory = true;
            OpenFileDialog.FileName = string.Empty;

            switch (kind) {
                default: break;

                case OpenFileKind.MergeFiles:
                    if (!string.IsNullOrEmpty(ConfigPaths.LastMergeFile)) {
                        OpenFileDialog.InitialDirectory = ConfigPaths.LastMergeFile;
                    }
                    OpenFileDialog.FilterIndex = ConfigPaths.MergeFilesFilterIndex;
                    // MergeFiles is the only kind that allows several files. The full selection
                    // reaches the caller through OpenDialogResult.FileNames.
                    OpenFileDialog.Multiselect = true;
                    break;

                case OpenFileKind.MergeListStylesheet:
                    if (!string.IsNullOrEmpty(ConfigPaths.LastMergeListStylesheet)) {
                        OpenFileDialog.InitialDirectory = ConfigPaths.LastMergeListStylesheet;
                    }
                    OpenFileDialog.FilterIndex = ConfigPaths.MergeListStylesheetFilterIndex;
                    break;

                case OpenFileKind.BackgroundDocument:
                    if (!string.IsNullOrEmpty(ConfigPaths.LastBackgroundDocument)) {
                        OpenFileDialog.InitialDirectory = ConfigPaths.LastBackgroundDocument;
                    }
                    OpenFileDialog.FilterIndex = ConfigPaths.BackgroundDocumentFilterIndex;
                    break;

                case OpenFileKind.AllDocumentsBackground:
                    if (!string.IsNullOrEmpty(ConfigPaths.LastAllDocumentsBackground)) {
                        OpenFileDialog.InitialDirectory = ConfigPaths.LastAllDocumentsBackground;
                    }
                    OpenFileDialog.FilterIndex = ConfigPaths.AllDocumentsBackgroundFilterIndex;
                    break;

                case OpenFileKind.SourceDocument:
                    if (!string.IsNullOrEmpty(ConfigPaths.LastSourceDocument)) {
                        OpenFileDialog.InitialDirectory = ConfigPaths.LastSourceDocument;
                    }
                    OpenFileDialog.FilterIndex = ConfigPaths.SourceDocumentFilterIndex;
                    break;

                case OpenFileKind.FormatConfigFile:
                    if (!string.IsNullOrEmpty(ConfigPaths.DefaultConfigurationFileName)) {
                        OpenFileDialog.InitialDirectory = ConfigPaths.DefaultConfigurationFileName;
                    }
                    OpenFileDialog.FilterIndex = ConfigPaths.FormatConfigFilterIndex;
                    break;

                case OpenFileKind.AppConfigFile:
                    if (!string.IsNullOrEmpty(ConfigPaths.DefaultApplicationConfigurationFileName)) {
                        OpenFileDialog.InitialDirectory = ConfigPaths.DefaultApplicationConfigurationFileName;
                    }
                    OpenFileDialog.FilterIndex = ConfigPaths.AppConfigFilterIndex;
                    break;

                case OpenFileKind.StylesheetDocument:
                    if (!string.IsNullOrEmpty(ConfigPaths.LastStylesheetDocument)) {
                        OpenFileDialog.InitialDirectory = ConfigPaths.LastStylesheetDocument;
                    }
                    OpenFileDialog.FilterIndex = ConfigPaths.StylesheetDocumentFilterIndex;
                    break;

                case OpenFileKind.TransformStylesheet:
                    if (!string.IsNullOrEmpty(ConfigPaths.LastTransformStylesheet)) {
                        OpenFileDialog.InitialDirectory = ConfigPaths.LastTransformStylesheet;
                    }
                    OpenFileDialog.FilterIndex = ConfigPaths.TransformStylesheetFilterIndex;
                    break;

                case OpenFileKind.TransformableDocument:
                    if (!string.IsNullOrEmpty(ConfigPaths.LastTransformableDocument)) {
                        OpenFileDialog.InitialDirectory = ConfigPaths.LastTransformableDocument;
                    }
                    OpenFileDialog.FilterIndex = ConfigPaths.TransformableDocumentFilterIndex;
                    break;

                case OpenFileKind.Certificate:
                    if (!string.IsNullOrEmpty(ConfigPaths.LastCertificate)) {
                        OpenFileDialog.InitialDirectory = ConfigPaths.LastCertificate;
                    }
                    OpenFileDialog.FilterIndex = ConfigPaths.CertificateFilterIndex;
                    break;

                case OpenFileKind.IccProfile:
                    // IccProfile is the only open kind with a fallback folder when nothing was
                    // chosen before.
                    if (!string.IsNullOrEmpty(ConfigPaths.LastIccProfile)) {
                        OpenFileDialog.InitialDirectory = ConfigPaths.LastIccProfile;
                    } else {
                        OpenFileDialog.InitialDirectory = ConfigPaths.DefaultIccProfileFolder;
                    }
                    OpenFileDialog.FilterIndex = ConfigPaths.IccProfileFilterIndex;
                    break;
            }

            return OpenFileDialog;
        }

        /// <summary>
        /// Called only after the user confirms with OK. It records the filter index so the next
        /// PrepareSaveDialog of the same kind restores it. Format and Transform also keep the
        /// chosen file name, and FormattedOutput records nothing.
        /// </summary>
        private static void StoreSaveDialogState(SaveFileDialog SaveFileDialog, SaveFileKind kind) {
            switch (kind) {
                case SaveFileKind.Format:
                    ConfigPaths.FormatOutputFilterIndex = SaveFileDialog.FilterIndex;
                    ConfigPaths.LastFormatOutputFile = SaveFileDialog.FileName;
                    break;

                case SaveFileKind.FormatConfigOutput:
                    ConfigPaths.ConfigurationFilterIndex = SaveFileDialog.FilterIndex;
                    break;

                case SaveFileKind.AppConfigOutput:
                    ConfigPaths.ApplicationConfigurationFilterIndex = SaveFileDialog.FilterIndex;
                    break;

                case SaveFileKind.Transform:
                    ConfigPaths.TransformOutputFilterIndex = SaveFileDialog.FilterIndex;
                    ConfigPaths.LastTransformOutputFile = SaveFileDialog.FileName;
                    break;

                case SaveFileKind.FormattedOutput:
                    break;

                case SaveFileKind.MergeResults:
                    ConfigPaths.MergeResultsFilterIndex = SaveFileDialog.FilterIndex;
                    break;
            }
        }

        private static void StoreFolderDialogState(FolderBrowserDialog FolderBrowserDialog, FolderKind kind) {
            // Written for every kind, so any confirmed folder choice, including merge folders,
            // also becomes the remembered output folder. The switch then records the kind-specific
            // path as well.
            ConfigPaths.LastOutputFolder = FolderBrowserDialog.SelectedPath;
            switch (kind) {
                default: break;

                case FolderKind.MergeFolder:
                    ConfigPaths.LastMergeFolder = FolderBrowserDialog.SelectedPath;
                    break;

                case FolderKind.MergeFolderRecursive:
                    ConfigPaths.LastMergeFolderRecursive = FolderBrowserDialog.SelectedPath;
                    break;
            }
        }

        /// <summary>
        /// Called only after OK. It stores the chosen path and filter index under the fields that
        /// PrepareOpenDialog reads for the same kind, which closes the remember-and-restore loop.
        /// </summary>
        private static void StoreOpenDialogState(OpenFileDialog OpenFileDialog, OpenFileKind kind) {
            switch (kind) {
                default: break;

                case OpenFileKind.MergeFiles:
                    // With several files selected, FileName is the first of them. Its parent
                    // folder, for example "C:\in" for "C:\in\a.xml", also becomes the remembered
                    // output folder.
                    ConfigPaths.LastOutputFolder = Directory.GetParent(OpenFileDialog.FileName).FullName;
                    ConfigPaths.LastMergeFile = OpenFileDialog.FileName;
                    ConfigPaths.MergeFilesFilterIndex = OpenFileDialog.FilterIndex;
                    break;

                case OpenFileKind.MergeListStylesheet:
                    ConfigPaths.LastMergeListStylesheet = OpenFileDialog.FileName;
                    ConfigPaths.MergeListStylesheetFilterIndex = OpenFileDialog.FilterIndex;
                    break;

                case OpenFileKind.BackgroundDocument:
                    ConfigPaths.LastBackgroundDocument = OpenFileDialog.FileName;
                    ConfigPaths.BackgroundDocumentFilterIndex = OpenFileDialog.FilterIndex;
                    break;

                case OpenFileKind.AllDocumentsBackground:
                    ConfigPaths.LastAllDocumentsBackground = OpenFileDialog.FileName;
                    ConfigPaths.AllDocumentsBackgroundFilterIndex = OpenFileDialog.FilterIndex;
                    break;

                case OpenFileKind.SourceDocument:
                    ConfigPaths.LastSourceDocument = OpenFileDialog.FileName;
                    ConfigPaths.SourceDocumentFilterIndex = OpenFileDialog.FilterIndex;
                    break;

                case OpenFileKind.FormatConfigFile:
                    ConfigPaths.ConfigurationFile = OpenFileDialog.FileName;
                    ConfigPaths.ConfigurationFilterIndex = OpenFileDialog.FilterIndex;
                    break;

                case OpenFileKind.AppConfigFile:
                    ConfigPaths.ApplicationConfigurationFile = OpenFileDialog.FileName;
                    ConfigPaths.ApplicationConfigurationFilterIndex = OpenFileDialog.FilterIndex;
                    break;

                case OpenFileKind.StylesheetDocument:
                    ConfigPaths.LastStylesheetDocument = OpenFileDialog.FileName;
                    ConfigPaths.StylesheetDocumentFilterIndex = OpenFileDialog.FilterIndex;
                    break;

                case OpenFileKind.TransformStylesheet:
                    ConfigPaths.LastTransformStylesheet = OpenFileDialog.FileName;
                    ConfigPaths.TransformStylesheetFilterIndex = OpenFileDialog.FilterIndex;
                    break;

                case OpenFileKind.TransformableDocument:
                    ConfigPaths.LastTransformableDocument = OpenFileDialog.FileName;
                    ConfigPaths.TransformableDocumentFilterIndex = OpenFileDialog.FilterIndex;
                    break;

                case OpenFileKind.Certificate:
                    ConfigPaths.LastCertificate = OpenFileDialog.FileName;
                    ConfigPaths.CertificateFilterIndex = OpenFileDialog.FilterIndex;
                    break;

                case OpenFileKind.IccProfile:
                    ConfigPaths.LastIccProfile = OpenFileDialog.FileName;
                    ConfigPaths.IccProfileFilterIndex = OpenFileDialog.FilterIndex;
                    break;
            }
        }

        /// <summary>
        /// Shows the open dialog modally on the calling thread. ConfigPaths is updated only on OK,
        /// but the result object carries the names and the DialogResult in every case.
        /// </summary>
        public static OpenDialogResult ShowOpenDialog(OpenFileKind kind) {
            // The prepared instance is written back so later calls reuse the same dialog.
            OpenFileDialog = PrepareOpenDialog(OpenFileDialog, kind);
            DialogResult result;
            if ((result = OpenFileDialog.ShowDialog()) == DialogResult.OK) {
                StoreOpenDialogState(OpenFileDialog, kind);
            }

            return new OpenDialogResult(OpenFileDialog.FileName, OpenFileDialog.FileNames, result);
        }

        public static SaveDialogResult ShowSaveDialog(SaveFileKind kind, OverwriteMode overwriteMode) {
            // Delegates with an empty proposed file name.
            return ShowSaveDialog(kind, string.Empty, overwriteMode);
        }

        /// <summary>
        /// After a confirmed choice, this may back up an existing target. Whatever the result, it
        /// computes the extension from the selected filter and appends it when missing. The caller
        /// must check DialogResult before using the returned name.
        /// </summary>
        public static SaveDialogResult ShowSaveDialog(SaveFileKind kind, string fileName, OverwriteMode overwriteMode) {
            OutputFormatFlag? OutputFormat = null;

            var FileExt = string.Empty;
            SaveFileDialog = PrepareSaveDialog(SaveFileDialog, kind, fileName);

            // Only OverwriteWithPrompt keeps the dialog's own overwrite question. With the other
            // modes the existing file is handled below, by a backup, or left to be overwritten
            // without asking.
            if (overwriteMode != OverwriteMode.OverwriteWithPrompt) {
                SaveFileDialog.OverwritePrompt = false;
            }

            DialogResult result;

            if ((result = SaveFileDialog.ShowDialog()) == DialogResult.OK) {
                if (File.Exists(SaveFileDialog.FileName)) {
                    // Backups are made only when the target already exists. An existing backup of
                    // the same name is replaced; if the copy fails, the result becomes Cancel so the
                    // file is not overwritten without a backup.
                    if (overwriteMode == OverwriteMode.BackupOldFile || overwriteMode == OverwriteMode.BackupAndDateOldFile) {
                        try {
                            // BackupOldFile turns "out.pdf" into "out.pdf.bak".
                            // BackupAndDateOldFile adds a yyyyMMdd-HHmmss stamp of the local time,
                            // giving "out.pdf.<stamp>.bak".
                            string ext = overwriteMode == OverwriteMode.BackupOldFile ? ".bak" : "." + string.Format("{0:yyyy}{0:MM}{0:dd}-{0:HH}{0:mm}{0:ss}", DateTime.Now) + ".bak";
                            // The true argument lets the copy replace an older backup of the same
                            // name.
                            File.Copy(SaveFileDialog.FileName, SaveFileDialog.FileName + ext, true);
                        } catch {
                            result = DialogResult.Cancel;
                        }
                    }
                }

                StoreSaveDialogState(SaveFileDialog, kind);
            }

            // The extension follows the filter the user left selected, read from FilterIndex after
            // the dialog closes.
            if (kind == SaveFileKind.Transform) {
                var OutputMethod = FileTypeHelper.GetTransformKind(SaveFileDialog.FilterIndex);
                // If the filter index maps to no transform kind, "fo" is used.
                FileExt = !OutputMethod.HasValue ? "fo" : FileTypeHelper.GetExtension(OutputMethod.Value).ToLower();
            } else if (kind == SaveFileKind.FormatConfigOutput) {
                FileExt = "conf";
            } else if (kind == SaveFileKind.AppConfigOutput) {
                FileExt = "appconf";
            } else {
                // For the remaining kinds, the output format is looked up from the filter index.
                // When none is found, FileExt stays empty.
                OutputFormat = FileTypeHelper.GetOutputFormat(SaveFileDialog.FilterIndex);
                if (OutputFormat.HasValue) {
                    FileExt = FileTypeHelper.GetExtension(OutputFormat.Value).ToLower();
                }
            }

            var FileName = SaveFileDialog.FileName;
            // jpg and jpeg count as the same extension. For example, "scan.jpeg" with FileExt
            // "jpg" is kept as is rather than becoming "scan.jpeg.jpg".
            if (!((FileName.ToLower().EndsWith("jpeg") || FileName.ToLower().EndsWith("jpg")) &&
                (FileExt == "jpg" || FileExt == "jpeg"))) {

                // The check ignores case. "Report.PDF" with FileExt "pdf" is kept unchanged, while
                // "report" becomes "report.pdf".
                FileName = SaveFileDialog.FileName.ToLower().EndsWith("." + FileExt) ? SaveFileDialog.FileName : SaveFileDialog.FileName + "." + FileExt;
            }

            // OutputFormat is only assigned in the last branch above. For Transform and the two
            // config kinds the reported format is therefore always Jpeg.
            return new SaveDialogResult(FileName, OutputFormat.HasValue ? OutputFormat.Value : OutputFormatFlag.Jpeg, result);
        }

        /// <summary>
        /// Shows the folder dialog modally. Remembered folders are updated only on OK, and the
        /// selected path is returned in every case.
        /// </summary>
        public static FolderDialogResult ShowFolderDialog(FolderKind kind) {
            FolderBrowserDialog = FolderDialog(FolderBrowserDialog, kind);
            DialogResult result;
            if ((result = FolderBrowserDialog.ShowDialog()) == DialogResult.OK) {
                StoreFolderDialogState(FolderBrowserDialog, kind);
            }

            return new FolderDialogResult(FolderBrowserDialog.SelectedPath, result);
        }

        #region Перечисления
        /// <summary>
        /// Each member needs an entry in OpenDialogTitles and OpenDialogFilters and usually a case
        /// in both open-dialog switches. Without one, the dialog opens with the start folder and
        /// filter left by the previous call.
        /// </summary>
        public enum OpenFileKind {
            SourceDocument,
            TransformableDocument,
            BackgroundDocument,
            AllDocumentsBackground,
            StylesheetDocument,
            TransformStylesheet,
            MergeListStylesheet,
            MergeFiles,
            FormatConfigFile,
            AppConfigFile,
            Certificate,
            IccProfile,
        }

        public enum SaveFileKind {
            MergeResults,
            Format,
            FormattedOutput,
            Transform,
            FormatConfigOutput,
            AppConfigOutput,
        }

        public enum FolderKind {
            MergeFolder,
            MergeFolderRecursive,
            OutputFolder,
        }
        #endregion

        #region Классы для результатов
        /// <summary>
        /// Common base for the three result types. It carries the dialog's DialogResult, which
        /// callers check before trusting the path fields.
        /// </summary>
        public abstract class DialogResultBase {
            protected DialogResult dialogResult;
            public DialogResultBase(DialogResult dialogResult) {
                this.dialogResult = dialogResult;
            }
            public DialogResult DialogResult {
                get {
                    return dialogResult;
                }
            }
        }

        public class SaveDialogResult : DialogResultBase {
            private string fileName;
            private OutputFormatFlag format;

            public SaveDialogResult(string fileName, OutputFormatFlag format, DialogResult dialogResult)
                : base(dialogResult) {

                this.fileName = fileName;
                this.format = format;
            }

            public string FileName {
                get {
                    return fileName;
                }
            }

            /// <summary>
            /// The output format resolved from the chosen filter, or Jpeg when none was resolved.
            /// </summary>
            public OutputFormatFlag Format2 { 
                get {
                    return format;
                } 
            }
        }

        public class OpenDialogResult : DialogResultBase {
            private string fileName;
            private string[] fileNames;

            public OpenDialogResult(string fileName, string[] fileNames, DialogResult dialogResult)
                : base(dialogResult) {

                this.fileName = fileName;
                this.fileNames = fileNames;
            }

            public string FileName {
                get {
                    return fileName;
                }
            }
            /// <summary>
            /// All selected paths when the dialog allowed several files; FileName holds the first.
            /// </summary>
            public string[] FileNames {
                get {
                    return fileNames;
                }
            }
        }

        public class FolderDialogResult : DialogResultBase {
            private string selectedPath;

            public FolderDialogResult(string selectedPath, DialogResult dialogResult)
                : base(dialogResult) {

                this.selectedPath = selectedPath;
            }

            public string SelectedPath {
                get {
                    return selectedPath;
                }
            }
        }
        #endregion
    }
}
