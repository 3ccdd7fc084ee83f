/*
 * Stores and reads back each dialog's last-used file or folder and filter index, and exposes fixed
 * default locations. Each remembered value is a property over one AppSettings.Default setting. Its
 * getter reads the setting, and its setter assigns it and calls Save straight away, so every
 * assignment is written out on its own and callers need no extra step to keep it. The
 * default-location properties only forward to Resources2 or the current AppDomain and are read
 * fresh on each access. Two pairs of filter-index properties are aliases over the same setting, so
 * writing either one changes what both return.
 */
using System;
using Dalronia.Configuration2;

namespace Dalronia.Dialogs
{
    /// <summary>
    /// Where each of the shared dialogs was left: the last file or folder chosen and the last
    /// filter index per kind of dialog, kept in the user's settings (the same settings Resources2
    /// shows in the recent lists), and the default locations the dialogs start from. Open and save
    /// dialogs of one configuration kind share one filter index.
    /// </summary>
    internal static class ConfigPaths
    {
        /// <summary>
        /// Read from the current AppDomain on every access, not from the user's settings, and it
        /// cannot be changed through this class.
        /// </summary>
        public static string ExeDirectory
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        /// <summary>
        /// This and the next two properties are read-only pass-throughs to Resources2; nothing here
        /// caches or saves them.
        /// </summary>
        public static string DefaultConfigurationFileName
        {
            get { return Resources2.DefaultConfigPath; }
        }

        public static string DefaultApplicationConfigurationFileName
        {
            get { return Resources2.PreferencesPath; }
        }

        public static string DefaultIccProfileFolder
        {
            get { return Resources2.ColorProfileDirectory; }
        }


        /// <summary>
        /// Last file chosen in the main form's open-document dialog. Assigning it saves the
        /// settings at once, even when the value is unchanged.
        /// </summary>
        public static string LastSourceDocument
        {
            get { return AppSettings.Default.MainFormOpenDocumentDialogLastPath; }
            set { AppSettings.Default.MainFormOpenDocumentDialogLastPath = value; AppSettings.Default.Save(); }
        }

        /// <summary>
        /// Filter index paired with LastSourceDocument; it is kept as given, with no range check
        /// here.
        /// </summary>
        public static int SourceDocumentFilterIndex
        {
            get { return AppSettings.Default.MainFormOpenDocumentDialogLastFilterIndex; }
            set { AppSettings.Default.MainFormOpenDocumentDialogLastFilterIndex = value; AppSettings.Default.Save(); }
        }

        /// <summary>
        /// The stylesheet counterpart of the pair above, with its own path and filter-index
        /// settings.
        /// </summary>
        public static string LastStylesheetDocument
        {
            get { return AppSettings.Default.MainFormOpenStylesheetDialogLastPath; }
            set { AppSettings.Default.MainFormOpenStylesheetDialogLastPath = value; AppSettings.Default.Save(); }
        }

        public static int StylesheetDocumentFilterIndex
        {
            get { return AppSettings.Default.MainFormOpenStylesheetDialogLastFilterIndex; }
            set { AppSettings.Default.MainFormOpenStylesheetDialogLastFilterIndex = value; AppSettings.Default.Save(); }
        }

        /// <summary>
        /// Main-form background file, kept apart from LastAllDocumentsBackground, which is stored
        /// under the file merger's settings.
        /// </summary>
        public static string LastBackgroundDocument
        {
            get { return AppSettings.Default.MainFormOpenBackgroundDialogLastPath; }
            set { AppSettings.Default.MainFormOpenBackgroundDialogLastPath = value; AppSettings.Default.Save(); }
        }

        public static int BackgroundDocumentFilterIndex
        {
            get { return AppSettings.Default.MainFormOpenBackgroundDialogLastFilterIndex; }
            set { AppSettings.Default.MainFormOpenBackgroundDialogLastFilterIndex = value; AppSettings.Default.Save(); }
        }

        /// <summary>
        /// Background path and filter index stored under the file merger's settings rather than the
        /// main form's.
        /// </summary>
        public static string LastAllDocumentsBackground
        {
            get { return AppSettings.Default.FileMergerOpenBackgroundDialogLastPath; }
            set { AppSettings.Default.FileMergerOpenBackgroundDialogLastPath = value; AppSettings.Default.Save(); }
        }

        public static int AllDocumentsBackgroundFilterIndex
        {
            get { return AppSettings.Default.FileMergerOpenBackgroundDialogLastFilterIndex; }
            set { AppSettings.Default.FileMergerOpenBackgroundDialogLastFilterIndex = value; AppSettings.Default.Save(); }
        }

        /// <summary>
        /// Last file added to the merge list, with MergeFilesFilterIndex as its filter index.
        /// </summary>
        public static string LastMergeFile
        {
            get { return AppSettings.Default.FileMergerAddFilesDialogLastPath; }
            set { AppSettings.Default.FileMergerAddFilesDialogLastPath = value; AppSettings.Default.Save(); }
        }

        public static int MergeFilesFilterIndex
        {
            get { return AppSettings.Default.FileMergerAddFilesDialogLastFilterIndex; }
            set { AppSettings.Default.FileMergerAddFilesDialogLastFilterIndex = value; AppSettings.Default.Save(); }
        }

        /// <summary>
        /// Stylesheet associated in the file merger; it is stored apart from
        /// LastStylesheetDocument.
        /// </summary>
        public static string LastMergeListStylesheet
        {
            get { return AppSettings.Default.FileMergerAssociateStylesheetDialogLastPath; }
            set { AppSettings.Default.FileMergerAssociateStylesheetDialogLastPath = value; AppSettings.Default.Save(); }
        }

        public static int MergeListStylesheetFilterIndex
        {
            get { return AppSettings.Default.FileMergerAssociateStylesheetDialogLastFilterIndex; }
            set { AppSettings.Default.FileMergerAssociateStylesheetDialogLastFilterIndex = value; AppSettings.Default.Save(); }
        }

        /// <summary>
        /// This property and the next two keep a folder path only and have no filter-index partner
        /// in this class.
        /// </summary>
        public static string LastMergeFolder
        {
            get { return AppSettings.Default.FileMergerAddFoldersDialogLastPath; }
            set { AppSettings.Default.FileMergerAddFoldersDialogLastPath = value; AppSettings.Default.Save(); }
        }

        /// <summary>
        /// Stored in its own setting, so it is remembered independently of LastMergeFolder.
        /// </summary>
        public static string LastMergeFolderRecursive
        {
            get { return AppSettings.Default.FileMergerScanFoldersDialogLastPath; }
            set { AppSettings.Default.FileMergerScanFoldersDialogLastPath = value; AppSettings.Default.Save(); }
        }

        public static string LastOutputFolder
        {
            get { return AppSettings.Default.FileMergerFormatOutputFolderLastPath; }
            set { AppSettings.Default.FileMergerFormatOutputFolderLastPath = value; AppSettings.Default.Save(); }
        }

        /// <summary>
        /// Destination of the merge result, with MergeResultsFilterIndex as its filter index.
        /// </summary>
        public static string LastMergeResultsFile
        {
            get { return AppSettings.Default.FileMergerMergeDialogLastPath; }
            set { AppSettings.Default.FileMergerMergeDialogLastPath = value; AppSettings.Default.Save(); }
        }

        public static int MergeResultsFilterIndex
        {
            get { return AppSettings.Default.FileMergerMergeDialogLastFilterIndex; }
            set { AppSettings.Default.FileMergerMergeDialogLastFilterIndex = value; AppSettings.Default.Save(); }
        }

        /// <summary>
        /// The path setting here is MainFormFormatLastPath, while its index uses
        /// MainFormFormatDialogLastFilterIndex; the two names follow different patterns.
        /// </summary>
        public static string LastFormatOutputFile
        {
            get { return AppSettings.Default.MainFormFormatLastPath; }
            set { AppSettings.Default.MainFormFormatLastPath = value; AppSettings.Default.Save(); }
        }

        public static int FormatOutputFilterIndex
        {
            get { return AppSettings.Default.MainFormFormatDialogLastFilterIndex; }
            set { AppSettings.Default.MainFormFormatDialogLastFilterIndex = value; AppSettings.Default.Save(); }
        }

        /// <summary>
        /// This and the next two path and index pairs cover the main form's transform: source
        /// document, stylesheet and save destination, each under its own settings.
        /// </summary>
        public static string LastTransformableDocument
        {
            get { return AppSettings.Default.MainFormTransformOpenSourceDialogLastPath; }
            set { AppSettings.Default.MainFormTransformOpenSourceDialogLastPath = value; AppSettings.Default.Save(); }
        }

        public static int TransformableDocumentFilterIndex
        {
            get { return AppSettings.Default.MainFormTransformOpenSourceDialogLastFilterIndex; }
            set { AppSettings.Default.MainFormTransformOpenSourceDialogLastFilterIndex = value; AppSettings.Default.Save(); }
        }

        public static string LastTransformStylesheet
        {
            get { return AppSettings.Default.MainFormTransformOpenStylesheetDialogLastPath; }
            set { AppSettings.Default.MainFormTransformOpenStylesheetDialogLastPath = value; AppSettings.Default.Save(); }
        }

        public static int TransformStylesheetFilterIndex
        {
            get { return AppSettings.Default.MainFormTransformOpenStylesheetDialogLastFilterIndex; }
            set { AppSettings.Default.MainFormTransformOpenStylesheetDialogLastFilterIndex = value; AppSettings.Default.Save(); }
        }

        public static string LastTransformOutputFile
        {
            get { return AppSettings.Default.MainFormTransformSaveDestinationDialogLastPath; }
            set { AppSettings.Default.MainFormTransformSaveDestinationDialogLastPath = value; AppSettings.Default.Save(); }
        }

        public static int TransformOutputFilterIndex
        {
            get { return AppSettings.Default.MainFormTransformSaveDestinationDialogLastFilterIndex; }
            set { AppSettings.Default.MainFormTransformSaveDestinationDialogLastFilterIndex = value; AppSettings.Default.Save(); }
        }

        /// <summary>
        /// Certificate file path and filter index for the main form.
        /// </summary>
        public static string LastCertificate
        {
            get { return AppSettings.Default.MainFormOpenDigitalCertificateLastPath; }
            set { AppSettings.Default.MainFormOpenDigitalCertificateLastPath = value; AppSettings.Default.Save(); }
        }

        public static int CertificateFilterIndex
        {
            get { return AppSettings.Default.MainFormOpenDigitalCertificateLastFilterIndex; }
            set { AppSettings.Default.MainFormOpenDigitalCertificateLastFilterIndex = value; AppSettings.Default.Save(); }
        }

        /// <summary>
        /// The user's own ICC profile file; it is separate from DefaultIccProfileFolder, which
        /// comes from Resources2 and is never saved.
        /// </summary>
        public static string LastIccProfile
        {
            get { return AppSettings.Default.MainFormOpenCustomICCProfileLastPath; }
            set { AppSettings.Default.MainFormOpenCustomICCProfileLastPath = value; AppSettings.Default.Save(); }
        }

        public static int IccProfileFilterIndex
        {
            get { return AppSettings.Default.MainFormOpenCustomICCProfileLastFilterIndex; }
            set { AppSettings.Default.MainFormOpenCustomICCProfileLastFilterIndex = value; AppSettings.Default.Save(); }
        }

        /// <summary>
        /// Stored under the setting for the current formatter configuration, not under a dialog's
        /// last path, so assigning it also changes which configuration that setting names.
        /// </summary>
        public static string ConfigurationFile
        {
            get { return AppSettings.Default.MainFormCurrentFormatterConfigPath; }
            set { AppSettings.Default.MainFormCurrentFormatterConfigPath = value; AppSettings.Default.Save(); }
        }

        /// <summary>
        /// ConfigurationFilterIndex and FormatConfigFilterIndex read and write the same setting, so
        /// a value set through one is returned by the other.
        /// </summary>
        public static int ConfigurationFilterIndex
        {
            get { return AppSettings.Default.MainFormOpenFormatterConfigDialogLastFilterIndex; }
            set { AppSettings.Default.MainFormOpenFormatterConfigDialogLastFilterIndex = value; AppSettings.Default.Save(); }
        }

        /// <summary>
        /// Alias of ConfigurationFilterIndex over the same setting.
        /// </summary>
        public static int FormatConfigFilterIndex
        {
            get { return AppSettings.Default.MainFormOpenFormatterConfigDialogLastFilterIndex; }
            set { AppSettings.Default.MainFormOpenFormatterConfigDialogLastFilterIndex = value; AppSettings.Default.Save(); }
        }

        /// <summary>
        /// Current application configuration path, kept separately from the formatter configuration
        /// in ConfigurationFile.
        /// </summary>
        public static string ApplicationConfigurationFile
        {
            get { return AppSettings.Default.MainFormCurrentApplicationConfigPath; }
            set { AppSettings.Default.MainFormCurrentApplicationConfigPath = value; AppSettings.Default.Save(); }
        }

        /// <summary>
        /// Shares its setting with AppConfigFilterIndex below.
        /// </summary>
        public static int ApplicationConfigurationFilterIndex
        {
            get { return AppSettings.Default.MainFormOpenApplicationConfigDialogLastFilterIndex; }
            set { AppSettings.Default.MainFormOpenApplicationConfigDialogLastFilterIndex = value; AppSettings.Default.Save(); }
        }

        /// <summary>
        /// Alias of ApplicationConfigurationFilterIndex; each assignment still triggers its own
        /// Save.
        /// </summary>
        public static int AppConfigFilterIndex
        {
            get { return AppSettings.Default.MainFormOpenApplicationConfigDialogLastFilterIndex; }
            set { AppSettings.Default.MainFormOpenApplicationConfigDialogLastFilterIndex = value; AppSettings.Default.Save(); }
        }
    }
}
