/*
 * Keeps the per-kind recent-file lists and many remembered dialog values in AppSettings.Default,
 * and fills combo boxes and menus from those lists. GetRecentList picks the StringCollection for a
 * PathKind, AddRecent appends to it, and FillComboBox and FillMenu first drop entries whose files
 * are gone and then show the rest newest first. FormatPath and ResolveDisplayName share one
 * dictionary from display names to full paths for the life of the process. Each property setter
 * saves the settings at once; MaxRecentFilesCount saves only when it accepts the value. The
 * read-only path properties build locations under the application base directory.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.IO;
using Dalronia.Configuration2;
using Dalronia.Core.Ui.Controls;
using Dalronia.Interop.Controls;

namespace Dalronia.Dialogs
{
    public static class Resources2
    {
        /// <summary>
        /// Chooses which recent list GetRecentList returns; FormatterConfig and ApplicationConfig
        /// also get an extra default entry in FillComboBox.
        /// </summary>
        public enum PathKind
        {
            Document, Stylesheet, Background, FormatterConfig, ApplicationConfig, DigitalCertificate, CustomIccProfile
        }
        /// <summary>
        /// Maps display names made by FormatPath back to full paths. Entries are only added or
        /// overwritten, never removed, for as long as the process runs.
        /// </summary>
        private static Dictionary<string, string> _RecentItemsFullPaths;
        /// <summary>
        /// Runs once, before the first use of any member, so every recent list except
        /// DigitalCertificate is pruned of missing files and saved at startup.
        /// </summary>
        static Resources2()
        {
            _RecentItemsFullPaths = new Dictionary<string, string>();
            RemoveNonExistingRecents();
        }
        /// <summary>
        /// Gets recent files list by the specified recent list type.
        /// </summary>
        /// <param name="recentListType"></param>
        /// <returns></returns>
        private static StringCollection GetRecentList(PathKind recentListType)
        {
            // Maps each PathKind to the settings collection that holds it, so changes made through
            // the returned collection go straight into AppSettings.Default and persist on the next
            // Save.
            switch (recentListType)
            {
                case PathKind.Background:
                    return AppSettings.Default.RecentBackgrounds;
                case PathKind.Document:
                    return AppSettings.Default.RecentDocuments;
                case PathKind.Stylesheet:
                    return AppSettings.Default.RecentStylesheets;
                case PathKind.FormatterConfig:
                    return AppSettings.Default.RecentFormatterConfigs;
                case PathKind.ApplicationConfig:
                    return AppSettings.Default.RecentApplicationConfigs;
                case PathKind.DigitalCertificate:
                    return AppSettings.Default.RecentDigitalCertificates;
                case PathKind.CustomIccProfile:
                    return AppSettings.Default.RecentCustomICCProfiles;
                default:
                    // Only a value outside the seven named kinds gets here; callers that loop over
                    // or change the result would then throw NullReferenceException.
                    return null;
            }
        }

        /// <summary>
        /// Removes non existing recents from lists.
        /// </summary>
        private static void RemoveNonExistingRecents()
        {
            // DigitalCertificate is not pruned here; its list is pruned only when FillComboBox or
            // FillMenu is called for it.
            RemoveNonExistingRecents(PathKind.Document);
            RemoveNonExistingRecents(PathKind.Stylesheet);
            RemoveNonExistingRecents(PathKind.Background);
            RemoveNonExistingRecents(PathKind.FormatterConfig);
            RemoveNonExistingRecents(PathKind.ApplicationConfig);
            RemoveNonExistingRecents(PathKind.CustomIccProfile);
        }
        /// <summary>
        /// Removes non existing recents from specified recent list type.
        /// </summary>
        /// <param name="listType"></param>
        private static void RemoveNonExistingRecents(PathKind listType)
        {
            // Paths are collected first and removed after the loop, because changing a
            // StringCollection while a foreach walks it throws InvalidOperationException.
            var toRemove = new List<string>();
            var recents = GetRecentList(listType);
            foreach (string recent in recents)
            {
                // The literal "empty" entry is kept although no such file exists; it is a
                // placeholder that FillComboBox also skips.
                if (recent != "empty" && !File.Exists(recent))
                {
                    toRemove.Add(recent);
                }
            }
            foreach (string item in toRemove)
            {
                recents.Remove(item);
            }
            // Saves even when nothing was removed, so every fill of a combo box or menu writes the
            // settings.
            AppSettings.Default.Save();
        }
        /// <summary>
        /// Adds new item to the dictionary.
        /// </summary>
        /// <param name="fullpath"></param>
        /// <returns></returns>
        public static string FormatPath(string fullpath)
        {
            // Null and empty both give String.Empty, and nothing is recorded.
            if (String.IsNullOrEmpty(fullpath))
            {
                return String.Empty;
            }
            // A path to a missing file, a URL for instance, is returned unchanged and not
            // recorded, so ResolveDisplayName cannot map it back.
            if (!File.Exists(fullpath))
            {
                return fullpath;
            }
            FileInfo info = new FileInfo(fullpath);
            var value = info.Name + " (" + info.DirectoryName + ")";
            // The indexer adds or overwrites, so formatting the same path twice is harmless and
            // leaves one entry.
            _RecentItemsFullPaths[value] = fullpath;
            return value;
        }

        /// <summary>
        /// Gets full path by the item key in the dictionary.
        /// </summary>
        /// <param name="itemKey"></param>
        /// <returns></returns>
        public static string ResolveDisplayName(string itemKey)
        {
            // Only names produced by FormatPath resolve; anything else, a raw path included,
            // gives String.Empty rather than null. A null key makes ContainsKey throw
            // ArgumentNullException.
            if (_RecentItemsFullPaths.ContainsKey(itemKey))
            {
                return _RecentItemsFullPaths[itemKey];
            }
            return String.Empty;
        }
        #region Recents support
        #region Add methods

        /// <summary>
        /// Adds new recent file to the recens lst specified by the recentListType parameter.
        /// </summary>
        /// <param name="listType"></param>
        /// <param name="fileName"></param>
        public static void AddRecent(PathKind listType, string fileName)
        {
            // The newest file always ends up at the end of the list; FillComboBox and FillMenu
            // read the list backwards to show it first.
            var list = GetRecentList(listType);
            // A file already in the list is taken out first, so adding it again moves it to the
            // end instead of storing it twice.
            if (list.Contains(fileName))
            {
                list.Remove(fileName);
            }
            list.Add(fileName);
            // Keeps MaxRecentFilesCount entries plus the one at index 0, which is never trimmed;
            // the oldest entries after it go first. Example: with a limit of 3, [e, a, b, c] plus
            // d gives [e, a, b, c, d], five entries, more than four, so a at index 1 is removed,
            // leaving [e, b, c, d]. With a limit of 0 only index 0 survives, so the file just
            // added is dropped.
            while (list.Count > AppSettings.Default.MaxRecentFilesCount + 1)
            {
                list.RemoveAt(1);
            }
            AppSettings.Default.Save();
        }
        #endregion
        #region Update ComboBox

        /// <summary>
        /// Updates Recent documents, Recent stylesheets, Recent formatter configs and 
        /// Recent application configs lists in the primitive ComboBoxes.
        /// </summary>
        /// <param name="listType"></param>
        /// <param name="comboBox"></param>
        public static void FillComboBox(PathKind listType, PathComboBox comboBox)
        {
            // Pruning first keeps paths to deleted files out of the box; it also saves the
            // settings.
            RemoveNonExistingRecents(listType);
            var list = GetRecentList(listType);
            comboBox.Items.Clear();
            foreach (string value in list)
            {
                if (value != "empty")
                {
                    // Inserting each value at the top reverses the stored order. Example: a list
                    // [a, b, c], c added last, shows c, b, a.
                    comboBox.Items.Insert(0, value);
                }
            }
            // For the two config kinds the default configuration or preferences path is put above
            // the recent entries, so the user can always go back to it even when the recent list
            // is empty.
            if (listType == PathKind.FormatterConfig || listType == PathKind.ApplicationConfig)
            {
                var empty = listType == PathKind.FormatterConfig ? DefaultConfigPath : PreferencesPath;
                var current = listType == PathKind.FormatterConfig ? CurrentFormatterConfigPath : CurrentApplicationConfigPath;
                comboBox.Items.Insert(0, empty);
                // Shows the current path only if it is set and the file still exists; otherwise
                // the default entry just inserted is shown. The default file itself is not
                // checked.
                comboBox.ThemeStyle.Text = (String.IsNullOrEmpty(current)) || !File.Exists(current) ? empty : current;
            }
        }

        #endregion

        #region Update MenuItem

        /// <summary>
        /// Updates Recent documents or Recents stylesheets list in the ToolStripMenuItem.
        /// </summary>
        /// <param name="listType"></param>
        /// <param name="toolStripMenuItem"></param>
        public static void FillMenu(PathKind listType, ToolStripMenuItem toolStripMenuItem)
        {
            // Pruning first keeps deleted files out of the menu and makes the count below reflect
            // only existing files.
            RemoveNonExistingRecents(listType);
            toolStripMenuItem.DropDownItems.Clear();
            // Re-enables the parent because an earlier call may have disabled it after finding an
            // empty list.
            toolStripMenuItem.Enabled = true;


            var list = GetRecentList(listType);
            // Walks from the newest entry down to index 1 and skips index 0, which the menu never
            // shows. Example: [x, a, b] gives the items b, then a.
            for (int i = list.Count - 1; i > 0; i--)
            {
                FileInfo info = new FileInfo(list[i]);

                ToolStripMenuItem mi = new ToolStripMenuItem(info.Name);
                // The icon comes from the shell for the file's path and is turned into a bitmap,
                // since a menu item takes an Image rather than an Icon.
                mi.Image = (ShellIconProvider.GetFileIcon(list[i], ShellIconProvider.IconSize.Large) as System.Drawing.Icon).ToBitmap();
                mi.ToolTipText = info.FullName;
                toolStripMenuItem.DropDownItems.Add(mi);

            }
            // An empty list leaves one disabled placeholder item and also disables the parent, so
            // the submenu cannot be opened onto nothing.
            if (toolStripMenuItem.DropDownItems.Count == 0)
            {
                ToolStripMenuItem mi = new ToolStripMenuItem("No items to show");
                mi.Enabled = false;
                toolStripMenuItem.Enabled = false;
                toolStripMenuItem.DropDownItems.Add(mi);

            }
        }
        #endregion
        #endregion
        #region Properties
        /// <summary>
        /// Each remembered value below is read from and written to AppSettings.Default; a write
        /// calls Save immediately, so each assignment costs one settings write and needs no later
        /// flush.
        /// </summary>
        public static string LastCustomIccProfilePath
        {
            get { return AppSettings.Default.MainFormOpenCustomICCProfileLastPath; }
            set
            {
                AppSettings.Default.MainFormOpenCustomICCProfileLastPath = value;
                AppSettings.Default.Save();
            }

        }

        public static string LastDigitalCertificatePath
        {
            get { return AppSettings.Default.MainFormOpenDigitalCertificateLastPath; }
            set { AppSettings.Default.MainFormOpenDigitalCertificateLastPath = value; AppSettings.Default.Save(); }
        }

        public static string LastConfigDialogPath
        {
            get { return AppSettings.Default.MainFormOpenConfigDialogLastPath; }
            set { AppSettings.Default.MainFormOpenConfigDialogLastPath = value; AppSettings.Default.Save(); }
        }

        public static string LastDocumentDialogPath
        {
            get { return AppSettings.Default.MainFormOpenDocumentDialogLastPath; }
            set { AppSettings.Default.MainFormOpenDocumentDialogLastPath = value; AppSettings.Default.Save(); }
        }
        public static string LastStylesheetDialogPath
        {
            get { return AppSettings.Default.MainFormOpenStylesheetDialogLastPath; }
            set { AppSettings.Default.MainFormOpenStylesheetDialogLastPath = value; AppSettings.Default.Save(); }
        }
        public static string LastBackgroundDialogPath
        {
            get { return AppSettings.Default.MainFormOpenBackgroundDialogLastPath; }
            set { AppSettings.Default.MainFormOpenBackgroundDialogLastPath = value; AppSettings.Default.Save(); }
        }
        public static string LastFormatPath
        {
            get { return AppSettings.Default.MainFormFormatLastPath; }
            set { AppSettings.Default.MainFormFormatLastPath = value; AppSettings.Default.Save(); }
        }

        public static string LastAddFilesDialogPath
        {
            get { return AppSettings.Default.FileMergerAddFilesDialogLastPath; }
            set { AppSettings.Default.FileMergerAddFilesDialogLastPath = value; AppSettings.Default.Save(); }
        }
        public static string LastStylesheetDirectory
        {
            get { return AppSettings.Default.FileMergerAssociateStylesheetDialogLastPath; }
            set
            {
                AppSettings.Default.FileMergerAssociateStylesheetDialogLastPath = value;
                AppSettings.Default.Save();
            }
        }
        public static string LastMergeFile
        {
            get { return AppSettings.Default.FileMergerMergeDialogLastPath; }
            set { AppSettings.Default.FileMergerMergeDialogLastPath = value; AppSettings.Default.Save(); }
        }
        public static string LastAddFoldersDialogPath
        {
            get { return AppSettings.Default.FileMergerAddFoldersDialogLastPath; }
            set { AppSettings.Default.FileMergerAddFoldersDialogLastPath = value; AppSettings.Default.Save(); }
        }
        public static string LastScanFoldersDialogPath
        {
            get { return AppSettings.Default.FileMergerScanFoldersDialogLastPath; }
            set { AppSettings.Default.FileMergerScanFoldersDialogLastPath = value; AppSettings.Default.Save(); }
        }
        public static string LastMergerOpenBackgroundDialogPath
        {
            get { return AppSettings.Default.FileMergerOpenBackgroundDialogLastPath; }
            set { AppSettings.Default.FileMergerOpenBackgroundDialogLastPath = value; AppSettings.Default.Save(); }
        }
        public static string LastTransformOpenSourceDialogPath
        {
            get { return AppSettings.Default.MainFormTransformOpenSourceDialogLastPath; }
            set { AppSettings.Default.MainFormTransformOpenSourceDialogLastPath = value; AppSettings.Default.Save(); }
        }
        public static string LastTransformSaveDestinationDialogPath
        {
            get { return AppSettings.Default.MainFormTransformSaveDestinationDialogLastPath; }
            set { AppSettings.Default.MainFormTransformSaveDestinationDialogLastPath = value; AppSettings.Default.Save(); }
        }
        public static string LastTransformOpenStylesheetDialogPath
        {
            get { return AppSettings.Default.MainFormTransformOpenStylesheetDialogLastPath; }
            set { AppSettings.Default.MainFormTransformOpenStylesheetDialogLastPath = value; AppSettings.Default.Save(); }
        }
        public static string LastFormatOutputFolderPath
        {
            get { return AppSettings.Default.FileMergerFormatOutputFolderLastPath; }
            set { AppSettings.Default.FileMergerFormatOutputFolderLastPath = value; AppSettings.Default.Save(); }
        }

        /// <summary>
        /// A stale value is tolerated: FillComboBox shows the default path instead when this
        /// file no longer exists.
        /// </summary>
        public static string CurrentFormatterConfigPath
        {
            get { return AppSettings.Default.MainFormCurrentFormatterConfigPath; }
            set { AppSettings.Default.MainFormCurrentFormatterConfigPath = value; AppSettings.Default.Save(); }
        }
        public static string CurrentApplicationConfigPath
        {
            get { return AppSettings.Default.MainFormCurrentApplicationConfigPath; }
            set { AppSettings.Default.MainFormCurrentApplicationConfigPath = value; AppSettings.Default.Save(); }
        }

        /// <summary>
        /// The filter-index properties store any int as given; unlike MaxRecentFilesCount they do
        /// no range check.
        /// </summary>
        public static int LastDigitalCertificateFilterIndex
        {
            get { return AppSettings.Default.MainFormOpenDigitalCertificateLastFilterIndex; }
            set { AppSettings.Default.MainFormOpenDigitalCertificateLastFilterIndex = value; AppSettings.Default.Save(); }
        }

        public static int LastFormatterConfigFilterIndex
        {
            get { return AppSettings.Default.MainFormOpenFormatterConfigDialogLastFilterIndex; }
            set { AppSettings.Default.MainFormOpenFormatterConfigDialogLastFilterIndex = value; AppSettings.Default.Save(); }
        }

        public static int LastApplicationConfigFilterIndex
        {
            get { return AppSettings.Default.MainFormOpenApplicationConfigDialogLastFilterIndex; }
            set { AppSettings.Default.MainFormOpenApplicationConfigDialogLastFilterIndex = value; AppSettings.Default.Save(); }
        }

        public static int LastSaveFormatterConfigFilterIndex
        {
            get { return AppSettings.Default.MainFormSaveFormatterConfigDialogLastFilterIndex; }
            set { AppSettings.Default.MainFormSaveFormatterConfigDialogLastFilterIndex = value; AppSettings.Default.Save(); }
        }
        public static int LastSaveApplicationConfigFilterIndex
        {
            get { return AppSettings.Default.MainFormSaveApplicationConfigDialogLastFilterIndex; }
            set { AppSettings.Default.MainFormSaveApplicationConfigDialogLastFilterIndex = value; AppSettings.Default.Save(); }
        }
        public static int LastFormatFilterIndex
        {
            get { return AppSettings.Default.MainFormFormatDialogLastFilterIndex; }
            set { AppSettings.Default.MainFormFormatDialogLastFilterIndex = value; AppSettings.Default.Save(); }
        }

        public static int LastTransformSaveDestinationFilterIndex
        {
            get { return AppSettings.Default.MainFormTransformSaveDestinationDialogLastFilterIndex; }
            set { AppSettings.Default.MainFormTransformSaveDestinationDialogLastFilterIndex = value; AppSettings.Default.Save(); }
        }
        public static int LastTransformOpenSourceFilterIndex
        {
            get { return AppSettings.Default.MainFormTransformOpenSourceDialogLastFilterIndex; }
            set { AppSettings.Default.MainFormTransformOpenSourceDialogLastFilterIndex = value; AppSettings.Default.Save(); }
        }
        public static int LastTransformOpenStylesheetFilterIndex
        {
            get { return AppSettings.Default.MainFormTransformOpenStylesheetDialogLastFilterIndex; }
            set { AppSettings.Default.MainFormTransformOpenStylesheetDialogLastFilterIndex = value; AppSettings.Default.Save(); }
        }
        public static int LastOpenStylesheetFilterIndex
        {
            get { return AppSettings.Default.MainFormOpenStylesheetDialogLastFilterIndex; }
            set { AppSettings.Default.MainFormOpenStylesheetDialogLastFilterIndex = value; AppSettings.Default.Save(); }
        }
        public static int LastOpenDocumentFilterIndex
        {
            get { return AppSettings.Default.MainFormOpenDocumentDialogLastFilterIndex; }
            set { AppSettings.Default.MainFormOpenDocumentDialogLastFilterIndex = value; AppSettings.Default.Save(); }
        }
        public static int LastBackgroundFilterIndex
        {
            get { return AppSettings.Default.MainFormOpenBackgroundDialogLastFilterIndex; }
            set { AppSettings.Default.MainFormOpenBackgroundDialogLastFilterIndex = value; AppSettings.Default.Save(); }
        }
        public static int LastAssociateStylesheetFilterIndex
        {
            get { return AppSettings.Default.FileMergerAssociateStylesheetDialogLastFilterIndex; }
            set { AppSettings.Default.FileMergerAssociateStylesheetDialogLastFilterIndex = value; AppSettings.Default.Save(); }
        }
        public static int LastAddFilesFilterIndex
        {
            get { return AppSettings.Default.FileMergerAddFilesDialogLastFilterIndex; }
            set { AppSettings.Default.FileMergerAddFilesDialogLastFilterIndex = value; AppSettings.Default.Save(); }
        }
        public static int LastMergerOpenBackgroundFilterIndex
        {
            get { return AppSettings.Default.FileMergerOpenBackgroundDialogLastFilterIndex; }
            set { AppSettings.Default.FileMergerOpenBackgroundDialogLastFilterIndex = value; AppSettings.Default.Save(); }
        }
        public static int LastMergeFilterIndex
        {
            get { return AppSettings.Default.FileMergerMergeDialogLastFilterIndex; }
            set { AppSettings.Default.FileMergerMergeDialogLastFilterIndex = value; AppSettings.Default.Save(); }
        }

        public static int LastCustomIccProfileFilterIndex
        {
            get { return AppSettings.Default.MainFormOpenCustomICCProfileLastFilterIndex; }
            set { AppSettings.Default.MainFormOpenCustomICCProfileLastFilterIndex = value; AppSettings.Default.Save(); }
        }

        public static string HelpFilePath
        {
            // BaseDirectory is concatenated without adding a separator, so these paths rely on it
            // ending in one.
            get { return AppDomain.CurrentDomain.BaseDirectory + "Help\\Dalronia Xml2PDF Workstation 2009 User's Guide.chm"; }
        }
        public static string ConfigDirectory
        {
            // Ends in a separator so file names can be appended directly, as DefaultConfigPath and
            // PreferencesPath do, for example giving ...\Conf\default.conf.
            get { return AppDomain.CurrentDomain.BaseDirectory + "Conf" + System.IO.Path.DirectorySeparatorChar; }
        }
        public static string DefaultConfigFileName
        {
            get { return "default.conf"; }
        }
        public static string PreferencesFileName
        {
            get { return "preferences.xml"; }
        }
        public static string DefaultConfigPath
        {
            get { return ConfigDirectory + DefaultConfigFileName; }
        }
        public static string PreferencesPath
        {
            get { return ConfigDirectory + PreferencesFileName; }
        }
        public static int MaxRecentFilesCount
        {
            get
            {
                return AppSettings.Default.MaxRecentFilesCount;
            }
            set
            {
                // Negative values are ignored without saving or error, so the stored limit is
                // never below zero.
                if (value >= 0)
                {
                    AppSettings.Default.MaxRecentFilesCount = value;
                    AppSettings.Default.Save();
                }
            }
        }

        public static bool OpenInAssociatedApplication
        {
            get
            {
                return AppSettings.Default.MainFormOpenInAssociatedApplication;
            }
            set
            {
                AppSettings.Default.MainFormOpenInAssociatedApplication = value;
                AppSettings.Default.Save();
            }
        }
        public static string FileMergerLastOutputFormat
        {
            get { return AppSettings.Default.FileMergerLastOutputFormat; }
            set { AppSettings.Default.FileMergerLastOutputFormat = value; AppSettings.Default.Save(); }
        }

        public static bool PDFMode
        {
            get { return AppSettings.Default.PDFMode; }
            set
            {
                AppSettings.Default.PDFMode = value;
                AppSettings.Default.Save();
            }
        }

        public static string ColorProfileDirectory
        {
            // Points at the color folder under the Windows system directory, the usual place for
            // installed ICC profiles.
            get { return Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\spool\\drivers\\color"; }
        }
        public static string WarnIconName
        {
            // These getters only return name strings; nothing in this class loads them.
            get { return "Dalronia.Xml2PDF.Workstation2009.Resources.warn_16.png"; }
        }
        public static string Type1IconName
        {
            get { return "Dalronia.Xml2PDF.Workstation2009.Resources.type1_16.png"; }
        }
        public static string LockIconName
        {
            get { return "Dalronia.Xml2PDF.Workstation2009.Resources.lock_16.png"; }
        }
        public static string CertificateIconName
        {
            get { return "Dalronia.Xml2PDF.Workstation2009.Resources.certificate_16.png"; }
        }
        #endregion
    }
}
