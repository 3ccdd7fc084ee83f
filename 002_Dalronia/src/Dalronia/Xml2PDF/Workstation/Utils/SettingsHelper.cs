using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.IO;

using Dalronia.Xml2PDF.Workstation.Controls;
using Dalronia.Xml2PDF.Workstation.Utils;

namespace Dalronia.Xml2PDF.Workstation.Utils
{
    /// <summary>
    /// Application data.
    /// </summary>
    internal static class SettingsHelper
    {
        /// <summary>
        /// All recently used lists.
        /// </summary>
        public enum RecentListKind
        {
            /// <summary>
            /// Recently loaded documents.
            /// </summary>
            Document,

            /// <summary>
            /// Recently loaded stylesheets.
            /// </summary>
            Stylesheet,

            /// <summary>
            /// Recently loaded background images.
            /// </summary>
            Background,

            /// <summary>
            /// Recently used configs of Formatter.
            /// </summary>
            FormatterConfig,

            /// <summary>
            /// Recently used configs of Application.
            /// </summary>
            ApplicationConfig,

            /// <summary>
            /// Digital certificates.
            /// </summary>
            DigitalCertificate,

            /// <summary>
            /// Custom ICC-Profiles.
            /// </summary>
            CustomIccProfile
        }

        /// <summary>
        /// Gets a list of all recently used lists.
        /// </summary>
        /// <param name="listType">Type of recently used list.</param>
        /// <returns>A list of all recently used lists.</returns>
        private static StringCollection GetRecentlyUsedList(RecentListKind listType)
        {
            // Creates and stores an empty collection for any kind whose stored list is still null,
            // so callers can always enumerate and add. An enum value outside these cases gets
            // null, and every caller would then throw.
            switch (listType)
            {
                case RecentListKind.Background:
                    if (Properties.AppSettings.Default.RecentBackgrounds == null)
                    {
                        Properties.AppSettings.Default.RecentBackgrounds = new StringCollection();
                    }

                    return Properties.AppSettings.Default.RecentBackgrounds;
                case RecentListKind.Document:
                    if (Properties.AppSettings.Default.RecentDocuments == null)
                    {
                        Properties.AppSettings.Default.RecentDocuments = new StringCollection();
                    }

                    return Properties.AppSettings.Default.RecentDocuments;
                case RecentListKind.Stylesheet:
                    if (Properties.AppSettings.Default.RecentStylesheets == null)
                    {
                        Properties.AppSettings.Default.RecentStylesheets = new StringCollection();
                    }

                    return Properties.AppSettings.Default.RecentStylesheets;
                case RecentListKind.FormatterConfig:
                    if (Properties.AppSettings.Default.RecentFormatterConfigs == null)
                    {
                        Properties.AppSettings.Default.RecentFormatterConfigs = new StringCollection();
                    }

                    return Properties.AppSettings.Default.RecentFormatterConfigs;
                case RecentListKind.ApplicationConfig:
                    if (Properties.AppSettings.Default.RecentApplicationConfigs == null)
                    {
                        Properties.AppSettings.Default.RecentApplicationConfigs = new StringCollection();
                    }

                    return Properties.AppSettings.Default.RecentApplicationConfigs;
                case RecentListKind.DigitalCertificate:
                    if (Properties.AppSettings.Default.RecentDigitalCertificates == null)
                    {
                        Properties.AppSettings.Default.RecentDigitalCertificates = new StringCollection();
                    }

                    return Properties.AppSettings.Default.RecentDigitalCertificates;
                case RecentListKind.CustomIccProfile:
                    if (Properties.AppSettings.Default.RecentCustomICCProfiles == null)
                    {
                        Properties.AppSettings.Default.RecentCustomICCProfiles = new StringCollection();
                    }

                    return Properties.AppSettings.Default.RecentCustomICCProfiles;
            }

            // Reached only for a value outside the enum; ValidateList, AddRecentItem and the fill
            // methods dereference the result without a check.
            return null;
        }

        /// <summary>
        /// Dictionary of pairs "Filename - Full path and filename".
        /// </summary>
        private static Dictionary<string, string> m_htFilenameToPath;

        /// <summary>
        /// SettingsHelper static constructor.
        /// </summary>
        static SettingsHelper()
        {
            // The map must exist before anything calls ToDisplayName. Validation then runs once
            // per process on first use of the class, so settings are read and saved as a side
            // effect of touching any member.
            m_htFilenameToPath = new Dictionary<string, string>();
            ValidateRecentlyUsedLists();
        }

        /// <summary>
        /// Validates all recently used lists.
        /// </summary>
        private static void ValidateRecentlyUsedLists()
        {
            // DigitalCertificate is not validated here, so missing certificate files stay in that
            // list until it is shown through FillRecentItems or FillRecentMenu.
            ValidateList(RecentListKind.Document);
            ValidateList(RecentListKind.Stylesheet);
            ValidateList(RecentListKind.Background);
            ValidateList(RecentListKind.FormatterConfig);
            ValidateList(RecentListKind.ApplicationConfig);
            ValidateList(RecentListKind.CustomIccProfile);
        }

        /// <summary>
        /// Validates recently used list.
        /// </summary>
        /// <param name="listType">Type of recently used list.</param>
        private static void ValidateList(RecentListKind listType)
        {
            // Removals are gathered first and applied after the loop, because removing from a
            // StringCollection while enumerating it throws.
            List<string> invalidEntries = new List<string>();
            StringCollection collection = GetRecentlyUsedList(listType);

            foreach (string path in collection)
            {
                try
                {
                    // A string that is not an absolute URI throws here and is dropped by the
                    // catch. Relative paths and empty strings are therefore removed as well.
                    Uri uri = new Uri(path);

                    // Only entries that are local file URIs and are missing from disk are removed;
                    // non-file URIs are kept even though File.Exists is false for them.
                    if (!File.Exists(path) && uri.IsFile)
                    {
                        invalidEntries.Add(path);
                    }
                }
                catch (Exception)
                {
                    invalidEntries.Add(path);
                }
            }

            foreach (string invalidEntry in invalidEntries)
            {
                // Remove drops the first match, so if a path appears twice only one copy goes per
                // listed entry. The list holds it once per occurrence, so all copies go.
                collection.Remove(invalidEntry);
            }

            // Save all the changes immediately.
            Properties.AppSettings.Default.Save();
        }

        /// <summary>
        /// Gets user friendly representation of file.
        /// </summary>
        /// <param name="path">Full path to a file.</param>
        /// <returns>Filename and directory of the specified file.</returns>
        public static string ToDisplayName(string path)
        {
            // Null or empty input gives an empty string and adds nothing to the map.
            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }

            // A missing file is shown as its raw path and is not added to the map, so
            // GetPathFromDisplayName returns empty for it.
            if (!File.Exists(path))
            {
                return path;
            }

            FileInfo fileInfo = new FileInfo(path);
            // Display text is "name (folder)". For example, C:\Docs\a.xml gives "a.xml (C:\Docs)".
            // Because the folder is part of the key, files with the same name in different folders
            // keep separate keys.
            string displayedName = fileInfo.Name + " (" + fileInfo.DirectoryName + ")";
            // Later calls overwrite the key, and entries are never removed, so the map grows for
            // the life of the process.
            m_htFilenameToPath[displayedName] = path;

            return displayedName;
        }

        /// <summary>
        /// Gets full path to a file.
        /// </summary>
        /// <param name="filenameDiplayed">Filename + Directory of the specified file.</param>
        /// <returns>Full path to a file.</returns>
        public static string GetPathFromDisplayName(string filenameDiplayed)
        {
            // Unknown display names give an empty string, not null.
            return m_htFilenameToPath.ContainsKey(filenameDiplayed) ?
                m_htFilenameToPath[filenameDiplayed] : string.Empty;
        }

        /// <summary>
        /// Adds the specified path to the recently used list.
        /// </summary>
        /// <param name="listType">Type of recently used list.</param>
        /// <param name="path">Full path we store to list.</param>
        public static void AddRecentItem(SettingsHelper.RecentListKind listType, string path)
        {
            // The list is kept oldest first and newest last. A repeated path moves to the end, so
            // it never appears twice.
            StringCollection list = GetRecentlyUsedList(listType);

            // Remove the same file from list.
            if (list.Contains(path))
            {
                list.Remove(path);
            }

            // Add the file to the end of the list.
            list.Add(path);

            // The oldest entries are trimmed from the front. With a maximum of 5 and 6 entries,
            // index 0 is dropped. A maximum of 0 empties the list, including the path just added.
            while (list.Count > Properties.AppSettings.Default.MaxRecentFilesCount)
            {
                // Remove the first file.
                list.RemoveAt(0);
            }

            // Save changes to disk
            Properties.AppSettings.Default.Save();
        }

        /// <summary>
        /// Fills the supplied drop down box.
        /// </summary>
        /// <param name="listType">Type of recently used list.</param>
        /// <param name="combobox">Combobox.</param>
        public static void FillRecentItems(SettingsHelper.RecentListKind listType, PathComboBox combobox)
        {
            // Validating first stops files deleted since startup from being offered.
            ValidateList(listType);
            StringCollection list = GetRecentlyUsedList(listType);
            combobox.Items.Clear();

            foreach (string item in list)
            {
                // Inserting each item at index 0 reverses the stored order, so the newest path
                // appears at the top.
                combobox.Items.Insert(0, item);
            }

            #region Default configs
            // Config lists also offer the built-in default file at the very top, whether or not it
            // exists.
            if (listType == RecentListKind.FormatterConfig || listType == RecentListKind.ApplicationConfig)
            {
                var defaultConfig = (listType == RecentListKind.FormatterConfig ? 
                    DefaultConfigPath : PreferencesPath);

                var defaultUserConfig = (listType == RecentListKind.FormatterConfig ?
                    CurrentFormatterConfigPath : CurrentApplicationConfigPath);

                combobox.Items.Insert(0, defaultConfig);                    // Default
                // The current user config is preselected only if it is set and exists on disk.
                // Otherwise the default path is chosen.
                combobox.State.RememberedItem = string.IsNullOrEmpty(defaultUserConfig) || 
                    !File.Exists(defaultUserConfig) ? defaultConfig : defaultUserConfig;
            }
            #endregion
        }

        /// <summary>
        /// Fills the given menu item.
        /// </summary>
        /// <param name="listType">Type of recently used list.</param>
        /// <param name="item">Menu item.</param>
        public static void FillRecentMenu(SettingsHelper.RecentListKind listType, ToolStripMenuItem item)
        {
            ValidateList(listType);
            item.DropDownItems.Clear();
            item.Enabled = true;
            StringCollection list = GetRecentlyUsedList(listType);
            ToolStripMenuItem toolStripItem = new ToolStripMenuItem();

            // Walks backwards so the menu shows the newest entry first.
            for (int i = list.Count - 1; i > -1; i--)
            {
                // This can throw for an entry that is not an absolute URI. ValidateList has just
                // removed such entries, so the only one that could reach here would be a
                // duplicate.
                Uri uri = new Uri(list[i]);

                if (uri.IsFile)
                {
                    // The last URI segment is the file name, which becomes the menu text. The full
                    // path is shown in the tooltip.
                    toolStripItem = new ToolStripMenuItem(uri.Segments[uri.Segments.Length - 1]);
                    toolStripItem.Image = (Dalronia.Arabic.Controls.ShellIcons.GetFileIcon(list[i],
                        Dalronia.Arabic.Controls.ShellIcons.ShellIconType.Small) as System.Drawing.Icon).ToBitmap();
                    // AbsolutePath is in URI form, so spaces and other special characters appear
                    // escaped.
                    toolStripItem.ToolTipText = uri.AbsolutePath;
                }
                else
                {
                    toolStripItem = new ToolStripMenuItem(uri.LocalPath);
                }

                item.DropDownItems.Add(toolStripItem);
            }

            // An empty list disables the parent menu item and adds a disabled placeholder entry.
            if (item.DropDownItems.Count == 0)
            {
                toolStripItem = new ToolStripMenuItem("No items to show");
                toolStripItem.Enabled = false;
                item.Enabled = false;

                item.DropDownItems.Add(toolStripItem);
            }
        }

        #region Last Selected Path
        /// <summary>
        /// Path to last selected custom ICC profile.
        /// </summary>
        public static string OpenCustomIccProfileLastPath
        {
            // Every setter in these regions saves all settings to disk at once, so each assignment
            // costs a file write.
            get { return Properties.AppSettings.Default.MainFormOpenCustomICCProfileLastPath; }
            set
            {
                Properties.AppSettings.Default.MainFormOpenCustomICCProfileLastPath = value;
                Properties.AppSettings.Default.Save();
            }
        }

        /// <summary>
        /// Path to last selected digital certificate.
        /// </summary>
        public static string OpenDigitalCertificateLastPath
        {
            get { return Properties.AppSettings.Default.MainFormOpenDigitalCertificateLastPath; }
            set
             {
                Properties.AppSettings.Default.MainFormOpenDigitalCertificateLastPath = value;
                Properties.AppSettings.Default.Save();
            }
        }

        public static string OpenConfigDialogLastPath
        {
            get { return Properties.AppSettings.Default.MainFormOpenConfigDialogLastPath; }
            set
            {
                Properties.AppSettings.Default.MainFormOpenConfigDialogLastPath = value;
                Properties.AppSettings.Default.Save();
            }
        }

        public static string OpenDocumentDialogLastPath
        {
            get { return Properties.AppSettings.Default.MainFormOpenDocumentDialogLastPath; }
            set
            {
                Properties.AppSettings.Default.MainFormOpenDocumentDialogLastPath = value;
                Properties.AppSettings.Default.Save();
            }
        }

        public static string OpenStylesheetDialogLastPath
        {
            get { return Properties.AppSettings.Default.MainFormOpenStylesheetDialogLastPath; }
            set
            {
                Properties.AppSettings.Default.MainFormOpenStylesheetDialogLastPath = value;
                Properties.AppSettings.Default.Save();
            }
        }

        public static string OpenBackgroundDialogLastPath
        {
            get { return Properties.AppSettings.Default.MainFormOpenBackgroundDialogLastPath; }
            set
            {
                Properties.AppSettings.Default.MainFormOpenBackgroundDialogLastPath = value;
                Properties.AppSettings.Default.Save();
            }
        }

        /// <summary>
        /// Path to last selected folder to format.
        /// </summary>
        public static string FormatLastPath
        {
            get { return Properties.AppSettings.Default.MainFormFormatLastPath; }
            set
            {
                Properties.AppSettings.Default.MainFormFormatLastPath = value;
                Properties.AppSettings.Default.Save();
            }
        }

        /// <summary>
        /// Path to last selected add files dialog.
        /// </summary>
        public static string FileMergerAddFilesDialogLastPath
        {
            get { return Properties.AppSettings.Default.FileMergerAddFilesDialogLastPath; }
            set
            {
                Properties.AppSettings.Default.FileMergerAddFilesDialogLastPath = value;
                Properties.AppSettings.Default.Save();
            }
        }

        /// <summary>
        /// Path to last selected associate stylesheet dialog.
        /// </summary>
        public static string FileMergerAssociateStylesheetDialogLastPath
        {
            get { return Properties.AppSettings.Default.FileMergerAssociateStylesheetDialogLastPath; }
            set
            {
                Properties.AppSettings.Default.FileMergerAssociateStylesheetDialogLastPath = value;
                Properties.AppSettings.Default.Save();
            }
        }

        /// <summary>
        /// Path to last selected merge folder dialog.
        /// </summary>
        public static string FileMergerMergeDialogLastPath
        {
            get { return Properties.AppSettings.Default.FileMergerMergeDialogLastPath; }
            set
            {
                Properties.AppSettings.Default.FileMergerMergeDialogLastPath = value;
                Properties.AppSettings.Default.Save();
            }
        }

        /// <summary>
        /// Path to last selected add folders to format.
        /// </summary>
        public static string FileMergerAddFoldersDialogLastPath
        {
            get { return Properties.AppSettings.Default.FileMergerAddFoldersDialogLastPath; }
            set
            {
                Properties.AppSettings.Default.FileMergerAddFoldersDialogLastPath = value;
                Properties.AppSettings.Default.Save();
            }
        }

        /// <summary>
        /// Path to last selected scanning folders to format.
        /// </summary>
        public static string FileMergerScanFoldersDialogLastPath
        {
            get { return Properties.AppSettings.Default.FileMergerScanFoldersDialogLastPath; }
            set
            {
                Properties.AppSettings.Default.FileMergerScanFoldersDialogLastPath = value;
                Properties.AppSettings.Default.Save();
            }
        }

        public static string FileMergerOpenBackgroundDialogLastPath
        {
            get { return Properties.AppSettings.Default.FileMergerOpenBackgroundDialogLastPath; }
            set
            {
                Properties.AppSettings.Default.FileMergerOpenBackgroundDialogLastPath = value;
                Properties.AppSettings.Default.Save();
            }
        }

        /// <summary>
        /// Path to last selected document to transform.
        /// </summary>
        public static string TransformOpenSourceDialogLastPath
        {
            get { return Properties.AppSettings.Default.MainFormTransformOpenSourceDialogLastPath; }
            set 
            { 
                Properties.AppSettings.Default.MainFormTransformOpenSourceDialogLastPath = value;
                Properties.AppSettings.Default.Save();
            }
        }

        /// <summary>
        /// Path to last selected destination to save transform results.
        /// </summary>
        public static string TransformSaveDestinationDialogLastPath
        {
            get { return Properties.AppSettings.Default.MainFormTransformSaveDestinationDialogLastPath; }
            set 
            { 
                Properties.AppSettings.Default.MainFormTransformSaveDestinationDialogLastPath = value;
                Properties.AppSettings.Default.Save();
            }
        }

        /// <summary>
        /// Path to last selected stylesheet to transform.
        /// </summary>
        public static string TransformOpenStylesheetDialogLastPath
        {
            get { return Properties.AppSettings.Default.MainFormTransformOpenStylesheetDialogLastPath; }
            set
            {
                Properties.AppSettings.Default.MainFormTransformOpenStylesheetDialogLastPath = value;
                Properties.AppSettings.Default.Save();
            }
        }

        /// <summary>
        /// Path to last selected destination to save the resulting document.
        /// </summary>
        public static string FileMergerFormatOutputFolderLastPath
        {
            get 
            { 
                return Properties.AppSettings.Default.FileMergerFormatOutputFolderLastPath; 
            }
            set 
            { 
                Properties.AppSettings.Default.FileMergerFormatOutputFolderLastPath = value;
                Properties.AppSettings.Default.Save();
            }
        }

        public static string CurrentFormatterConfigPath
        {
            get
            {
                return Properties.AppSettings.Default.MainFormCurrentFormatterConfigPath;
            }
            set
            {
                Properties.AppSettings.Default.MainFormCurrentFormatterConfigPath = value;
                Properties.AppSettings.Default.Save();
            }
        }

        public static string CurrentApplicationConfigPath
        {
            get
            {
                return Properties.AppSettings.Default.MainFormCurrentApplicationConfigPath;
            }
            set
            {
                Properties.AppSettings.Default.MainFormCurrentApplicationConfigPath = value;
                Properties.AppSettings.Default.Save();
            }
        }
        #endregion
        #region Last Selected Filter Indices
        /// <summary>
        /// Index of last selected filter for opening digital certificates.
        /// </summary>
        public static int OpenDigitalCertificateLastFilterIndex
        {
            get 
            { 
                return Properties.AppSettings.Default.MainFormOpenDigitalCertificateLastFilterIndex; 
            }
            set 
            {
                Properties.AppSettings.Default.MainFormOpenDigitalCertificateLastFilterIndex = value;
                Properties.AppSettings.Default.Save();
            }
        }

        /// <summary>
        /// Index of last selected filter when click button to set Formatter Config.
        /// </summary>
        public static int OpenFormatterConfigDialogLastFilterIndex
        {
            get
            {
                return Properties.AppSettings.Default.MainFormOpenFormatterConfigDialogLastFilterIndex;
            }
            set
            {
                Properties.AppSettings.Default.MainFormOpenFormatterConfigDialogLastFilterIndex = value;
                Properties.AppSettings.Default.Save();
            }
        }

        /// <summary>
        /// Index of last selected filter when click button to set Application Config.
        /// </summary>
        public static int OpenApplicationConfigDialogLastFilterIndex
        {
            get
            {
                return Properties.AppSettings.Default.MainFormOpenApplicationConfigDialogLastFilterIndex;
            }
            set
            {
                Properties.AppSettings.Default.MainFormOpenApplicationConfigDialogLastFilterIndex = value;
                Properties.AppSettings.Default.Save();
            }
        }

        /// <summary>
        /// Index of last selected filter when click button to save Formatter Config.
        /// </summary>
        public static int SaveFormatterConfigDialogLastFilterIndex
        {
            get
            {
                return Properties.AppSettings.Default.MainFormSaveFormatterConfigDialogLastFilterIndex;
            }
            set
            {
                Properties.AppSettings.Default.MainFormSaveFormatterConfigDialogLastFilterIndex = value;
                Properties.AppSettings.Default.Save();
            }
        }

        /// <summary>
        /// Index of last selected filter when click button to save Application Config.
        /// </summary>
        public static int SaveApplicationConfigDialogLastFilterIndex
        {
            get
            {
                return Properties.AppSettings.Default.MainFormSaveApplicationConfigDialogLastFilterIndex;
            }
            set
            {
                Properties.AppSettings.Default.MainFormSaveApplicationConfigDialogLastFilterIndex = value;
                Properties.AppSettings.Default.Save();
            }
        }

        /// <summary>
        /// Index of last selected extension to format,
        /// </summary>
        public static int FormatDialogLastFilterIndex
        {
            get { return Properties.AppSettings.Default.MainFormFormatDialogLastFilterIndex; }
            set
            {
                Properties.AppSettings.Default.MainFormFormatDialogLastFilterIndex = value;
                Properties.AppSettings.Default.Save();
            }
        }

        /// <summary>
        /// Index of last selected destination to save transform results.
        /// </summary>
        public static int TransformSaveDestinationDialogLastFilterIndex
        {
            get { return Properties.AppSettings.Default.MainFormTransformSaveDestinationDialogLastFilterIndex; }
            set
            {
                Properties.AppSettings.Default.MainFormTransformSaveDestinationDialogLastFilterIndex = value;
                Properties.AppSettings.Default.Save();
            }
        }

        /// <summary>
        /// Index of last selected extension of the document to transform.
        /// </summary>
        public static int TransformOpenSourceDialogLastFilterIndex
        {
            get { return Properties.AppSettings.Default.MainFormTransformOpenSourceDialogLastFilterIndex; }
            set
            {
                Properties.AppSettings.Default.MainFormTransformOpenSourceDialogLastFilterIndex = value;
                Properties.AppSettings.Default.Save();
            }
        }

        /// <summary>
        /// Index of last selected extension of the stylesheet to transform.
        /// </summary>
        public static int TransformOpenStylesheetDialogLastFilterIndex
        {
            get
            {
                return Properties.AppSettings.Default.MainFormTransformOpenStylesheetDialogLastFilterIndex;
            }
            set
            {
                Properties.AppSettings.Default.MainFormTransformOpenStylesheetDialogLastFilterIndex = value;
                Properties.AppSettings.Default.Save();
            }
        }

        /// <summary>
        /// Index of last selected extension of the stylesheet.
        /// </summary>
        public static int OpenStylesheetDialogLastFilterIndex
        {
            get
            {
                return Properties.AppSettings.Default.MainFormOpenStylesheetDialogLastFilterIndex;
            }
            set
            {
                Properties.AppSettings.Default.MainFormOpenStylesheetDialogLastFilterIndex = value;
                Properties.AppSettings.Default.Save();
            }
        }

        /// <summary>
        /// Index of last selected extension of the document.
        /// </summary>
        public static int OpenDocumentDialogLastFilterIndex
        {
            get
            {
                return Properties.AppSettings.Default.MainFormOpenDocumentDialogLastFilterIndex;
            }
            set
            {
                Properties.AppSettings.Default.MainFormOpenDocumentDialogLastFilterIndex = value;
                Properties.AppSettings.Default.Save();
            }
        }

        /// <summary>
        /// Index of last selected extension of the background.
        /// </summary>
        public static int OpenBackgroundDialogLastFilterIndex
        {
            get
            {
                return Properties.AppSettings.Default.MainFormOpenBackgroundDialogLastFilterIndex;
            }
            set
            {
                Properties.AppSettings.Default.MainFormOpenBackgroundDialogLastFilterIndex = value;
                Properties.AppSettings.Default.Save();
            }
        }
        
        /// <summary>
        /// Index of last selected associate stylesheet dialog.
        /// </summary>
        public static int FileMergerAssociateStylesheetDialogLastFilterIndex
        {
            get
            {
                return Properties.AppSettings.Default.FileMergerAssociateStylesheetDialogLastFilterIndex;
            }
            set
            {
                Properties.AppSettings.Default.FileMergerAssociateStylesheetDialogLastFilterIndex = value;
                Properties.AppSettings.Default.Save();
            }
        }

        /// <summary>
        /// Index of last selected filter when click button to open files to format.
        /// </summary>
        public static int FileMergerAddFilesDialogLastFilterIndex
        {
            get
            {
                return Properties.AppSettings.Default.FileMergerAddFilesDialogLastFilterIndex;
            }
            set
            {
                Properties.AppSettings.Default.FileMergerAddFilesDialogLastFilterIndex = value;
                Properties.AppSettings.Default.Save();
            }
        }

        /// <summary>
        /// Index of last selected background to format.
        /// </summary>
        public static int FileMergerOpenBackgroundDialogLastFilterIndex
        {
            get
            {
                return Properties.AppSettings.Default.FileMergerOpenBackgroundDialogLastFilterIndex;
            }
            set
            {
                Properties.AppSettings.Default.FileMergerOpenBackgroundDialogLastFilterIndex = value;
                Properties.AppSettings.Default.Save();
            }
        }        

        /// <summary>
        /// Index of last selected merge results dialog.
        /// </summary>
        public static int FileMergerMergeDialogLastFilterIndex
        {
            get
            {
                return Properties.AppSettings.Default.FileMergerMergeDialogLastFilterIndex;
            }
            set
            {
                Properties.AppSettings.Default.FileMergerMergeDialogLastFilterIndex = value;
                Properties.AppSettings.Default.Save();
            }
        }

        /// <summary>
        /// Index of last selected filter for opening custom ICC profiles.
        /// </summary>
        public static int OpenCustomIccProfileLastFilterIndex
        {
            get
            {
                return Properties.AppSettings.Default.MainFormOpenCustomICCProfileLastFilterIndex;
            }
            set
            {
                Properties.AppSettings.Default.MainFormOpenCustomICCProfileLastFilterIndex = value;
                Properties.AppSettings.Default.Save();
            }
        }
        #endregion
        #region Info Files
        /// <summary>
        /// Gets Path to Help file.
        /// </summary>
        public static string HelpFilePath
        {
            get
            {
                // Put the helpfile in the same folder as the executable
                string assemblyPath = System.IO.Path.Combine(
                    AppDomain.CurrentDomain.BaseDirectory, "Help");

                return System.IO.Path.Combine(assemblyPath, "Dalronia XML2PDF Workstation User's Guide.chm");
            }
        }

        /// <summary>
        /// Gets Configs folder.
        /// </summary>
        public static string ConfigDirectory
        {
            get
            {
                // The path is CommonApplicationData\Company\Product\Conf, shared by all users of
                // the machine. Trailing dots are stripped because Windows drops them from folder
                // names, which would otherwise cause path mismatches.
                string sConfigurationFolder = System.IO.Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    StripTrailingDots(Application.CompanyName));
                sConfigurationFolder = System.IO.Path.Combine(sConfigurationFolder,
                    StripTrailingDots(Application.ProductName));

                return System.IO.Path.Combine(sConfigurationFolder, "Conf");
            }
        }

        /// <summary>
        /// Strip trailing dots.
        /// </summary>
        /// <param name="sInput">Input string.</param>
        /// <returns>The string without trailing dots.</returns>
        private static string StripTrailingDots(string sInput)
        {
            string sPath = sInput;
            // An empty string, or one made only of dots, ends up indexing at -1 and throws. A null
            // input throws as well.
            while (sPath[sPath.Length - 1] == '.')
            {
                sPath = sPath.Substring(0, sPath.Length - 1);
            }

            return sPath;
        }

        /// <summary>
        /// Gets default file name for Formatter Config.
        /// </summary>
        public static string DefaultConfigFileName
        {
            get
            {
                return "default.conf";
            }
        }

        /// <summary>
        /// Gets default file name for Application Config.
        /// </summary>
        public static string PreferencesFileName
        {
            get
            {
                return "preferences.xml";
            }
        }

        /// <summary>
        /// Gets the path to the default formatter config path. 
        /// </summary>
        public static string DefaultConfigPath
        {
            get
            {
                return System.IO.Path.Combine(ConfigDirectory, DefaultConfigFileName);
            }
        }

        /// <summary>
        /// Gets the default application config path.
        /// </summary>
        public static string PreferencesPath
        {
            get
            {
                return System.IO.Path.Combine(ConfigDirectory, PreferencesFileName);
            }
        }

        /// <summary>
        /// Gets maximum count of recent files.
        /// </summary>
        public static int MaxRecentFilesCount
        {
            get 
            { 
                return Properties.AppSettings.Default.MaxRecentFilesCount; 
            }
            set
            {
                // Negative values are ignored silently and are not saved.
                if (value >= 0)
                {
                    Properties.AppSettings.Default.MaxRecentFilesCount = value;
                    Properties.AppSettings.Default.Save();
                }
            }
        }
        #endregion
        /// <summary>
        /// Gets a value stating whether to open result file in associated application.
        /// </summary>
        public static bool MainFormOpenInAssociatedApplication
        {
            get 
            { 
                return Properties.AppSettings.Default.MainFormOpenInAssociatedApplication; 
            }
            set 
            { 
                Properties.AppSettings.Default.MainFormOpenInAssociatedApplication = value;
                Properties.AppSettings.Default.Save();
            }
        }

        /// <summary>
        /// Gets last selected output format in FileMergerDialog.
        /// </summary>
        public static string FileMergerLastOutputFormat
        {
            get
            {
                return Properties.AppSettings.Default.FileMergerLastOutputFormat;
            }
            set
            {
                Properties.AppSettings.Default.FileMergerLastOutputFormat = value;
                Properties.AppSettings.Default.Save();
            }
        }

        /// <summary>
        /// Gets a value stating whether to use API to print document
        /// </summary>
        public static bool PDFMode
        {
            get
            {
                return Properties.AppSettings.Default.PDFMode;
            }
            set
            {
                Properties.AppSettings.Default.PDFMode = value;
                Properties.AppSettings.Default.Save();
            }
        }

        /// <summary>
        /// Gets a value specifying path used to icm.dll to find standard profiles. 
        /// </summary>
        public static string ColorProfileDirectory
        {
            get
            {
                // This is the standard Windows colour folder under the system directory.
                return Environment.GetFolderPath(Environment.SpecialFolder.System) + @"\spool\drivers\color";
            }
        }

        #region Images
        /// <summary>
        /// Gets Warning icon.
        /// </summary>
        public static string WarnIconResource
        {
            get
            {
                return "Dalronia.Xml2PDF.Workstation.Resources.warn_16.png";
            }
        }

        /// <summary>
        /// Gets PDF icon.
        /// </summary>
        public static string Type1IconResource
        {
            get
            {
                return "Dalronia.Xml2PDF.Workstation.Resources.type1_16.png";
            }
        }

        /// <summary>
        /// Gets Digital Certificate icon.
        /// </summary>
        public static string LockIconResource
        {
            get
            {
                return "Dalronia.Xml2PDF.Workstation.Resources.lock_16.png";
            }
        }

        /// <summary>
        /// Gets Digital Certificate icon for listbox.
        /// </summary>
        public static string CertificateIconResource
        {
            get
            {
                return "Dalronia.Xml2PDF.Workstation.Resources.certificate_16.png";
            }
        }

        /// <summary>
        /// Gets Remember Stylesheets resource.
        /// </summary>
        public static string RememberStylesheetIconResource
        {
            get
            {
                return "Dalronia.Xml2PDF.Workstation.Resources.remember_stylesheet_16.png";
            }
        }
        #endregion        
    }
}
