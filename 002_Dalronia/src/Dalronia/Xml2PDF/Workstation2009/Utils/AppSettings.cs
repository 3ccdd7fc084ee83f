/*
 * Wraps the persisted Settings.Default as static properties and keeps a most-recently-used path
 * list for each kind of file: documents, stylesheets, backgrounds, configs, certificates and ICC
 * profiles. Each list is stored oldest first. AddRecent appends and trims from the front, while
 * FillRecentList and FillRecentMenu prune missing files and then show the newest first.
 * GetDisplayName and ResolveDisplayName share an in-memory map from a "name (folder)" label back
 * to the full path. Every setter and every list change calls Settings.Default.Save immediately,
 * and the config file paths are derived from the company and product names under the common
 * application data folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Dalronia.Xml2PDF.Workstation2009.Controls;
using Dalronia.Xml2PDF.Workstation2009.Properties;
using Dalronia.n0074.Controls;
using System.Collections.Specialized;

namespace Dalronia.Xml2PDF.Workstation2009.Utils
{
    internal static class AppSettings
    {
        /// <summary>
        /// Selects which recent list a call works on; GetRecentCollection maps each value to its
        /// own settings collection.
        /// </summary>
        internal enum PdfTargetKind { Document, Stylesheet, Background, FormatterConfig, ApplicationConfig, DigitalCertificate, CustomIccProfile }

        /// <summary>
        /// Runs once, before the class is first used. The label map is created first, then the
        /// stored lists are pruned of missing files and saved. The digital certificate list is not
        /// part of this pass; it is pruned only when FillRecentList or FillRecentMenu is called for
        /// it.
        /// </summary>
        static AppSettings()
        {
            recentLists = new Dictionary<string, string>();
            RemoveAllUnexisting();
        }

        /// <summary>
        /// Returns the live settings collection for a kind. If the setting is still null, an empty
        /// collection is created and stored first, so a defined kind never yields null. A value
        /// outside the enum falls to the default branch and returns null.
        /// </summary>
        private static StringCollection GetRecentCollection(PdfTargetKind recentListType)
        {
            switch (recentListType)
            {
                default:
                    return null;
                case PdfTargetKind.Background:
                    if (Settings.Default.RecentBackgrounds == null)
                        Settings.Default.RecentBackgrounds = new StringCollection();
                    return Settings.Default.RecentBackgrounds;
                case PdfTargetKind.Document:
                    if (Settings.Default.RecentDocuments == null)
                        Settings.Default.RecentDocuments = new StringCollection();
                    return Settings.Default.RecentDocuments;
                case PdfTargetKind.Stylesheet:
                    if (Settings.Default.RecentStylesheets == null)
                        Settings.Default.RecentStylesheets = new StringCollection();
                    return Settings.Default.RecentStylesheets;
                case PdfTargetKind.FormatterConfig:
                    if (Settings.Default.RecentFormatterConfigs == null)
                        Settings.Default.RecentFormatterConfigs = new StringCollection();
                    return Settings.Default.RecentFormatterConfigs;
                case PdfTargetKind.ApplicationConfig:
                    if (Settings.Default.RecentApplicationConfigs == null)
                        Settings.Default.RecentApplicationConfigs = new StringCollection();
                    return Settings.Default.RecentApplicationConfigs;
                case PdfTargetKind.DigitalCertificate:
                    if (Settings.Default.RecentDigitalCertificates == null)
                        Settings.Default.RecentDigitalCertificates = new StringCollection();
                    return Settings.Default.RecentDigitalCertificates;
                case PdfTargetKind.CustomIccProfile:
                    if (Settings.Default.RecentCustomICCProfiles == null)
                        Settings.Default.RecentCustomICCProfiles = new StringCollection();
                    return Settings.Default.RecentCustomICCProfiles;
            }
        }

        /// <summary>
        /// Order does not matter here, since each call loads, filters and saves one list on its
        /// own.
        /// </summary>
        private static void RemoveAllUnexisting()
        {
            RemoveUnexistingValues(PdfTargetKind.Document);
            RemoveUnexistingValues(PdfTargetKind.Stylesheet);
            RemoveUnexistingValues(PdfTargetKind.Background);
            RemoveUnexistingValues(PdfTargetKind.FormatterConfig);
            RemoveUnexistingValues(PdfTargetKind.ApplicationConfig);
            RemoveUnexistingValues(PdfTargetKind.CustomIccProfile);
        }

        /// <summary>
        /// Removals are gathered in a separate list first because a StringCollection cannot be
        /// changed while it is being enumerated.
        /// </summary>
        private static void RemoveUnexistingValues(PdfTargetKind recentListType)
        {
            List<string> itemsToRemove = new List<string>();
            StringCollection recentCollection = GetRecentCollection(recentListType);
            foreach (string s in recentCollection)
                try
                {
                    // An entry is dropped when it is a file URI whose file no longer exists.
                    // Non-file URIs, such as web addresses, are kept even though File.Exists is
                    // false for them.
                    Uri uri = new Uri(s);
                    if (!File.Exists(s) && uri.IsFile)
                        itemsToRemove.Add(s);
                }
                catch (Exception)
                {
                    // Any entry the Uri constructor rejects, such as a relative path, is dropped
                    // too. This is what lets FillRecentMenu parse every remaining entry without a
                    // guard.
                    itemsToRemove.Add(s);
                }
            foreach (string s in itemsToRemove)
                recentCollection.Remove(s);
            // Saves even when nothing was removed.
            Settings.Default.Save();
        }

        /// <summary>
        /// Label-to-path map filled by GetDisplayName. It lives only in memory and is never cleared
        /// here, so labels from earlier calls stay resolvable for the rest of the run.
        /// </summary>
        static Dictionary<string, string> recentLists;

        /// <summary>
        /// For C:\Data\report.xml this produces "report.xml (C:\Data)" and records that label in
        /// recentLists, so ResolveDisplayName can turn it back into the path. Null or empty input
        /// gives an empty string. A path to a missing file is returned unchanged and is not
        /// recorded.
        /// </summary>
        internal static string GetDisplayName(string path)
        {
            if (String.IsNullOrEmpty(path))
                return String.Empty;
            else if (!File.Exists(path))
                return path;

            FileInfo fileInfo = new FileInfo(path);
            string resPath = fileInfo.Name + " (" + fileInfo.DirectoryName + ")";
            recentLists[resPath] = path;

            return resPath;
        }

        /// <summary>
        /// Reverse lookup for labels made by GetDisplayName. Any other key, including a raw path
        /// returned for a missing file, yields an empty string rather than the key itself.
        /// </summary>
        internal static string ResolveDisplayName(string key)
        {
            if (recentLists.ContainsKey(key))
                return recentLists[key];
            return String.Empty;
        }

        /// <summary>
        /// Moves an existing path to the end instead of duplicating it, then drops entries from the
        /// front until the count fits MaxRecentFilesCount. Example with a limit of 3 and the list
        /// a, b, c: adding b gives a, c, b. Adding d then gives a, c, b, d, and a is removed,
        /// leaving c, b, d. With a limit of 0 the list is emptied right after the add.
        /// </summary>
        internal static void AddRecent(PdfTargetKind recentListType, string path)
        {
            StringCollection recentCollection = GetRecentCollection(recentListType);
            if (recentCollection.Contains(path))
                recentCollection.Remove(path);
            recentCollection.Add(path);
            while (recentCollection.Count > Settings.Default.MaxRecentFilesCount)
                recentCollection.RemoveAt(0);
            Settings.Default.Save();
        }

        /// <summary>
        /// Prunes missing files first, then loads the combo box newest first by inserting each
        /// stored entry at index 0.
        /// </summary>
        internal static void FillRecentList(PdfTargetKind recentListType, PathComboBox recentPathControl)
        {
            RemoveUnexistingValues(recentListType);
            StringCollection recentCollection = GetRecentCollection(recentListType);
            recentPathControl.Items.Clear();
            foreach (string s in recentCollection)
                recentPathControl.Items.Insert(0, s);
            // Config kinds also get their default file path (DefaultConfigPath or PreferencesPath)
            // placed above every recent entry.
            if (recentListType == PdfTargetKind.FormatterConfig ||
                recentListType == PdfTargetKind.ApplicationConfig)
            {
                string defaultEntry =
                    recentListType == PdfTargetKind.FormatterConfig ?
                    DefaultConfigPath : PreferencesPath;
                string currentEntry =
                    recentListType == PdfTargetKind.FormatterConfig ?
                    Settings.Default.MainFormCurrentFormatterConfigPath : Settings.Default.MainFormCurrentApplicationConfigPath;
                recentPathControl.Items.Insert(0, defaultEntry);
                // Selects the current config path when it is set and the file exists; otherwise it
                // selects the default entry.
                recentPathControl.State.Path = String.IsNullOrEmpty(currentEntry) || !File.Exists(currentEntry) ? defaultEntry : currentEntry;
            }
        }

        /// <summary>
        /// Rebuilds the menu newest first by walking the stored list backward. File entries show
        /// the last URI segment, the shell icon for the file and a tooltip with the URI's
        /// AbsolutePath. Other URIs show their LocalPath.
        /// </summary>
        internal static void FillRecentMenu(PdfTargetKind recentListType, ToolStripMenuItem recentMenuItem)
        {
            RemoveUnexistingValues(recentListType);
            recentMenuItem.DropDownItems.Clear();
            recentMenuItem.Enabled = true;
            StringCollection recentCollection = GetRecentCollection(recentListType);
            ToolStripMenuItem item = new ToolStripMenuItem();
            for (int i = recentCollection.Count - 1; i > -1; i--)
            {
                // Parsing is expected to succeed because RemoveUnexistingValues has just removed
                // every entry the Uri constructor rejects.
                Uri uri = new Uri(recentCollection[i]);
                if (uri.IsFile)
                {
                    item = new ToolStripMenuItem(uri.Segments[uri.Segments.Length - 1]);
                    item.Image = (FileIconHelper.GetIcon(recentCollection[i], FileIconHelper.IconSize.Standard) as Icon).ToBitmap();
                    item.ToolTipText = uri.AbsolutePath;
                }
                else
                    item = new ToolStripMenuItem(uri.LocalPath);
                recentMenuItem.DropDownItems.Add(item);
            }
            // With no entries, the menu shows one disabled placeholder and the parent item is
            // disabled. It is enabled again by the next fill, which always starts by setting
            // Enabled to true.
            if (recentMenuItem.DropDownItems.Count == 0)
            {
                item = new ToolStripMenuItem("No items to show");
                item.Enabled = false;
                recentMenuItem.Enabled = false;
                recentMenuItem.DropDownItems.Add(item);
            }
        }

        /// <summary>
        /// This and the following properties pass straight through to one setting each. Every
        /// setter saves the whole settings store immediately, so repeated assignments write to disk
        /// each time.
        /// </summary>
        internal static string LastCustomIccProfilePath
        {
            get { return Settings.Default.MainFormOpenCustomICCProfileLastPath; }
            set { Settings.Default.MainFormOpenCustomICCProfileLastPath = value; Settings.Default.Save(); }
        }

        internal static string LastDigitalCertificatePath
        {
            get { return Settings.Default.MainFormOpenDigitalCertificateLastPath; }
            set { Settings.Default.MainFormOpenDigitalCertificateLastPath = value; Settings.Default.Save(); }
        }

        internal static string LastConfigDialogPath
        {
            get { return Settings.Default.MainFormOpenConfigDialogLastPath; }
            set { Settings.Default.MainFormOpenConfigDialogLastPath = value; Settings.Default.Save(); }
        }

        internal static string LastDocumentDialogPath
        {
            get { return Settings.Default.MainFormOpenDocumentDialogLastPath; }
            set { Settings.Default.MainFormOpenDocumentDialogLastPath = value; Settings.Default.Save(); }
        }

        internal static string LastStylesheetDialogPath
        {
            get { return Settings.Default.MainFormOpenStylesheetDialogLastPath; }
            set { Settings.Default.MainFormOpenStylesheetDialogLastPath = value; Settings.Default.Save(); }
        }

        internal static string LastBackgroundDialogPath
        {
            get { return Settings.Default.MainFormOpenBackgroundDialogLastPath; }
            set { Settings.Default.MainFormOpenBackgroundDialogLastPath = value; Settings.Default.Save(); }
        }

        internal static string LastFormatPath
        {
            get { return Settings.Default.MainFormFormatLastPath; }
            set { Settings.Default.MainFormFormatLastPath = value; Settings.Default.Save(); }
        }

        internal static string LastAddFilesDialogPath
        {
            get { return Settings.Default.FileMergerAddFilesDialogLastPath; }
            set { Settings.Default.FileMergerAddFilesDialogLastPath = value; Settings.Default.Save(); }
        }

        internal static string LastAssociateStylesheetDialogPath
        {
            get { return Settings.Default.FileMergerAssociateStylesheetDialogLastPath; }
            set { Settings.Default.FileMergerAssociateStylesheetDialogLastPath = value; Settings.Default.Save(); }
        }

        internal static string LastMergeDialogPath
        {
            get { return Settings.Default.FileMergerMergeDialogLastPath; }
            set { Settings.Default.FileMergerMergeDialogLastPath = value; Settings.Default.Save(); }
        }

        internal static string LastAddFoldersDialogPath
        {
            get { return Settings.Default.FileMergerAddFoldersDialogLastPath; }
            set { Settings.Default.FileMergerAddFoldersDialogLastPath = value; Settings.Default.Save(); }
        }

        internal static string LastScanFoldersDialogPath
        {
            get { return Settings.Default.FileMergerScanFoldersDialogLastPath; }
            set { Settings.Default.FileMergerScanFoldersDialogLastPath = value; Settings.Default.Save(); }
        }

        internal static string LastMergerBackgroundDialogPath
        {
            get { return Settings.Default.FileMergerOpenBackgroundDialogLastPath; }
            set { Settings.Default.FileMergerOpenBackgroundDialogLastPath = value; Settings.Default.Save(); }
        }

        internal static string LastTransformSourceDialogPath
        {
            get { return Settings.Default.MainFormTransformOpenSourceDialogLastPath; }
            set { Settings.Default.MainFormTransformOpenSourceDialogLastPath = value; Settings.Default.Save(); }
        }

        internal static string LastTransformSaveDestinationPath
        {
            get { return Settings.Default.MainFormTransformSaveDestinationDialogLastPath; }
            set { Settings.Default.MainFormTransformSaveDestinationDialogLastPath = value; Settings.Default.Save(); }
        }

        internal static string LastTransformStylesheetDialogPath
        {
            get { return Settings.Default.MainFormTransformOpenStylesheetDialogLastPath; }
            set { Settings.Default.MainFormTransformOpenStylesheetDialogLastPath = value; Settings.Default.Save(); }
        }

        internal static string LastFormatOutputFolderPath
        {
            get { return Settings.Default.FileMergerFormatOutputFolderLastPath; }
            set { Settings.Default.FileMergerFormatOutputFolderLastPath = value; Settings.Default.Save(); }
        }

        /// <summary>
        /// FillRecentList reads these current selections to decide which entry the config combo
        /// boxes show.
        /// </summary>
        internal static string CurrentFormatterConfigPath
        {
            get { return Settings.Default.MainFormCurrentFormatterConfigPath; }
            set { Settings.Default.MainFormCurrentFormatterConfigPath = value; Settings.Default.Save(); }
        }

        internal static string CurrentApplicationConfigPath
        {
            get { return Settings.Default.MainFormCurrentApplicationConfigPath; }
            set { Settings.Default.MainFormCurrentApplicationConfigPath = value; Settings.Default.Save(); }
        }

        /// <summary>
        /// Filter indexes are stored as given; nothing here checks them against the number of
        /// filters in a dialog.
        /// </summary>
        internal static int LastDigitalCertificateFilterIndex
        {
            get { return Settings.Default.MainFormOpenDigitalCertificateLastFilterIndex; }
            set { Settings.Default.MainFormOpenDigitalCertificateLastFilterIndex = value; Settings.Default.Save(); }
        }

        internal static int LastFormatterConfigFilterIndex
        {
            get { return Settings.Default.MainFormOpenFormatterConfigDialogLastFilterIndex; }
            set { Settings.Default.MainFormOpenFormatterConfigDialogLastFilterIndex = value; Settings.Default.Save(); }
        }

        internal static int LastApplicationConfigFilterIndex
        {
            get { return Settings.Default.MainFormOpenApplicationConfigDialogLastFilterIndex; }
            set { Settings.Default.MainFormOpenApplicationConfigDialogLastFilterIndex = value; Settings.Default.Save(); }
        }

        internal static int SaveFormatterConfigFilterIndex
        {
            get { return Settings.Default.MainFormSaveFormatterConfigDialogLastFilterIndex; }
            set { Settings.Default.MainFormSaveFormatterConfigDialogLastFilterIndex = value; Settings.Default.Save(); }
        }

        internal static int SaveApplicationConfigFilterIndex
        {
            get { return Settings.Default.MainFormSaveApplicationConfigDialogLastFilterIndex; }
            set { Settings.Default.MainFormSaveApplicationConfigDialogLastFilterIndex = value; Settings.Default.Save(); }
        }

        internal static int FormatFilterIndex
        {
            get { return Settings.Default.MainFormFormatDialogLastFilterIndex; }
            set { Settings.Default.MainFormFormatDialogLastFilterIndex = value; Settings.Default.Save(); }
        }

        internal static int TransformSaveDestinationFilterIndex
        {
            get { return Settings.Default.MainFormTransformSaveDestinationDialogLastFilterIndex; }
            set { Settings.Default.MainFormTransformSaveDestinationDialogLastFilterIndex = value; Settings.Default.Save(); }
        }

        internal static int TransformSourceFilterIndex
        {
            get { return Settings.Default.MainFormTransformOpenSourceDialogLastFilterIndex; }
            set { Settings.Default.MainFormTransformOpenSourceDialogLastFilterIndex = value; Settings.Default.Save(); }
        }

        internal static int TransformStylesheetFilterIndex
        {
            get { return Settings.Default.MainFormTransformOpenStylesheetDialogLastFilterIndex; }
            set { Settings.Default.MainFormTransformOpenStylesheetDialogLastFilterIndex = value; Settings.Default.Save(); }
        }

        internal static int StylesheetFilterIndex
        {
            get { return Settings.Default.MainFormOpenStylesheetDialogLastFilterIndex; }
            set { Settings.Default.MainFormOpenStylesheetDialogLastFilterIndex = value; Settings.Default.Save(); }
        }

        internal static int DocumentFilterIndex
        {
            get { return Settings.Default.MainFormOpenDocumentDialogLastFilterIndex; }
            set { Settings.Default.MainFormOpenDocumentDialogLastFilterIndex = value; Settings.Default.Save(); }
        }

        internal static int BackgroundFilterIndex
        {
            get { return Settings.Default.MainFormOpenBackgroundDialogLastFilterIndex; }
            set { Settings.Default.MainFormOpenBackgroundDialogLastFilterIndex = value; Settings.Default.Save(); }
        }

        internal static int AssociateStylesheetFilterIndex
        {
            get { return Settings.Default.FileMergerAssociateStylesheetDialogLastFilterIndex; }
            set { Settings.Default.FileMergerAssociateStylesheetDialogLastFilterIndex = value; Settings.Default.Save(); }
        }

        internal static int AddFilesFilterIndex
        {
            get { return Settings.Default.FileMergerAddFilesDialogLastFilterIndex; }
            set { Settings.Default.FileMergerAddFilesDialogLastFilterIndex = value; Settings.Default.Save(); }
        }

        internal static int MergerBackgroundFilterIndex
        {
            get { return Settings.Default.FileMergerOpenBackgroundDialogLastFilterIndex; }
            set { Settings.Default.FileMergerOpenBackgroundDialogLastFilterIndex = value; Settings.Default.Save(); }
        }

        internal static int MergeFilterIndex
        {
            get { return Settings.Default.FileMergerMergeDialogLastFilterIndex; }
            set { Settings.Default.FileMergerMergeDialogLastFilterIndex = value; Settings.Default.Save(); }
        }

        internal static int CustomIccProfileFilterIndex
        {
            get { return Settings.Default.MainFormOpenCustomICCProfileLastFilterIndex; }
            set { Settings.Default.MainFormOpenCustomICCProfileLastFilterIndex = value; Settings.Default.Save(); }
        }

        /// <summary>
        /// Resolves to the Help subfolder of the application's base directory, whether or not the
        /// file is there.
        /// </summary>
        internal static string UserGuidePath
        {
            get
            {
                string helpDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help");
                return Path.Combine(helpDir, "Dalronia Xml2PDF Workstation 2009 User's Guide.chm");
            }
        }

        /// <summary>
        /// Built as CommonApplicationData, then company, then product, then Conf. Trailing dots are
        /// trimmed from both names, since Windows drops trailing dots from folder names.
        /// </summary>
        internal static string ConfigDirectory
        {
            get
            {
                string commonConfDirectory =
                    Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), GetNameWithoutTrailingDots(Application.CompanyName));
                commonConfDirectory =
                    Path.Combine(commonConfDirectory, GetNameWithoutTrailingDots(Application.ProductName));
                return Path.Combine(commonConfDirectory, "Conf");
            }
        }

        /// <summary>
        /// Strips every trailing dot, so "Name..." becomes "Name". The name must contain at least
        /// one character that is not a dot, because the loop indexes the last character of whatever
        /// remains.
        /// </summary>
        private static string GetNameWithoutTrailingDots(string name)
        {
            string result = name;
            while (result[result.Length - 1] == '.')
				result = result.Substring(0, result.Length - 1);
	        return result;
        }

        internal static string DefaultConfigFileName { get { return "default.conf"; } }

        internal static string PreferencesFileName { get { return "preferences.xml"; } }

        /// <summary>
        /// Both paths are recomputed from ConfigDirectory on each read; nothing here creates the
        /// directory or checks that the file exists.
        /// </summary>
        internal static string DefaultConfigPath { get { return Path.Combine(ConfigDirectory, DefaultConfigFileName); } }

        internal static string PreferencesPath { get { return Path.Combine(ConfigDirectory, PreferencesFileName); } }

        /// <summary>
        /// Negative values are ignored, leaving the stored limit unchanged. A value of 0 is
        /// accepted and makes AddRecent keep no entries.
        /// </summary>
        internal static int MaxRecentFilesCount
        {
            get { return Settings.Default.MaxRecentFilesCount; }
            set
            {
                if (value >= 0)
                {
                    Settings.Default.MaxRecentFilesCount = value;
                    Settings.Default.Save();
                }
            }
        }

        internal static bool OpenInAssociatedApplication
        {
            get { return Settings.Default.MainFormOpenInAssociatedApplication; }
            set { Settings.Default.MainFormOpenInAssociatedApplication = value; Settings.Default.Save(); }
        }

        /// <summary>
        /// Stored as a plain string; nothing here checks that it names a known output format.
        /// </summary>
        internal static string FileMergerLastOutputFormat
        {
            get { return Settings.Default.FileMergerLastOutputFormat; }
            set { Settings.Default.FileMergerLastOutputFormat = value; Settings.Default.Save(); }
        }

        internal static bool PDFMode
        {
            get { return Settings.Default.PDFMode; }
            set { Settings.Default.PDFMode = value; Settings.Default.Save(); }
        }

        /// <summary>
        /// The Windows system folder joined with spool\drivers\color, the standard location of
        /// installed color profiles. The parts are joined by plain concatenation with a backslash
        /// rather than by Path.Combine.
        /// </summary>
        internal static string ColorProfileDirectory
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\spool\\drivers\\color";
            }
        }

        /// <summary>
        /// These are embedded manifest resource names made of the namespace, the Resources folder
        /// and the file name. They must match the project's resources exactly to be found by a
        /// manifest resource lookup.
        /// </summary>
        internal static string WarnIconResource { get { return "Dalronia.Xml2PDF.Workstation2009.Resources.warn_16.png"; } }

        internal static string Type1IconResource { get { return "Dalronia.Xml2PDF.Workstation2009.Resources.type1_16.png"; } }

        internal static string LockIconResource { get { return "Dalronia.Xml2PDF.Workstation2009.Resources.lock_16.png"; } }

        internal static string CertificateIconResource { get { return "Dalronia.Xml2PDF.Workstation2009.Resources.certificate_16.png"; } }

        internal static string RememberStylesheetIconResource { get { return "Dalronia.Xml2PDF.Workstation2009.Resources.remember_stylesheet_16.png"; } }
    }
}
