/*
 * Shows the standard WinForms open, save and folder dialogs, each set up by a purpose value, and
 * saves chosen paths and filter indexes in SettingsHelper so the next dialog of the same purpose
 * reopens there. A static constructor fills the title, description and filter tables once. Each
 * public Show method then runs the matching Prepare method on one shared static dialog, shows it,
 * and on OK calls the matching Store method before wrapping the outcome in a result object.
 * ShowSaveDialog can also back up an existing target file, and it appends an extension derived
 * from the chosen filter. Because the dialogs are reused, each Prepare call must reset every
 * property that an earlier use may have changed.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Windows.Forms;
using Dalronia.Xml2PDF.Workstation.Properties;
using Dalronia.Xml2PDF.Workstation.Utils.ConfigManagement;
using Dalronia.Publisher;

namespace Dalronia.Xml2PDF.Workstation.Utils
{
    /// <summary>
    /// All members are static. The three dialog fields start as null, are created on first use, and
    /// keep their property values between calls, so any setting a Prepare method does not assign
    /// carries over from the previous dialog.
    /// </summary>
    static class FileDialogs
    {
        //Зарезервированные поля для диалогов
        static OpenFileDialog openFileDialog = null;
        static SaveFileDialog saveFileDialog = null;
        static FolderBrowserDialog folderBrowserDialog = null;

        /// <summary>
        /// Titles and descriptions are keyed by purpose. The Prepare methods index these tables
        /// without checking, so a purpose value with no entry throws KeyNotFoundException when its
        /// dialog is prepared.
        /// </summary>
        static Dictionary<OpenPurpose, string> openDialogTitles = new Dictionary<OpenPurpose, string>();
        static Dictionary<SavePurpose, string> saveDialogTitles = new Dictionary<SavePurpose, string>();
        static Dictionary<FolderPurpose, string> folderDialogDescriptions = new Dictionary<FolderPurpose, string>();
        /// <summary>
        /// Filter strings use the WinForms Filter format of description|pattern pairs joined by
        /// pipes; a dialog's FilterIndex counts these pairs from 1.
        /// </summary>
        static Dictionary<OpenPurpose, string> openDialogFilters = new Dictionary<OpenPurpose, string>();
        static Dictionary<SavePurpose, string> saveDialogFilters = new Dictionary<SavePurpose, string>();

        /// <summary>
        /// Runs once, before the class is first used. An exception here, for example from APEngine
        /// while the format filters are built, surfaces as TypeInitializationException, and the
        /// class stays unusable for the rest of the application domain.
        /// </summary>
        static FileDialogs()
        {
            InitializeTitles();
            InitializeFilters();
        }

        /// <summary>
        /// Инициализирует массивы, содержащие различные заголовки открываемых диалогов.
        /// </summary>
        static void InitializeTitles()
        {
            openDialogTitles[OpenPurpose.SourceDocument] = "Choose a source document";
            openDialogTitles[OpenPurpose.TransformableSource] = "Choose a transformable source document";
            openDialogTitles[OpenPurpose.SourceStylesheet] = "Choose a stylesheet document for source document";
            openDialogTitles[OpenPurpose.BackgroundDocument] = "Choose a document to appear in background";
            openDialogTitles[OpenPurpose.BackgroundForAll] = "Choose a document to appear in background of all documents being formatted";
            openDialogTitles[OpenPurpose.MergeFiles] = "Choose files to load them in the merge list";
            openDialogTitles[OpenPurpose.FormattingSettingsFile] = "Choose a configuration file that contains formatting settings";
            openDialogTitles[OpenPurpose.ApplicationSettingsFile] = "Choose a configuration file that contains application settings";
            openDialogTitles[OpenPurpose.MergeStylesheet] = "Choose a stylesheet document to associate it with selected documents in the merge list";
            openDialogTitles[OpenPurpose.TransformStylesheet] = "Choose a stylesheet document for a document being transformed";
            openDialogTitles[OpenPurpose.CertificateFile] = "Choose a digital certificate for document signing";
            openDialogTitles[OpenPurpose.IccProfileFile] = "Choose an ICC profile file";

            saveDialogTitles[SavePurpose.MergeResults] = "Set a file to store results of file merging";
            saveDialogTitles[SavePurpose.Format] = "Set a file to store formatted document";
            // Reads the Format entry, so this must stay after the line that assigns Format.
            saveDialogTitles[SavePurpose.FormattedOutput] = saveDialogTitles[SavePurpose.Format];
            saveDialogTitles[SavePurpose.FormattingConfig] = "Set a file to store formatting configuration";
            saveDialogTitles[SavePurpose.ApplicationConfig] = "Set a file to store application configuration";
            saveDialogTitles[SavePurpose.Transform] = "Set a file to store transform results";

            folderDialogDescriptions[FolderPurpose.SourceFolder] = "Choose a folder to load it's files in the merge list";
            folderDialogDescriptions[FolderPurpose.OutputFolder] = "Choose a folder to store formatted files";
            folderDialogDescriptions[FolderPurpose.FolderWithSubfolders] = "Choose a folder to load it's files and subfolders in the merge list";
        }

        /// <summary>
        /// Инициализирует массивы, содержащие различные фильтры для открывемых диалогов.
        /// </summary>
        static void InitializeFilters()
        {
            openDialogFilters[OpenPurpose.SourceDocument] = FileFilters.GetFilterFor(FileFilters.FilterKind.AllDocuments);
            openDialogFilters[OpenPurpose.TransformableSource] = FileFilters.GetFilterFor(FileFilters.FilterKind.TransformableDocuments);
            // These copies read the SourceDocument entry, which must already be assigned; moving
            // this block above the SourceDocument line throws KeyNotFoundException in the static
            // constructor.
            openDialogFilters[OpenPurpose.BackgroundDocument] = openDialogFilters[OpenPurpose.SourceDocument];
            openDialogFilters[OpenPurpose.BackgroundForAll] = openDialogFilters[OpenPurpose.SourceDocument];
            openDialogFilters[OpenPurpose.SourceStylesheet] = FileFilters.GetFilterFor(FileFilters.FilterKind.XslDocuments);
            openDialogFilters[OpenPurpose.FormattingSettingsFile] = FileFilters.GetFilterFor(FileFilters.FilterKind.FormattingConfigFile);
            openDialogFilters[OpenPurpose.ApplicationSettingsFile] = FileFilters.GetFilterFor(FileFilters.FilterKind.ApplicationConfigFile);
            openDialogFilters[OpenPurpose.MergeFiles] = openDialogFilters[OpenPurpose.SourceDocument];
            // Same ordering rule for the SourceStylesheet entry, which is assigned a few lines
            // earlier.
            openDialogFilters[OpenPurpose.MergeStylesheet] = openDialogFilters[OpenPurpose.SourceStylesheet];
            openDialogFilters[OpenPurpose.TransformStylesheet] = openDialogFilters[OpenPurpose.SourceStylesheet];
            openDialogFilters[OpenPurpose.CertificateFile] = FileFilters.GetFilterFor(FileFilters.FilterKind.DigitalCertificateFile);
            openDialogFilters[OpenPurpose.IccProfileFile] = FileFilters.GetFilterFor(FileFilters.FilterKind.IccProfileFiles);


            // This list is built from APEngine's output formats. Its entry order is what
            // FileFilters.FormatByIndex walks when ShowSaveDialog turns the chosen FilterIndex
            // back into a format.
            saveDialogFilters[SavePurpose.Format] = FileFilters.GetFilterFor(FileFilters.FilterKind.AllFormats);
            saveDialogFilters[SavePurpose.Transform] = FileFilters.GetFilterFor(FileFilters.FilterKind.TransformableDocuments);
            saveDialogFilters[SavePurpose.FormattingConfig] = FileFilters.GetFilterFor(FileFilters.FilterKind.FormattingConfigFile);
            saveDialogFilters[SavePurpose.ApplicationConfig] = FileFilters.GetFilterFor(FileFilters.FilterKind.ApplicationConfigFile);
            saveDialogFilters[SavePurpose.MergeResults] = saveDialogFilters[SavePurpose.Format];
            // FormattedOutput offers only the single PDF pattern, with no "All files" entry.
            saveDialogFilters[SavePurpose.FormattedOutput] = FileFilters.GetFilterFor(FileFilters.FilterKind.PdfFile);
        }

        /// <summary>
        /// Возвращает инициализированный диалог сохранения файла
        /// </summary>
        /// <param name="dialog">Объект SaveFileDialog или null.</param>
        /// <param name="mode">Режим работы диалога</param>
        /// <param name="filename">Имя файла</param>
        static SaveFileDialog PrepareSaveDialog(SaveFileDialog dialog, SavePurpose mode, 
            string filename)
        {
            // Callers pass the shared static field and store the returned object back into it, so
            // only the first call creates a dialog.
            if (dialog == null)
            {
                dialog = new SaveFileDialog();
            }

            dialog.Title = saveDialogTitles[mode];
            dialog.Filter = saveDialogFilters[mode];
            // Set to true on every call because ShowSaveDialog may turn it off for the current
            // call, and the dialog object is reused.
            dialog.OverwritePrompt = true;
            dialog.ValidateNames = true;
            dialog.AddExtension = true;
            dialog.SupportMultiDottedExtensions = true;
            // The configuration cases below replace this name with the current or default
            // configuration file.
            dialog.FileName = filename;

            switch (mode)
            {
                case SavePurpose.Format:
                case SavePurpose.FormattedOutput:
                    if (!string.IsNullOrEmpty(SettingsHelper.FormatLastPath))
                    {
                        dialog.InitialDirectory = SettingsHelper.OpenDocumentDialogLastPath;
                    }
                    dialog.FilterIndex = SettingsHelper.FormatDialogLastFilterIndex;
                    break;
                case SavePurpose.FormattingConfig:
                    try
                    {
                        // The FileInfo constructor throws for a null, empty or malformed path,
                        // which sends control to the fallback. The full file path is stored as
                        // InitialDirectory on purpose; the trimming after the switch reduces it to
                        // its folder.
                        FileInfo fInfo = new FileInfo(SettingsHelper.CurrentFormatterConfigPath);
                        dialog.InitialDirectory = SettingsHelper.CurrentFormatterConfigPath;
                        dialog.FileName = fInfo.Name;
                    }
                    catch
                    {
                        dialog.InitialDirectory = SettingsHelper.ConfigDirectory;
                        dialog.FileName = SettingsHelper.DefaultConfigPath;
                    }
                    // FilterIndex is 1-based and is restored from the value StoreSaveDialogState
                    // wrote after the last successful save of this kind.
                    dialog.FilterIndex = SettingsHelper.SaveFormatterConfigDialogLastFilterIndex;
                    break;
                case SavePurpose.ApplicationConfig:
                    try
                    {
                        FileInfo fInfo = new FileInfo(SettingsHelper.CurrentApplicationConfigPath);
                        dialog.InitialDirectory = SettingsHelper.CurrentApplicationConfigPath;
                        dialog.FileName = fInfo.Name;
                    }
                    catch
                    {
                        dialog.InitialDirectory = SettingsHelper.ConfigDirectory;
                        dialog.FileName = SettingsHelper.PreferencesPath;
                    }
                    dialog.FilterIndex = SettingsHelper.SaveApplicationConfigDialogLastFilterIndex;
                    break;
                case SavePurpose.Transform:
                    if (!string.IsNullOrEmpty(SettingsHelper.TransformOpenSourceDialogLastPath))
                    {
                        dialog.InitialDirectory = SettingsHelper.TransformOpenSourceDialogLastPath;
                    }
                    dialog.FilterIndex = SettingsHelper.TransformSaveDestinationDialogLastFilterIndex;
                    break;
                case SavePurpose.MergeResults:
                    if (!string.IsNullOrEmpty(SettingsHelper.FileMergerMergeDialogLastPath))
                    {
                        dialog.InitialDirectory = SettingsHelper.FileMergerMergeDialogLastPath;
                    }
                    dialog.FilterIndex = SettingsHelper.FileMergerMergeDialogLastFilterIndex;
                    break;
            }

            // Stored "last path" values are full file names, so the parent folder is taken. For
            // example, C:\Docs\report.pdf becomes C:\Docs, and the dialog opens in that folder.
            if (!string.IsNullOrEmpty(dialog.InitialDirectory))
            {
                dialog.InitialDirectory = Path.GetDirectoryName(dialog.InitialDirectory);
            }

            return dialog;
        }

        /// <summary>
        /// Возвращает инициализированный диалог открытия папки
        /// </summary>
        /// <param name="dialog">Объект FolderBrowserDialog</param>
        /// <param name="mode">Режим работы диалога</param>
        static FolderBrowserDialog PrepareFolderDialog(FolderBrowserDialog dialog,
            FileDialogs.FolderPurpose mode)
        {
            // Configures and returns the shared static folder dialog, creating it on first use.
            if (folderBrowserDialog == null)
            {
                folderBrowserDialog = new FolderBrowserDialog();
            }

            folderBrowserDialog.Description = folderDialogDescriptions[mode];

            // SelectedPath takes the stored folder as is; unlike the file dialogs, no
            // parent-folder trimming happens here. When no path is stored, SelectedPath keeps its
            // previous value.
            switch (mode)
            {
                case FolderPurpose.SourceFolder:
                    if (!string.IsNullOrEmpty(SettingsHelper.FileMergerAddFoldersDialogLastPath))
                    {
                        folderBrowserDialog.SelectedPath = SettingsHelper.FileMergerAddFoldersDialogLastPath;
                    }
                    break;
                case FolderPurpose.OutputFolder:
                    if (!string.IsNullOrEmpty(SettingsHelper.FileMergerFormatOutputFolderLastPath))
                    {
                        folderBrowserDialog.SelectedPath = SettingsHelper.FileMergerFormatOutputFolderLastPath;
                    }
                    break;
                case FolderPurpose.FolderWithSubfolders:
                    if (!string.IsNullOrEmpty(SettingsHelper.FileMergerScanFoldersDialogLastPath))
                    {
                        folderBrowserDialog.SelectedPath = SettingsHelper.FileMergerScanFoldersDialogLastPath;
                    }
                    break;
            }
            return folderBrowserDialog;
        }

        /// <summary>
        /// Возвращает инициализированный диалог открытия файла
        /// </summary>
        /// <param name="dialog">Объект OpenFileDialog или null.</param>
        /// <param name="purpose">Режим работы диалога</param>
        static OpenFileDialog PrepareOpenDialog(OpenFileDialog dialog, FileDialogs.OpenPurpose purpose)
        {
            if (dialog == null)
            {
                dialog = new OpenFileDialog();
            }

            // These flags are reassigned on every call because the dialog is shared between
            // purposes.
            dialog.AddExtension = true;
            // With CheckFileExists the dialog accepts only existing files, so an OK result always
            // names files that existed when they were chosen.
            dialog.CheckFileExists = true;
            // Reset to single selection here because the MergeFiles case turns Multiselect on, and
            // that must not leak into the next purpose.
            dialog.Multiselect = false;
            dialog.SupportMultiDottedExtensions = true;
            dialog.ValidateNames = true;
            dialog.Title = openDialogTitles[purpose];
            dialog.Filter = openDialogFilters[purpose];
            dialog.RestoreDirectory = true;
            // Clears the previous selection so the dialog does not open with the file chosen for
            // another purpose.
            dialog.FileName = string.Empty;

            switch (purpose)
            {
                case OpenPurpose.MergeFiles:
                    if (!string.IsNullOrEmpty(SettingsHelper.FileMergerAddFilesDialogLastPath))
                    {
                        dialog.InitialDirectory = SettingsHelper.FileMergerAddFilesDialogLastPath;
                    }
                    dialog.FilterIndex = SettingsHelper.FileMergerAddFilesDialogLastFilterIndex;
                    // Only the merge list accepts several files at once; the caller then reads
                    // OpenResult.FileNames.
                    dialog.Multiselect = true;
                    break;
                case OpenPurpose.MergeStylesheet:
                    if (!string.IsNullOrEmpty(SettingsHelper.FileMergerAssociateStylesheetDialogLastPath))
                    {
                        dialog.InitialDirectory = SettingsHelper.FileMergerAssociateStylesheetDialogLastPath;
                    }
                    dialog.FilterIndex = SettingsHelper.FileMergerAssociateStylesheetDialogLastFilterIndex;
                    break;
                case OpenPurpose.BackgroundDocument:
                    if (!string.IsNullOrEmpty(SettingsHelper.OpenBackgroundDialogLastPath))
                    {
                        dialog.InitialDirectory = SettingsHelper.OpenBackgroundDialogLastPath;
                    }
                    dialog.FilterIndex = SettingsHelper.OpenBackgroundDialogLastFilterIndex;
                    break;
                case OpenPurpose.BackgroundForAll:
                    if (!string.IsNullOrEmpty(SettingsHelper.FileMergerOpenBackgroundDialogLastPath))
                    {
                        dialog.InitialDirectory = SettingsHelper.FileMergerOpenBackgroundDialogLastPath;
                    }
                    dialog.FilterIndex = SettingsHelper.FileMergerOpenBackgroundDialogLastFilterIndex;
                    break;
                case OpenPurpose.SourceDocument:
                    if (!string.IsNullOrEmpty(SettingsHelper.OpenDocumentDialogLastPath))
                    {
                        dialog.InitialDirectory = SettingsHelper.OpenDocumentDialogLastPath;
                    }
                    dialog.FilterIndex = SettingsHelper.OpenDocumentDialogLastFilterIndex;
                    break;
                case OpenPurpose.FormattingSettingsFile:
                    if (!string.IsNullOrEmpty(SettingsHelper.DefaultConfigPath))
                    {
                        dialog.InitialDirectory = SettingsHelper.DefaultConfigPath;
                    }
                    dialog.FilterIndex = SettingsHelper.OpenFormatterConfigDialogLastFilterIndex;
                    break;
                case OpenPurpose.ApplicationSettingsFile:
                    if (!string.IsNullOrEmpty(SettingsHelper.PreferencesPath))
                    {
                        dialog.InitialDirectory = SettingsHelper.PreferencesPath;
                    }
                    dialog.FilterIndex = SettingsHelper.OpenApplicationConfigDialogLastFilterIndex;
                    break;
                case OpenPurpose.SourceStylesheet:
                    if (!string.IsNullOrEmpty(SettingsHelper.OpenStylesheetDialogLastPath))
                    {
                        dialog.InitialDirectory = SettingsHelper.OpenStylesheetDialogLastPath;
                    }
                    dialog.FilterIndex = SettingsHelper.OpenStylesheetDialogLastFilterIndex;
                    break;
                case OpenPurpose.TransformStylesheet:
                    if (!string.IsNullOrEmpty(SettingsHelper.TransformOpenStylesheetDialogLastPath))
                    {
                        dialog.InitialDirectory = SettingsHelper.TransformOpenStylesheetDialogLastPath;
                    }
                    dialog.FilterIndex = SettingsHelper.TransformOpenStylesheetDialogLastFilterIndex;
                    break;
                case OpenPurpose.TransformableSource:
                    if (!string.IsNullOrEmpty(SettingsHelper.TransformOpenSourceDialogLastPath))
                    {
                        dialog.InitialDirectory = SettingsHelper.TransformOpenSourceDialogLastPath;
                    }
                    dialog.FilterIndex = SettingsHelper.TransformOpenSourceDialogLastFilterIndex;
                    break;
                case OpenPurpose.CertificateFile:
                    if (!string.IsNullOrEmpty(SettingsHelper.OpenDigitalCertificateLastPath))
                    {
                        dialog.InitialDirectory = SettingsHelper.OpenDigitalCertificateLastPath;
                    }
                    dialog.FilterIndex = SettingsHelper.OpenDigitalCertificateLastFilterIndex;
                    break;
                case OpenPurpose.IccProfileFile:
                    if (!string.IsNullOrEmpty(SettingsHelper.OpenCustomIccProfileLastPath))
                    {
                        dialog.InitialDirectory = SettingsHelper.OpenCustomIccProfileLastPath;
                    }
                    else
                    {
                        // Without a remembered ICC file, the dialog starts from the application's
                        // colour-profile directory.
                        dialog.InitialDirectory = SettingsHelper.ColorProfileDirectory;
                    }
                    dialog.FilterIndex = SettingsHelper.OpenCustomIccProfileLastFilterIndex;
                    break;


            }
            // Same reduction as in PrepareSaveDialog: a stored file path such as C:\Profiles\x.icc
            // becomes C:\Profiles.
            if (!string.IsNullOrEmpty(dialog.InitialDirectory))
            {
                dialog.InitialDirectory = Path.GetDirectoryName(dialog.InitialDirectory);
            }

            return dialog;
        }

        /// <summary>
        /// Сохраняет последние значения диалога сохранения файла в конфигурации для данного режима.
        /// </summary>
        /// <param name="dialog">Объект SaveFileDialog, чьи данные сохраняем</param>
        /// <param name="mode">Режим работы диалога</param>
        static void StoreSaveDialogState(SaveFileDialog dialog, SavePurpose mode)
        {
            // Called only after an OK result. Format and Transform remember both the file name and
            // the filter index, the configuration and merge modes remember only the filter index,
            // and FormattedOutput has no case, so nothing is stored for it.
            switch (mode)
            {
                case SavePurpose.Format:
                    SettingsHelper.FormatDialogLastFilterIndex = dialog.FilterIndex;
                    SettingsHelper.FormatLastPath = dialog.FileName;
                    break;
                case SavePurpose.FormattingConfig:
                    SettingsHelper.SaveFormatterConfigDialogLastFilterIndex = dialog.FilterIndex;
                    break;
                case SavePurpose.ApplicationConfig:
                    SettingsHelper.SaveApplicationConfigDialogLastFilterIndex = dialog.FilterIndex;
                    break;
                case SavePurpose.Transform:
                    SettingsHelper.TransformSaveDestinationDialogLastFilterIndex = dialog.FilterIndex;
                    SettingsHelper.TransformSaveDestinationDialogLastPath = dialog.FileName;
                    break;
                case SavePurpose.MergeResults:
                    SettingsHelper.FileMergerMergeDialogLastFilterIndex = dialog.FilterIndex;
                    break;
            }
        }

        /// <summary>
        /// Сохраняет последние значения диалога открытия папки в конфигурации для данного режима.
        /// </summary>
        /// <param name="dialog">Объект FolderBrowserDialog, чьи данные сохраняем</param>
        /// <param name="mode">Режим работы диалога</param>
        static void StoreFolderDialogState(FolderBrowserDialog dialog, FileDialogs.FolderPurpose mode)
        {
            // This line runs for every mode before the switch. OutputFolder has no case of its
            // own, so this line is the only place its path is remembered.
            SettingsHelper.FileMergerFormatOutputFolderLastPath = dialog.SelectedPath;
            switch (mode)
            {
                case FolderPurpose.SourceFolder:
                    SettingsHelper.FileMergerAddFoldersDialogLastPath = dialog.SelectedPath;
                    break;
                case FolderPurpose.FolderWithSubfolders:
                    SettingsHelper.FileMergerScanFoldersDialogLastPath = dialog.SelectedPath;
                    break;
            }
        }

        /// <summary>
        /// Сохраняет последние значения диалога открытия файла в конфигурации для данного режима.
        /// </summary>
        /// <param name="dialog">Объект OpenFileDialog, чьи данные сохраняем</param>
        /// <param name="purpose">Режим работы диалога</param>
        static void StoreOpenDialogState(OpenFileDialog dialog, FileDialogs.OpenPurpose purpose)
        {
            switch (purpose)
            {
                case OpenPurpose.MergeFiles:
                    // With several files selected, FileName is the first of them. Its parent
                    // folder becomes the last output folder, so a later OutputFolder dialog opens
                    // beside the loaded files.
                    SettingsHelper.FileMergerFormatOutputFolderLastPath = Directory.GetParent(dialog.FileName).FullName;
                    SettingsHelper.FileMergerAddFilesDialogLastPath = dialog.FileName;
                    SettingsHelper.FileMergerAddFilesDialogLastFilterIndex = dialog.FilterIndex;
                    break;
                case OpenPurpose.MergeStylesheet:
                    SettingsHelper.FileMergerAssociateStylesheetDialogLastPath = dialog.FileName;
                    SettingsHelper.FileMergerAssociateStylesheetDialogLastFilterIndex = dialog.FilterIndex;
                    break;
                case OpenPurpose.BackgroundDocument:
                    SettingsHelper.OpenBackgroundDialogLastPath = dialog.FileName;
                    SettingsHelper.OpenBackgroundDialogLastFilterIndex = dialog.FilterIndex;
                    break;
                case OpenPurpose.BackgroundForAll:
                    SettingsHelper.FileMergerOpenBackgroundDialogLastPath = dialog.FileName;
                    SettingsHelper.FileMergerOpenBackgroundDialogLastFilterIndex = dialog.FilterIndex;
                    break;
                case OpenPurpose.SourceDocument:
                    SettingsHelper.OpenDocumentDialogLastPath = dialog.FileName;
                    SettingsHelper.OpenDocumentDialogLastFilterIndex = dialog.FilterIndex;
                    break;
                case OpenPurpose.FormattingSettingsFile:
                    // Recording the loaded file as the current formatter configuration lets a
                    // later FormattingConfig save dialog open on that same file.
                    SettingsHelper.CurrentFormatterConfigPath = dialog.FileName;
                    SettingsHelper.SaveFormatterConfigDialogLastFilterIndex = dialog.FilterIndex;
                    break;
                case OpenPurpose.ApplicationSettingsFile:
                    SettingsHelper.CurrentApplicationConfigPath = dialog.FileName;
                    SettingsHelper.SaveApplicationConfigDialogLastFilterIndex = dialog.FilterIndex;
                    break;
                case OpenPurpose.SourceStylesheet:
                    SettingsHelper.OpenStylesheetDialogLastPath = dialog.FileName;
                    SettingsHelper.OpenStylesheetDialogLastFilterIndex = dialog.FilterIndex;
                    break;
                case OpenPurpose.TransformStylesheet:
                    SettingsHelper.TransformOpenStylesheetDialogLastPath = dialog.FileName;
                    SettingsHelper.TransformOpenStylesheetDialogLastFilterIndex = dialog.FilterIndex;
                    break;
                case OpenPurpose.TransformableSource:
                    SettingsHelper.TransformOpenSourceDialogLastPath = dialog.FileName;
                    SettingsHelper.TransformOpenSourceDialogLastFilterIndex = dialog.FilterIndex;
                    break;
                case OpenPurpose.CertificateFile:
                    SettingsHelper.OpenDigitalCertificateLastPath = dialog.FileName;
                    SettingsHelper.OpenDigitalCertificateLastFilterIndex = dialog.FilterIndex;
                    break;
                case OpenPurpose.IccProfileFile:
                    SettingsHelper.OpenCustomIccProfileLastPath = dialog.FileName;
                    SettingsHelper.OpenCustomIccProfileLastFilterIndex = dialog.FilterIndex;
                    break;
            }
        }

        //API

        /// <summary>
        /// Открывает стандартный диалог открытия файла для текущей фильтрации.
        /// </summary>
        /// <param name="purpose">Текущий диалог</param>
        /// <returns>FileName and DialogResult</returns>
        public static OpenResult ShowOpenDialog(OpenPurpose purpose)
        {
            // The prepared dialog is written back to the shared field, so its state persists for
            // the next call.
            openFileDialog = PrepareOpenDialog(openFileDialog, purpose);

            DialogResult result;

            // Settings are updated only on OK; a cancelled dialog leaves every remembered path and
            // index unchanged.
            if ((result = openFileDialog.ShowDialog()) == DialogResult.OK)
            {
                StoreOpenDialogState(openFileDialog, purpose);
            }

            // FileNames is included for the multiselect MergeFiles case. On a single selection it
            // holds just the one file.
            return new OpenResult(openFileDialog.FileName, openFileDialog.FileNames, result);
        }


        /// <summary>
        /// Открывает стандартный диалог сохранения файла для форматирования.
        /// </summary>
        /// <param name="mode">Режим работы диалога</param>
        /// <param name="overwriteMode">Действие с существующим файлом</param>
        /// <returns>FileName and DialogResult</returns>
        public static SaveResult ShowSaveDialog(SavePurpose mode,
            OverwriteMode overwriteMode)
        {
            // Starts with no suggested file name.
            return ShowSaveDialog(mode, string.Empty, overwriteMode);
        }


        /// <summary>
        /// Открывает стандартный диалог сохранения файла для форматирования.
        /// </summary>
        /// <param name="mode">Режим работы диалога</param>
        /// <param name="filename">Имя файла</param>
        /// <param name="overwriteMode">Действие с существующим файлом</param>
        /// <returns>FileName and DialogResult</returns>
        public static SaveResult ShowSaveDialog(SavePurpose mode, string filename,
            OverwriteMode overwriteMode)
        {
            DialogResult result;
            // Stays null for Transform and the two configuration modes, and SaveResult then
            // reports default(OutputFormat).
            Dalronia.Publisher.OutputFormat? outputType = null;
            Dalronia.Publisher.LegacyFormat? targetFormat = null;
            string ext = string.Empty;

            saveFileDialog = PrepareSaveDialog(saveFileDialog, mode, filename);

            // Must follow PrepareSaveDialog, which always sets OverwritePrompt back to true. For
            // the backup modes the prompt is suppressed because the old file is copied instead.
            if (overwriteMode != OverwriteMode.OverwriteWithPrompt)
            {
                saveFileDialog.OverwritePrompt = false;
            }

            if ((result = saveFileDialog.ShowDialog()) == DialogResult.OK)
            {
                // A backup is made only when the chosen file already exists and the caller asked
                // for one of the two backup modes.
                if (File.Exists(saveFileDialog.FileName))
                {
                    if (overwriteMode == OverwriteMode.BackupOldFile || overwriteMode ==
                        OverwriteMode.BackupAndDateOldFile)
                    {
                        try
                        {
                            // For report.pdf, BackupOldFile gives report.pdf.bak, and
                            // BackupAndDateOldFile gives report.pdf.yyyyMMdd-HHmmss.bak, using the
                            // current local time.
                            string extPostfix = overwriteMode == OverwriteMode.BackupOldFile ?
                                ".bak" : "." + string.Format("{0:yyyy}{0:MM}{0:dd}-{0:HH}{0:mm}{0:ss}",
                                DateTime.Now) + ".bak";

                            // An existing backup of the same name is replaced. If the copy fails,
                            // the result becomes Cancel so the file is not overwritten unbacked.
                            File.Copy(saveFileDialog.FileName, saveFileDialog.FileName + extPostfix, true);
                        }
                        catch 
                        {
                            result = DialogResult.Cancel;
                        }
                    }
                }

                // Runs even when a failed backup has turned the result into Cancel, so the chosen
                // path and filter index are still remembered in that case.
                StoreSaveDialogState(saveFileDialog, mode);
            }

            // The extension is worked out whatever the dialog result was, from the dialog's
            // current FileName and FilterIndex, so callers must check DialogResult before using
            // the name.
            if (mode == SavePurpose.Transform)
            {
                // FilterIndex 1 is the "All Documents" entry, which FormatByIndexExcludingAll
                // never matches because it starts counting at 2. It returns null, and the
                // extension becomes "fo".
                targetFormat = FileFilters.FormatByIndexExcludingAll(saveFileDialog.FilterIndex);
                ext = targetFormat ==null ?"fo": FileFilters.GetFormatExtension((Dalronia.Publisher.LegacyFormat)  targetFormat).ToLower();
            }
            else if (mode == SavePurpose.FormattingConfig)
            {
                // Matches the *.conf pattern offered by the FormattingConfigFile filter.
                ext = "conf";
            }
            else if (mode == SavePurpose.ApplicationConfig)
            {
                // Matches the *.appconf pattern offered by the ApplicationConfigFile filter.
                ext = "appconf";
            }
            else
            {
                // In PDF mode, or for FormattedOutput, the output is always PDF, whatever filter
                // was picked. Otherwise an index outside the list gives null and leaves ext empty.
                outputType = (SettingsHelper.PDFMode || mode == SavePurpose.FormattedOutput) ? Dalronia.Publisher.OutputFormat.PDF : FileFilters.FormatByIndex(saveFileDialog.FilterIndex);
                if (outputType != null)
                {
                    ext = FileFilters.GetFormatExtension((Dalronia.Publisher.OutputFormat)outputType).ToLower();
                }
            }

            string fileName = saveFileDialog.FileName;
            // Treats jpg and jpeg as the same extension, so pic.jpeg with ext "jpg" is kept as is.
            // Otherwise the extension is appended unless the name already ends with it, compared
            // without regard to case: out with "pdf" gives out.pdf, and OUT.PDF is kept unchanged.
            if (((fileName.ToLower().EndsWith("jpeg") || fileName.ToLower().EndsWith("jpg")) && (ext == "jpg" || ext == "jpeg")) == false)
                fileName = saveFileDialog.FileName.ToLower().EndsWith("."+ext) ? saveFileDialog.FileName : saveFileDialog.FileName + "." + ext;

            // The returned name always carries the extension, and the format falls back to
            // default(OutputFormat) when none was resolved.
            return new SaveResult(fileName, 
                outputType == null ? default(Dalronia.Publisher.OutputFormat) : (Dalronia.Publisher.OutputFormat) outputType,
                result);
        }

        /// <summary>
        /// Common base for the three result types, carrying the DialogResult that callers check
        /// before using any path.
        /// </summary>
        public abstract class DialogOutcome
        {
            protected DialogResult dialogResult;

            public DialogOutcome(DialogResult dialogResult)
            {
                this.dialogResult = dialogResult;
            }
            public DialogResult DialogResult { get { return dialogResult; } }

        }

        /// <summary>
        /// FileName has already been given the extension chosen in ShowSaveDialog, and FileFormat
        /// is meaningful only in the modes that resolve an output format.
        /// </summary>
        public class SaveResult : DialogOutcome
        {
            private string fileName;
            private OutputFormat format;

            public SaveResult(string fileName, OutputFormat format, DialogResult dialogResult)
                : base(dialogResult)
            {
                this.fileName = fileName;
                this.format = format;
            }
            public string FileName { get { return fileName; } }
            public OutputFormat FileFormat { get { return format; } }
        }

        /// <summary>
        /// FileName is the single selection and FileNames holds every selected file, as read from
        /// the shared dialog after it closes.
        /// </summary>
        public class OpenResult : DialogOutcome
        {
            private string fileName;
            private string[] fileNames;

            public OpenResult(string fileName, string[] fileNames, DialogResult dialogResult)
                : base(dialogResult)
            {
                this.fileName = fileName;
                this.fileNames = fileNames;
            }
            public string FileName { get { return fileName; } }
            public string[] FileNames { get { return fileNames; } }

        }

        /// <summary>
        /// Возвращает путь к выбранной папке.
        /// </summary>
        /// <param name="mode">Текущий диалог</param>
        /// <returns>FolderName and DialogResult</returns>
        public static FolderResult ShowFolderDialog(FolderPurpose mode)
        {
            // Follows the same prepare, show, and store-on-OK sequence as ShowOpenDialog, using
            // the shared folder dialog.
            folderBrowserDialog = PrepareFolderDialog(folderBrowserDialog, mode);

            DialogResult result;
            if ((result = folderBrowserDialog.ShowDialog()) == DialogResult.OK)
            {
                StoreFolderDialogState(folderBrowserDialog, mode);
            }

            // SelectedPath is read from the dialog whatever the result was, so callers must check
            // DialogResult first.
            return new FolderResult(folderBrowserDialog.SelectedPath, result);
        }

        /// <summary>
        /// Carries the folder path from the dialog together with its result.
        /// </summary>
        public class FolderResult : DialogOutcome
        {
            string selectedPath;

            public FolderResult(string selectedPath, DialogResult dialogResult)
                : base(dialogResult)
            {
                this.selectedPath = selectedPath;
            }
            public string SelectedPath { get { return selectedPath; } }

        }



        /// <summary>
        /// Режимы работы (фильтрации) ассоциированного с модулем диалога открытия файла.
        /// </summary>
        public enum OpenPurpose
        {
            /// <summary>
            /// Every value needs entries in both openDialogTitles and openDialogFilters, and
            /// usually a case in PrepareOpenDialog and StoreOpenDialogState. A missing table entry
            /// throws when the dialog is prepared.
            /// </summary>
            SourceDocument,
            TransformableSource,
            BackgroundDocument,
            BackgroundForAll,
            SourceStylesheet,
            TransformStylesheet,
            MergeStylesheet,
            MergeFiles,
            FormattingSettingsFile,
            ApplicationSettingsFile,
            CertificateFile,
            IccProfileFile,
        }

        /// <summary>
        /// Режимы работы (фильтрации) ассоциированного с модулем диалога сохранения файла
        /// </summary>
        public enum SavePurpose
        {
            /// <summary>
            /// Every value needs entries in saveDialogTitles and saveDialogFilters, and
            /// ShowSaveDialog derives its extension rule from the value.
            /// </summary>
            MergeResults,
            Format,
            FormattedOutput,
            Transform,
            FormattingConfig,
            ApplicationConfig
        }

        /// <summary>
        /// Режимы работы (фильтрации) ассоциированного с модулем диалога открытия папки
        /// </summary>
        public enum FolderPurpose
        {
            /// <summary>
            /// Every value needs an entry in folderDialogDescriptions.
            /// </summary>
            SourceFolder,
            FolderWithSubfolders,
            OutputFolder
        }

    }
}
