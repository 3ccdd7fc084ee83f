/*
 * Every property reads and writes the base class indexer under a key equal to its own name.
 * ApplicationSettingsBase finds the settings by reflecting on these attributed properties. When
 * nothing is stored, the DefaultSettingValue text is converted to the property's type. Values are
 * loaded on first access and held in memory until Save writes them.
 */
namespace Dalronia.Configuration2
{
    using System.Collections.Specialized;
    using System.Configuration;

    /// <summary>
    /// The workstation's stored settings: last folders and filter indexes of its dialogs, recent
    /// file lists and window state per user, and the fixed names the application uses. One shared
    /// instance; Save writes the user-scoped values.
    /// </summary>
    internal sealed class AppSettings : ApplicationSettingsBase
    {
        /// <summary>
        /// Created once, when the type is first used. Synchronized makes the base class take a lock
        /// around its reads and writes, so the shared instance can be used from more than one
        /// thread.
        /// </summary>
        private static readonly AppSettings defaultInstance = (AppSettings)Synchronized(new AppSettings());

        /// <summary>
        /// The stored form of an empty recent list, so a first start has empty lists, not null.
        /// </summary>
        private const string EmptyList = "<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" />";

        /// <summary>
        /// Every caller shares this one instance, so a value set anywhere is seen everywhere, and
        /// Save writes all of them together.
        /// </summary>
        public static AppSettings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// A user-scoped setting is kept per user and can be changed and saved. The empty default
        /// makes a first start read an empty string rather than null.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string FileMergerAddFilesDialogLastPath
        {
            // The key must match a declared setting name exactly. An unknown key makes the base
            // indexer throw SettingsPropertyNotFoundException.
            get { return ((string)(this["FileMergerAddFilesDialogLastPath"])); }
            // Assigning through the indexer raises SettingChanging, which a handler can cancel,
            // and then PropertyChanged. The value stays in memory until Save.
            set { this["FileMergerAddFilesDialogLastPath"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string FileMergerAddFoldersDialogLastPath
        {
            get { return ((string)(this["FileMergerAddFoldersDialogLastPath"])); }
            set { this["FileMergerAddFoldersDialogLastPath"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string FileMergerAssociateStylesheetDialogLastPath
        {
            get { return ((string)(this["FileMergerAssociateStylesheetDialogLastPath"])); }
            set { this["FileMergerAssociateStylesheetDialogLastPath"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string FileMergerFormatOutputFolderLastPath
        {
            get { return ((string)(this["FileMergerFormatOutputFolderLastPath"])); }
            set { this["FileMergerFormatOutputFolderLastPath"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string FileMergerMergeDialogLastPath
        {
            get { return ((string)(this["FileMergerMergeDialogLastPath"])); }
            set { this["FileMergerMergeDialogLastPath"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string FileMergerOpenBackgroundDialogLastPath
        {
            get { return ((string)(this["FileMergerOpenBackgroundDialogLastPath"])); }
            set { this["FileMergerOpenBackgroundDialogLastPath"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string FileMergerScanFoldersDialogLastPath
        {
            get { return ((string)(this["FileMergerScanFoldersDialogLastPath"])); }
            set { this["FileMergerScanFoldersDialogLastPath"] = value; }
        }

        /// <summary>
        /// Held as plain text. Nothing here checks that the path still exists.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string MainFormCurrentApplicationConfigPath
        {
            get { return ((string)(this["MainFormCurrentApplicationConfigPath"])); }
            set { this["MainFormCurrentApplicationConfigPath"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string MainFormCurrentFormatterConfigPath
        {
            get { return ((string)(this["MainFormCurrentFormatterConfigPath"])); }
            set { this["MainFormCurrentFormatterConfigPath"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string MainFormFormatLastPath
        {
            get { return ((string)(this["MainFormFormatLastPath"])); }
            set { this["MainFormFormatLastPath"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string MainFormOpenBackgroundDialogLastPath
        {
            get { return ((string)(this["MainFormOpenBackgroundDialogLastPath"])); }
            set { this["MainFormOpenBackgroundDialogLastPath"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string MainFormOpenConfigDialogLastPath
        {
            get { return ((string)(this["MainFormOpenConfigDialogLastPath"])); }
            set { this["MainFormOpenConfigDialogLastPath"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string MainFormOpenCustomICCProfileLastPath
        {
            get { return ((string)(this["MainFormOpenCustomICCProfileLastPath"])); }
            set { this["MainFormOpenCustomICCProfileLastPath"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string MainFormOpenDigitalCertificateLastPath
        {
            get { return ((string)(this["MainFormOpenDigitalCertificateLastPath"])); }
            set { this["MainFormOpenDigitalCertificateLastPath"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string MainFormOpenDocumentDialogLastPath
        {
            get { return ((string)(this["MainFormOpenDocumentDialogLastPath"])); }
            set { this["MainFormOpenDocumentDialogLastPath"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string MainFormOpenStylesheetDialogLastPath
        {
            get { return ((string)(this["MainFormOpenStylesheetDialogLastPath"])); }
            set { this["MainFormOpenStylesheetDialogLastPath"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string MainFormTransformOpenSourceDialogLastPath
        {
            get { return ((string)(this["MainFormTransformOpenSourceDialogLastPath"])); }
            set { this["MainFormTransformOpenSourceDialogLastPath"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string MainFormTransformOpenStylesheetDialogLastPath
        {
            get { return ((string)(this["MainFormTransformOpenStylesheetDialogLastPath"])); }
            set { this["MainFormTransformOpenStylesheetDialogLastPath"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string MainFormTransformSaveDestinationDialogLastPath
        {
            get { return ((string)(this["MainFormTransformSaveDestinationDialogLastPath"])); }
            set { this["MainFormTransformSaveDestinationDialogLastPath"] = value; }
        }

        /// <summary>
        /// Free text with no check against any list of formats. It is empty until something assigns
        /// it.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string FileMergerLastOutputFormat
        {
            get { return ((string)(this["FileMergerLastOutputFormat"])); }
            set { this["FileMergerLastOutputFormat"] = value; }
        }

        /// <summary>
        /// The text "1" is converted to the integer 1 on first read. No range is enforced here, so
        /// whatever is assigned is stored and read back unchanged.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int FileMergerAddFilesDialogLastFilterIndex
        {
            // The indexer returns the value already converted to int, so the cast only unboxes it.
            get { return ((int)(this["FileMergerAddFilesDialogLastFilterIndex"])); }
            set { this["FileMergerAddFilesDialogLastFilterIndex"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int FileMergerAssociateStylesheetDialogLastFilterIndex
        {
            get { return ((int)(this["FileMergerAssociateStylesheetDialogLastFilterIndex"])); }
            set { this["FileMergerAssociateStylesheetDialogLastFilterIndex"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int FileMergerMergeDialogLastFilterIndex
        {
            get { return ((int)(this["FileMergerMergeDialogLastFilterIndex"])); }
            set { this["FileMergerMergeDialogLastFilterIndex"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int FileMergerOpenBackgroundDialogLastFilterIndex
        {
            get { return ((int)(this["FileMergerOpenBackgroundDialogLastFilterIndex"])); }
            set { this["FileMergerOpenBackgroundDialogLastFilterIndex"] = value; }
        }

        /// <summary>
        /// Same rules as the other filter indexes: default 1, and no range check.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int MainFormFormatDialogLastFilterIndex
        {
            get { return ((int)(this["MainFormFormatDialogLastFilterIndex"])); }
            set { this["MainFormFormatDialogLastFilterIndex"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int MainFormOpenApplicationConfigDialogLastFilterIndex
        {
            get { return ((int)(this["MainFormOpenApplicationConfigDialogLastFilterIndex"])); }
            set { this["MainFormOpenApplicationConfigDialogLastFilterIndex"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int MainFormOpenBackgroundDialogLastFilterIndex
        {
            get { return ((int)(this["MainFormOpenBackgroundDialogLastFilterIndex"])); }
            set { this["MainFormOpenBackgroundDialogLastFilterIndex"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int MainFormOpenCustomICCProfileLastFilterIndex
        {
            get { return ((int)(this["MainFormOpenCustomICCProfileLastFilterIndex"])); }
            set { this["MainFormOpenCustomICCProfileLastFilterIndex"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int MainFormOpenDigitalCertificateLastFilterIndex
        {
            get { return ((int)(this["MainFormOpenDigitalCertificateLastFilterIndex"])); }
            set { this["MainFormOpenDigitalCertificateLastFilterIndex"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int MainFormOpenDocumentDialogLastFilterIndex
        {
            get { return ((int)(this["MainFormOpenDocumentDialogLastFilterIndex"])); }
            set { this["MainFormOpenDocumentDialogLastFilterIndex"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int MainFormOpenFormatterConfigDialogLastFilterIndex
        {
            get { return ((int)(this["MainFormOpenFormatterConfigDialogLastFilterIndex"])); }
            set { this["MainFormOpenFormatterConfigDialogLastFilterIndex"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int MainFormOpenStylesheetDialogLastFilterIndex
        {
            get { return ((int)(this["MainFormOpenStylesheetDialogLastFilterIndex"])); }
            set { this["MainFormOpenStylesheetDialogLastFilterIndex"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int MainFormSaveApplicationConfigDialogLastFilterIndex
        {
            get { return ((int)(this["MainFormSaveApplicationConfigDialogLastFilterIndex"])); }
            set { this["MainFormSaveApplicationConfigDialogLastFilterIndex"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int MainFormSaveFormatterConfigDialogLastFilterIndex
        {
            get { return ((int)(this["MainFormSaveFormatterConfigDialogLastFilterIndex"])); }
            set { this["MainFormSaveFormatterConfigDialogLastFilterIndex"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int MainFormTransformOpenSourceDialogLastFilterIndex
        {
            get { return ((int)(this["MainFormTransformOpenSourceDialogLastFilterIndex"])); }
            set { this["MainFormTransformOpenSourceDialogLastFilterIndex"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int MainFormTransformOpenStylesheetDialogLastFilterIndex
        {
            get { return ((int)(this["MainFormTransformOpenStylesheetDialogLastFilterIndex"])); }
            set { this["MainFormTransformOpenStylesheetDialogLastFilterIndex"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int MainFormTransformSaveDestinationDialogLastFilterIndex
        {
            get { return ((int)(this["MainFormTransformSaveDestinationDialogLastFilterIndex"])); }
            set { this["MainFormTransformSaveDestinationDialogLastFilterIndex"] = value; }
        }

        /// <summary>
        /// The getter hands back the collection object the settings hold. Adding to it or removing
        /// from it changes the held value without going through the setter, so SettingChanging and
        /// PropertyChanged are not raised.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue(EmptyList)]
        public StringCollection RecentApplicationConfigs
        {
            get { return ((StringCollection)(this["RecentApplicationConfigs"])); }
            // Assigning a new collection replaces the held one and raises the change events. Null
            // is accepted as it is.
            set { this["RecentApplicationConfigs"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue(EmptyList)]
        public StringCollection RecentBackgrounds
        {
            get { return ((StringCollection)(this["RecentBackgrounds"])); }
            set { this["RecentBackgrounds"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue(EmptyList)]
        public StringCollection RecentCustomICCProfiles
        {
            get { return ((StringCollection)(this["RecentCustomICCProfiles"])); }
            set { this["RecentCustomICCProfiles"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue(EmptyList)]
        public StringCollection RecentDigitalCertificates
        {
            get { return ((StringCollection)(this["RecentDigitalCertificates"])); }
            set { this["RecentDigitalCertificates"] = value; }
        }

        /// <summary>
        /// Starts empty through the shared EmptyList default, like the other recent lists.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue(EmptyList)]
        public StringCollection RecentDocuments
        {
            get { return ((StringCollection)(this["RecentDocuments"])); }
            set { this["RecentDocuments"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue(EmptyList)]
        public StringCollection RecentFormatterConfigs
        {
            get { return ((StringCollection)(this["RecentFormatterConfigs"])); }
            set { this["RecentFormatterConfigs"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue(EmptyList)]
        public StringCollection RecentStylesheets
        {
            get { return ((StringCollection)(this["RecentStylesheets"])); }
            set { this["RecentStylesheets"] = value; }
        }

        /// <summary>
        /// Defaults to 10. Nothing in this class trims the recent lists to this count or checks
        /// that it is positive.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("10")]
        public int MaxRecentFilesCount
        {
            get { return ((int)(this["MaxRecentFilesCount"])); }
            set { this["MaxRecentFilesCount"] = value; }
        }

        /// <summary>
        /// The text "False" is converted to the boolean false on first read.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool MainFormOpenInAssociatedApplication
        {
            get { return ((bool)(this["MainFormOpenInAssociatedApplication"])); }
            set { this["MainFormOpenInAssociatedApplication"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool PDFMode
        {
            get { return ((bool)(this["PDFMode"])); }
            set { this["PDFMode"] = value; }
        }

        /// <summary>
        /// A plain flag, stored per user like the other user-scoped values.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool PanelCollapsed
        {
            get { return ((bool)(this["PanelCollapsed"])); }
            set { this["PanelCollapsed"] = value; }
        }

        /// <summary>
        /// An application-scoped setting with no setter. Save never writes it, and its value comes
        /// from the application's configuration or else this default.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("Preview")]
        public string PreviewWindowName
        {
            get { return ((string)(this["PreviewWindowName"])); }
        }

        /// <summary>
        /// Reads "SortAscending" unless the application's configuration holds a different value.
        /// The same holds for SortDescendingImageKey.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("SortAscending")]
        public string SortAscendingImageKey
        {
            get { return ((string)(this["SortAscendingImageKey"])); }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("SortDescending")]
        public string SortDescendingImageKey
        {
            get { return ((string)(this["SortDescendingImageKey"])); }
        }
    }
}
