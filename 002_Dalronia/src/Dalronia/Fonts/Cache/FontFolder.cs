/*
 * Holds the font faces found in one directory, in the installed system fonts, or in a fixed set of
 * PDF Type 1 faces. Faces are keyed so that a later refresh can reuse them: single files by their
 * path, collection faces by path plus "Collection Index = " plus their position, and PDF Type 1
 * faces by "PDF Type1 Font " plus name. A folder is built by scanning, or read back from the XML
 * that Save writes. Refresh compares file times with lastUpdate, keeps cached faces for older
 * files, reloads newer ones and reports any change through its ref flag.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Dalronia.IO;

using System.Xml;

namespace Dalronia.Fonts.Cache
{
    using FontRegistry = Dalronia.Fonts.InstalledFontFinder;

    /// <summary>
    /// Represents physical font folder and store all fonts in that folder
    /// </summary>
    internal class FontFolder : IEquatable<FontFolder>
    {
        /// <summary>
        /// Pseudo paths for the two special folders. Refresh tests folderPath against
        /// SystemFontsPath to choose the installed-font branch.
        /// </summary>
        private const string SystemFontsPath = "System Fonts";
        private const string CollectionIndexPrefix = "Collection Index = ";
        private const string PdfType1FontsPath = "PDF Type1 Fonts";
        private const string PdfType1FontPrefix = "PDF Type1 Font ";

        /// <summary>
        /// Built on the first request and then shared by every caller, whatever cache later calls
        /// pass.
        /// </summary>
        private static FontFolder pdfType1Folder;

        private string folderPath;
        /// <summary>
        /// Time of the last scan or refresh. Files written before it are treated as unchanged, and
        /// their cached faces are reused.
        /// </summary>
        private DateTime lastUpdate;
        private Dictionary<string, FontFace> fonts = new Dictionary<string, FontFace>();

        private FontFolder()
        {
        }

        private void AddPdfType1Font(FontFace font)
        {
            fonts.Add(PdfType1FontPrefix + font.Name, font);
        }

        /// <summary>
        /// Faces without a path are dropped. A second face with a path already present makes
        /// Dictionary.Add throw.
        /// </summary>
        private void AddFont(FontFace font)
        {
            if (!string.IsNullOrEmpty(font.Location.Path))
            {
                fonts.Add(font.Location.Path, font);
            }
        }

        /// <summary>
        /// The index is the face's position in the list, so the third face of a.ttc is keyed
        /// "a.ttcCollection Index = 2". KeepCollection and AddSaved build keys in this same format.
        /// </summary>
        private void AddCollection(List<FontFace> collection)
        {
            for (int index = 0; index < collection.Count; index++)
            {
                fonts.Add(
                    collection[index].Location.Path + CollectionIndexPrefix + index,
                    collection[index]);
            }
        }

        /// <summary>
        /// Copies the entries for indexes 0, 1, 2 and so on into target and stops at the first
        /// missing index. It therefore returns true only when index 0 was cached.
        /// </summary>
        private bool KeepCollection(string path, Dictionary<string, FontFace> target)
        {
            FontFace cached;
            int index = 0;
            while (fonts.TryGetValue(path + CollectionIndexPrefix + index, out cached))
            {
                target.Add(path + CollectionIndexPrefix + index, cached);
                index++;
            }
            return index != 0;
        }

        /// <summary>
        /// Keys faces as AddCollection does, using each face's own Location.Path. It returns false
        /// when the load yields null or no faces, so the caller marks no change.
        /// </summary>
        private static bool LoadCollectionInto(URI uri, FontCache cache, Dictionary<string, FontFace> target)
        {
            List<FontFace> collection = FontFace.LoadCollection(uri, cache);
            if (collection == null)
            {
                return false;
            }
            for (int index = 0; index < collection.Count; index++)
            {
                target.Add(collection[index].Location.Path + CollectionIndexPrefix + index, collection[index]);
            }
            return collection.Count != 0;
        }

        /// <summary>
        /// The reader is left on the last node of the skipped item, so the caller's next Read
        /// moves to the node after it.
        /// </summary>
        private static void SkipNode(XmlReader reader)
        {
            if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
            {
                // ReadSubtree followed by Close consumes the element's children. For empty
                // elements and other node types, the reader is already on the last node.
                reader.ReadSubtree().Close();
            }
        }

    
        /// <summary>
        /// Gets amount of font in folder
        /// </summary>
        public int Count
        {
            get { return fonts.Count; }
        }

        /// <summary>
        /// Gets the path of the folder
        /// </summary>
        public string Path
        {
            get { return folderPath; }
        }

        /// <summary>
        /// Each installed path is resolved to a URI, and non-file URIs are skipped. A font file
        /// adds one face and a collection adds all of its faces; files that fail to load are left
        /// out. lastUpdate is set before scanning, so Refresh reloads any file written during the
        /// scan.
        /// </summary>
        public static FontFolder FromSystemFonts(ResourceResolver resolver, FontCache cache)
        {
            FontFolder holder = new FontFolder();
            holder.folderPath = SystemFontsPath;
            holder.lastUpdate = DateTime.Now;
            foreach (string path in FontRegistry.GetInstalledFontFiles().Keys)
            {
                URI uri = resolver.Create(path);
                if (uri.IsFile)
                {
                    if (FontFace.IsFontFile(uri))
                    {
                        FontFace font = FontFace.Create(uri, cache);
                        if (font != null)
                        {
                            holder.AddFont(font);
                        }
                    }
                    else if (FontFace.IsFontCollection(uri))
                    {
                        List<FontFace> collection = FontFace.LoadCollection(uri, cache);
                        if (collection != null && collection.Count != 0)
                        {
                            holder.AddCollection(collection);
                        }
                    }
                }
            }
            return holder;
        }

        public static FontFolder GetPdfType1Folder(FontCache cache)
        {
            if (pdfType1Folder == null)
            {
                pdfType1Folder = new FontFolder();
                pdfType1Folder.folderPath = PdfType1FontsPath;
                pdfType1Folder.lastUpdate = DateTime.Now;
                // One face is created for each GlyphFormat value from 0 through 13, cast from the
                // loop counter.
                for (int i = 0; i < 14; i++)
                {
                    pdfType1Folder.AddPdfType1Font(FontFace.Create((GlyphFormat)i, cache));
                }
            }

            return pdfType1Folder;
        }

        /// <summary>
        /// Expects the reader on the folder's start element. Returns null when the path attribute
        /// is missing or names a directory that does not exist. An absent or unparsable last-update
        /// leaves lastUpdate at DateTime.MinValue, which makes Refresh reload every file.
        /// </summary>
        public static FontFolder Create(XmlReader reader,
            ResourceResolver resolver, FontCache cache)
        {
            FontFolder holder = new FontFolder();
            // The attributes are read and the reader returns to the start tag;
            // IsEmptyElement is checked after this point.
            if (reader.MoveToFirstAttribute())
            {
                do
                {
                    if (reader.LocalName == FontNameMap.LastUpdateAttribute)
                    {
                        DateTime.TryParse(reader.Value,
                            out holder.lastUpdate);
                    }
                    else if (reader.LocalName == FontNameMap.Path)
                    {
                        holder.folderPath = reader.Value;
                    }
                }
                while (reader.MoveToNextAttribute());
                reader.MoveToElement();
            }

            if (holder.folderPath == null ||
                !Directory.Exists(holder.folderPath))
            {
                return null;
            }

            // An empty element has no children, so reading on would move past this folder into the
            // content that follows it.
            if (reader.IsEmptyElement)
            {
                return holder;
            }
            List<FontFace> saved = new List<FontFace>();
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.LocalName == FontNameMap.Font)
                        {
                            // FontFace.Create reads past the element when it has attributes and
                            // stays on it otherwise; reading it through a subtree leaves the
                            // reader on the element's last node in both cases, so the next Read
                            // moves to its sibling.
                            FontFace font;
                            using (XmlReader element = reader.ReadSubtree())
                            {
                                element.Read();
                                font = FontFace.Create(element, resolver, cache);
                            }
                            if (font != null)
                            {
                                saved.Add(font);
                            }
                        }
                        else
                        {
                            SkipNode(reader);
                        }
                        break;
                    // Every child is consumed whole, so the first end tag met is the folder's own.
                    // AddSaved runs only here, once it can count how many faces share each path.
                    case XmlNodeType.EndElement:
                        holder.AddSaved(saved);
                        return holder;
                    default:
                        SkipNode(reader);
                        break;
                }
            }
            holder.AddSaved(saved);
            return holder;
        }

        /// <summary>
        /// Adds the faces read from a saved folder. The faces of one collection file share its
        /// path, so they are keyed as AddCollection keys them, by their order in the file.
        /// </summary>
        private void AddSaved(List<FontFace> saved)
        {
            // The first pass counts faces per path. Paths a.ttf, b.ttc and b.ttc give counts of 1
            // and 2, so a.ttf is keyed by its path and the two b.ttc faces get indexes 0 and 1 in
            // saved order. A null path is counted as an empty string.
            Dictionary<string, int> counts = new Dictionary<string, int>();
            foreach (FontFace font in saved)
            {
                int count;
                counts.TryGetValue(font.Location.Path ?? string.Empty, out count);
                counts[font.Location.Path ?? string.Empty] = count + 1;
            }
            Dictionary<string, int> next = new Dictionary<string, int>();
            foreach (FontFace font in saved)
            {
                string path = font.Location.Path ?? string.Empty;
                if (counts[path] == 1 || path.Length == 0)
                {
                    AddFont(font);
                    continue;
                }
                int index;
                next.TryGetValue(path, out index);
                next[path] = index + 1;
                fonts.Add(path + CollectionIndexPrefix + index, font);
            }
        }


        /// <summary>
        /// Performs the same per-file scan as FromSystemFonts, over the files the resolver lists
        /// for the directory. The directory's existence is not checked here.
        /// </summary>
        public static FontFolder Create(string directory,
            ResourceResolver resolver, FontCache cache)
        {
            FontFolder holder =
                new FontFolder();
            holder.lastUpdate = DateTime.Now;
            holder.folderPath = directory;
            FontFace face;
            foreach (URI path in resolver.GetFiles(directory))
            {
                if (path.IsFile)
                {
                    if (FontFace.IsFontFile(path))
                    {
                        face = FontFace.Create(path, cache);
                        if (face != null)
                        {
                            holder.AddFont(face);
                        }
                    }
                    else if (FontFace.IsFontCollection(path))
                    {
                        List<FontFace> collection = FontFace.LoadCollection(path, cache);
                        if (collection != null && collection.Count != 0)
                        {
                            holder.AddCollection(collection);
                        }
                    }
                }
            }
            return holder;
        }

        /// <summary>
        /// Equality and GetHashCode both use only the path, so hashed collections treat two folders
        /// with the same path as one.
        /// </summary>
        public bool Equals(FontFolder other)
        {
            return folderPath == other.folderPath;
        }

        public override int GetHashCode()
        {
            return folderPath.GetHashCode();
        }

        /// <summary>
        /// changed is only ever set to true and never cleared, so one flag can be passed through
        /// several folders and tested once at the end.
        /// </summary>
        public void Refresh(ref bool changed, ResourceResolver resolver, FontCache cache)
        {
            FontFace cached;
            if (folderPath == SystemFontsPath)
            {
                ICollection<string> keys =
                    FontRegistry.GetInstalledFontFiles().Keys;
                Dictionary<string, FontFace> updated =
                    new Dictionary<string, FontFace>();
                foreach (string path in keys)
                {
                    // Cached faces, all faces of a collection file included, are kept when
                    // their file is older than the last refresh. Otherwise the file is reloaded
                    // and marked as changed. Files that are gone vanish, and the change in count
                    // flags this.
                    if (File.GetLastWriteTime(path) < lastUpdate)
                    {
                        if (fonts.TryGetValue(path, out cached))
                        {
                            updated.Add(path, cached);
                            continue;
                        }
                        if (KeepCollection(path, updated))
                        {
                            continue;
                        }
                    }
                    // Collections are recognized from the URI before single files are tried. A
                    // collection marks a change only if it yields at least one face.
                    URI uri = resolver.Create(path);
                    if (FontFace.IsFontCollection(uri))
                    {
                        if (LoadCollectionInto(uri, cache, updated))
                        {
                            changed = true;
                        }
                        continue;
                    }
                    FontFace face = FontFace.Create(uri, cache);
                    if (face != null)
                    {
                        updated.Add(path, face);
                        changed = true;
                    }
                }
                if (fonts.Count != updated.Count)
                {
                    changed = true;
                }
                fonts = updated;
                lastUpdate = DateTime.Now;
                return;
            }
            // A vanished directory empties the folder, and counts as a change only if the folder
            // held fonts.
            DirectoryInfo info =
                new DirectoryInfo(folderPath);
            if (!info.Exists)
            {
                if (fonts.Count != 0)
                {
                    changed = true;
                    fonts.Clear();
                }
                lastUpdate = DateTime.Now;
                return;
            }
            // If the directory has not been written since the last update, the cached faces are
            // kept without listing its files.
            if (info.LastWriteTime <= lastUpdate)
            {
                lastUpdate = DateTime.Now;
                return;
            }
            Dictionary<string, FontFace> refreshed =
                new Dictionary<string, FontFace>();
            foreach (URI path in resolver.GetFiles(folderPath))
            {
                if (string.IsNullOrEmpty(path.Path))
                {
                    continue;
                }
                // Applies the same reuse-or-reload rule as the system branch, using the URI's
                // LastWriteTime.
                if (path.LastWriteTime < lastUpdate)
                {
                    if (fonts.TryGetValue(path.Path, out cached))
                    {
                        refreshed.Add(path.Path, cached);
                        continue;
                    }
                    if (KeepCollection(path.Path, refreshed))
                    {
                        continue;
                    }
                }
                if (FontFace.IsFontCollection(path))
                {
                    if (LoadCollectionInto(path, cache, refreshed))
                    {
                        changed = true;
                    }
                    continue;
                }
                FontFace face = FontFace.Create(path, cache);
                if (face != null)
                {
                    refreshed.Add(path.Path, face);
                    changed = true;
                }
            }
            if (fonts.Count != refreshed.Count)
            {
                changed = true;
            }
            // The dictionary is replaced as a whole, so faces for files not listed this time are
            // gone.
            fonts = refreshed;
            lastUpdate = DateTime.Now;
        }

        /// <summary>
        /// Writes the path and lastUpdate as attributes and each face as a child, which is the
        /// layout Create(XmlReader) reads back.
        /// </summary>
        public void Save(XmlTextWriter writer)
        {
            writer.WriteStartElement(FontNameMap.FontsFolderTag);
            writer.WriteAttributeString(FontNameMap.Path, folderPath);
            writer.WriteAttributeString(FontNameMap.LastUpdateAttribute, lastUpdate.ToString());
            foreach (FontFace holder in fonts.Values)
            {
                holder.Save(writer);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns a view of the current dictionary's values. Refresh replaces the dictionary, so a
        /// view taken before a refresh still shows the old faces.
        /// </summary>
        internal ICollection<FontFace> Fonts
        {
            get { return fonts.Values; }
        }
    }
}
