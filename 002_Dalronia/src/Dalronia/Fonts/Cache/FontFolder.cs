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
        private const string SystemFontsPath = "System Fonts";
        private const string CollectionIndexPrefix = "Collection Index = ";
        private const string PdfType1FontsPath = "PDF Type1 Fonts";
        private const string PdfType1FontPrefix = "PDF Type1 Font ";

        private static FontFolder pdfType1Folder;

        private string folderPath;
        private DateTime lastUpdate;
        private Dictionary<string, FontFace> fonts = new Dictionary<string, FontFace>();

        private FontFolder()
        {
        }

        private void AddPdfType1Font(FontFace font)
        {
            fonts.Add(PdfType1FontPrefix + font.Name, font);
        }

        private void AddFont(FontFace font)
        {
            // Faces with no path are silently dropped, because the path is the dictionary key.
            if (!string.IsNullOrEmpty(font.Location.Path))
            {
                fonts.Add(font.Location.Path, font);
            }
        }

        private void AddCollection(List<FontFace> collection)
        {
            // The key combines the file path, the prefix and the position, so faces from the same
            // collection file do not collide.
            for (int index = 0; index < collection.Count; index++)
            {
                fonts.Add(
                    collection[index].Location.Path + CollectionIndexPrefix + index,
                    collection[index]);
            }
        }

        /// <summary>
        /// Skip moves past the whole element. The extra Read then steps one more node, so the
        /// caller's next Read starts after that.
        /// </summary>
        private static void SkipNode(XmlReader reader)
        {
            if (!reader.IsEmptyElement)
            {
                reader.Skip();
            }
            reader.Read();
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

        /// <summary>
        /// Built once and shared by all callers; the creation is not locked, so two threads can
        /// each build a folder. It holds faces for the first 14 GlyphFormat values.
        /// </summary>
        public static FontFolder GetPdfType1Folder(FontCache cache)
        {
            if (pdfType1Folder == null)
            {
                pdfType1Folder = new FontFolder();
                pdfType1Folder.folderPath = PdfType1FontsPath;
                pdfType1Folder.lastUpdate = DateTime.Now;
                for (int i = 0; i < 14; i++)
                {
                    pdfType1Folder.AddPdfType1Font(FontFace.Create((GlyphFormat)i, cache));
                }
            }

            return pdfType1Folder;
        }

        public static FontFolder Create(XmlReader reader,
            ResourceResolver resolver, FontCache cache)
        {
            FontFolder holder = new FontFolder();
            // Read advances past the start tag only when the element has attributes;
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
                reader.Read();
            }

            // A folder with no path, or whose directory no longer exists, is dropped from the
            // cache and returns null.
            if (holder.folderPath == null ||
                !Directory.Exists(holder.folderPath))
            {
                return null;
            }

            if (reader.IsEmptyElement)
            {
                return holder;
            }
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.LocalName == FontNameMap.Font)
                        {
                            FontFace font = FontFace.Create(reader, resolver, cache);
                            if (font != null)
                            {
                                holder.AddFont(font);
                            }
                        }
                        else
                        {
                            SkipNode(reader);
                        }
                        break;
                    case XmlNodeType.EndElement:
                        // The end tag of the folder ends parsing, and the reader is left on it.
                        return holder;
                    default:
                        SkipNode(reader);
                        break;
                }
            }
            return holder;
        }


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
        /// Folders are equal by path alone; a null other throws.
        /// </summary>
        public bool Equals(FontFolder other)
        {
            return folderPath == other.folderPath;
        }

        public override int GetHashCode()
        {
            return folderPath.GetHashCode();
        }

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
                    // A cached face is kept when its file is older than the last refresh.
                    // Otherwise the face is reloaded and marked as changed. Files that are gone
                    // vanish, and the change in count flags this.
                    if (File.GetLastWriteTime(path) < lastUpdate &&
                        fonts.TryGetValue(path, out cached))
                    {
                        updated.Add(path, cached);
                        continue;
                    }
                    FontFace face = FontFace.Create(resolver.Create(path), cache);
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
            // If the directory has not been written since the last refresh, the cached list is
            // kept and only the timestamp moves forward.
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
                if (path.LastWriteTime < lastUpdate &&
                    fonts.TryGetValue(path.Path, out cached))
                {
                    refreshed.Add(path.Path, cached);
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
            fonts = refreshed;
            lastUpdate = DateTime.Now;
        }

        public void Save(XmlTextWriter writer)
        {
            writer.WriteStartElement(FontNameMap.FontsFolderTag);
            writer.WriteAttributeString(FontNameMap.Path, folderPath);
            // The time is written in the current culture's format and read back with
            // DateTime.TryParse. A failed parse leaves MinValue, which forces a full reload.
            writer.WriteAttributeString(FontNameMap.LastUpdateAttribute, lastUpdate.ToString());
            foreach (FontFace holder in fonts.Values)
            {
                holder.Save(writer);
            }
            writer.WriteEndElement();
        }

        internal ICollection<FontFace> Fonts
        {
            get { return fonts.Values; }
        }
    }
}
