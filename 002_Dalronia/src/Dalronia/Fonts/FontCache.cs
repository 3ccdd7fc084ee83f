/*
 * Keeps a list of font folders and a word index over their fonts for name lookups. Each font name
 * is split into words by StyleKey and trailing style words are stripped. The font is then entered
 * under every non-empty ordered subset of the remaining words, scored by the share of the name's
 * length those words cover. Find sums these scores over the subsets of a query key and caches the
 * sorted result in lookups. Add and Remove patch the index per folder, while Refresh rebuilds it
 * from scratch when any folder reports a change. Fonts gives a flattened, sorted list of all
 * fonts, rebuilt lazily after folder changes, and the cache reads and writes itself as a
 * fonts-cache XML element.
 */
using System;
using System.Runtime;
using System.Collections.Generic;
using System.Xml;
using System.Text;
using Dalronia.Binary;
using Dalronia.IO;

namespace Dalronia.Fonts
{
    internal class FontCache:ICloneable<FontCache>,ICloneable
    {
        /// <summary>
        /// Source of CachedFont IDs; each CachedFont built for this cache increments it.
        /// </summary>
        internal int NextId;
        public FontCache()
        {
            // An empty cache has an empty font list that is already valid.
            fontsValid = true;
        }
        private FontCache(FontCache other)
        {
            // The clone gets the same folder objects and builds its own index, lookups and font
            // list from them through Add.
            foreach (ResolverFactory folder in other.folders)
            {
                Add(folder);
            }
        }
        /// <summary>
        /// Moves to the last node of the current node, past the content of non-empty elements.
        /// </summary>
        private static void SkipNode(XmlReader reader)
        {
            if(reader.NodeType==XmlNodeType.Element && !reader.IsEmptyElement)
            {
                int depth=reader.Depth;
                // Stops on the node whose depth is back at the element's, its end element, so the
                // caller's next Read moves past it. Non-element nodes and empty elements are left
                // for that Read alone.
                while(reader.Read() && reader.Depth>depth)
                {
                }
            }
        }
        /// <summary>
        /// Must split the name the same way IndexFont did to find the same keys. Style words are
        /// stripped and the Arial and Helvetica entries removed as IndexFont added them. Find
        /// results already cached in lookups are left untouched.
        /// </summary>
        private void RemoveFromIndex(CachedFont font)
        {
            if (string.IsNullOrEmpty(font.Name))
            {
                return;
            }
            StyleKey name=new StyleKey(font.Name,false);
            StyleKey.StyleResolver resolver=new StyleKey.StyleResolver(name);
            if(!object.ReferenceEquals(name.Parts,resolver.Parts))
            {
                name.Set(resolver.Parts);
            }
            foreach (int part in name.Parts)
            {
                switch (part)
                {
                    case 1:
                        RemoveFromKey(new StyleKey(2), font);
                        break;
                    case 2:
                        RemoveFromKey(new StyleKey(1), font);
                        break;
                }
            }
            // Visits the same masks 1 to 2^n-1 as IndexFont. Per key it removes one entry, the
            // last one that matches, and leaves emptied lists in the index.
            for (int limit = 1 << name.Count, mask = 1; mask < limit; mask++)
            {
                StyleKey key=new StyleKey(name, mask);
                List<WeightedFont> list;
                if (index.TryGetValue(key, out list))
                {
                    int found = -1;
                    for (int j = 0; j < list.Count; j++)
                    {
                        if (list[j].Equals(font))
                        {
                            found = j;
                        }
                    }
                    if (found != -1)
                    {
                        list.RemoveAt(found);
                    }
                }
            }
        }
        private void RemoveFromKey(StyleKey key, CachedFont font)
        {
            List<WeightedFont> list;
            if (index.TryGetValue(key, out list))
            {
                // Scans from the end and removes only one entry, the last one that matches.
                for (int j = list.Count - 1; j >= 0; j--)
                {
                    if (list[j].Equals(font))
                    {
                        list.RemoveAt(j);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Creates a key's list on first use. There is no duplicate check, so indexing a font twice
        /// enters it twice.
        /// </summary>
        private void AddToIndex(StyleKey key, int score, CachedFont font)
        {
            List<WeightedFont> list;
            if(!index.TryGetValue(key, out list))
            {
                index[key] = list = new List<WeightedFont>();
            }
            list.Add(new WeightedFont(score, font, true));
        }
        private void IndexFont(CachedFont font)
        {
            if (string.IsNullOrEmpty(font.Name))
            {
                return;
            }
            StyleKey name=new StyleKey(font.Name,false);
            StyleKey.StyleResolver resolver=new StyleKey.StyleResolver(name);
            // The resolver returns a different list only when trailing style words were stripped.
            // Its weight, style and stretch are not used here, only the shortened name.
            if(!object.ReferenceEquals(name.Parts,resolver.Parts))
            {
                name.Set(resolver.Parts);
            }
            int total=0;
            int[] array=new int[name.Count];
            // Word lengths come from StyleKey's length table. For Times New Roman, roman is
            // stripped, leaving times (5) and new (3), total 8.
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = StyleKey.GetLength(name.Parts[i]);
                total += array[i];
            }
            // A name containing arial is also entered under the single key helvetica, and the
            // reverse, with score 80/total in integer division: Arial alone (total 5) gets 16,
            // Helvetica (total 9) gets 8.
            foreach (int part in name.Parts)
            {
                switch (part)
                {
                    case 1:
                        AddToIndex(new StyleKey(2), 80 / total, font);
                        break;
                    case 2:
                        AddToIndex(new StyleKey(1), 80 / total, font);
                        break;
                }
            }

            // Each mask j from 1 to 2^n-1 selects a subset of words in name order, scored 100
            // times their combined length over total, truncated. Continuing the example: times
            // gets 500/8 = 62, new gets 300/8 = 37, and times new gets 100.
            for (int i = 1 << array.Length, j = 1; j < i; j++)
            {
                StyleKey key=new StyleKey(name, j);
                int length=0;
                int bit=1;
                for (int k = 0; k < array.Length; k++)
                {
                    if ((bit & j) != 0)
                    {
                        length += array[k];
                    }
                    bit <<= 1;
                }
                AddToIndex(key, 100 * length / total, font);
            }
        }
        internal List<WeightedFont> Find(StyleKey key)
        {
            List<WeightedFont> list;
            lock (this)
            {
                if (lookups.TryGetValue(key, out list))
                {
                    return list;
                }
                // For keys of two or more words, each non-empty ordered subset of the query is
                // looked up and each font's scores are summed. Querying Times New gives the Times
                // New Roman font 62+37+100 = 199, while a font named Times gets 100. Subsets keep
                // word order, so New Times never matches the two-word entry.
                int limit = 1 << key.Count;
                if (limit > 2)
                {
                    Dictionary<CachedFont, double> dictionary = new Dictionary<CachedFont, double>();
                    for (int i = 1; i < limit; i++)
                    {
                        StyleKey subKey = new StyleKey(key, i);
                        List<WeightedFont> matches;
                        if (index.TryGetValue(subKey, out matches))
                        {
                            foreach (WeightedFont entry in matches)
                            {
                                double score;
                                if (dictionary.TryGetValue(entry.Font, out score))
                                {
                                    dictionary[entry.Font] = score + entry.Score;
                                }
                                else
                                {
                                    dictionary[entry.Font] = entry.Score;
                                }
                            }
                        }
                    }
                    list = new List<WeightedFont>();
                    foreach (KeyValuePair<CachedFont, double> pair in dictionary)
                    {
                        list.Add(new WeightedFont(pair.Value, pair.Key, true));
                    }
                }
                else
                {
                    // With zero or one word, the index's own list is returned and stored in
                    // lookups. The Sort below therefore reorders that index list in place, and
                    // later AddToIndex calls append to the same object.
                    if (!index.TryGetValue(key, out list))
                    {
                        list = new List<WeightedFont>();
                    }
                }
                list.Sort();
                // Add, Remove and Refresh clear the cache when folders change.
                lookups.Add(key, list);
            }
            return list;
        }
        /// <summary>
        /// Folders in the order they were added; Fonts, Save and Refresh walk them in this order.
        /// </summary>
        private System.Collections.Generic.List<ResolverFactory> folders=new List<ResolverFactory>();
        /// <summary>
        /// Returns the live list. Adding to it directly bypasses Add, so that folder's fonts are
        /// not indexed and lookups is not cleared.
        /// </summary>
        internal List<ResolverFactory> Folders
        {
            get
            {
                return folders;
            }
        }
        public static FontCache Create(URI uri)
        {
            XmlReader reader=uri.CreateReader();
            try
            {
                return Create(reader, uri.Stream);
            }
            finally
            {
                // The reader is closed only when the URI says so; otherwise it is left open for
                // its owner.
                if(uri.ShouldClose)
                    reader.Close();
            }
        }
        public static FontCache Create(XmlReader reader,OutputStream stream)
        {
            // Skips leading non-element nodes. A document with no element, a root not named
            // fonts-cache, or an empty fonts-cache element each yields null rather than an empty
            // cache.
            while(reader.NodeType!=XmlNodeType.Element)
            {
                if(!reader.Read())
                {
                    return null;
                }
            }
            if(reader.LocalName!="fonts-cache")
            {
                return null;
            }
            if(reader.IsEmptyElement)
            {
                return null;
            }
            FontCache inst=new FontCache();
            while(reader.Read())
            {
                switch(reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if(reader.LocalName=="fonts-folder")
                        {
                            // A folder element that the factory turns into null is skipped without
                            // failing the load.
                            ResolverFactory folder=ResolverFactory.Create(reader,stream,inst);
                            if (folder != null)
                            {
                                inst.Add(folder);
                            }
                        }
                        else
                        {
                            // Unknown child elements are skipped together with their content.
                            SkipNode(reader);
                        }
                        break;
                    case XmlNodeType.EndElement:
                        // The first end element at this level closes fonts-cache. Folders are
                        // refreshed before returning, which rebuilds the index if any folder
                        // reports a change.
                        inst.Refresh(stream);
                        return inst;
                    default:
                        SkipNode(reader);
                        break;
                }
            }
            // Reached only when the input ends before the closing tag; the folders read so far are
            // kept and refreshed.
            inst.Refresh(stream);
            return inst;
        }
        public void Add(ResolverFactory folder)
        {
            // Null is ignored. The same folder can be added twice, and its fonts are then indexed
            // twice.
            if(folder==null)
            {
                return;
            }
            folders.Add(folder);
            // The index is updated in place here, and Find results already cached in lookups are
            // dropped.
            fontsValid = false;
            lookups.Clear();
            foreach (CachedFont font in folder.Fonts)
            {
                IndexFont(font);
            }
        }
        public void Remove(string path)
        {
            // Matches the first folder whose path equals the argument exactly; with no match,
            // nothing changes.
            int found=-1;
            for (int i = 0; i < folders.Count; i++)
            {
                if(folders[i].Path==path)
                {
                    found = i;
                    break;
                }
            }
            if(found!=-1)
            {
                // Fonts are taken out of the index before the folder is dropped, while its font
                // list is still reachable.
                foreach (CachedFont font in folders[found].Fonts)
                {
                    RemoveFromIndex(font);
                }
                folders.RemoveAt(found);
                fontsValid = false;
                lookups.Clear();
            }
        }
        public void Save( string fileName)
        {
            // Writes fileName as UTF-8, and the writer is disposed even if saving throws.
            using (XmlTextWriter writer = new XmlTextWriter(fileName,Encoding.UTF8))
            {
                this.Save(writer);
            }
        }
        public void Save(XmlTextWriter writer)
        {
            writer.WriteStartElement("fonts-cache");
            foreach (ResolverFactory folder in folders)
            {
                folder.Save(writer);
            }
            writer.WriteEndElement();
            writer.Flush();
        }
        /// <summary>
        /// False whenever the folders change; the Fonts getter rebuilds its list on the next
        /// access.
        /// </summary>
        private bool fontsValid;
        private List<CachedFont> fonts=new List<CachedFont>();
        internal List<CachedFont> Fonts
        {
            get
            {
                lock(this)
                {
                    if(!fontsValid)
                    {
                        // A new list is built rather than clearing the old one, so a list handed
                        // out earlier keeps its contents.
                        fonts=new List<CachedFont>();
                        foreach (ResolverFactory folder in folders)
                        {
                            foreach (CachedFont font in folder.Fonts)
                            {
                                fonts.Add(font);
                            }
                        }
                        // Ordered by CachedFont.CompareTo: higher Rank first, then by name.
                        fonts.Sort();
                        fontsValid = true;
                    }
                    return fonts;
                }
            }
        }
        /// <summary>
        /// Maps a word-subset key to its scored fonts. IndexFont and RemoveFromIndex maintain it,
        /// and Refresh rebuilds it.
        /// </summary>
        private readonly Dictionary<StyleKey, List<WeightedFont>> index = new Dictionary<StyleKey, List<WeightedFont>>();
        /// <summary>
        /// Find results keyed by the query key.
        /// </summary>
        internal Dictionary<StyleKey, List<WeightedFont>> lookups = new Dictionary<StyleKey, List<WeightedFont>>();
        public void Refresh(OutputStream stream)
        {
            // Each folder can set changed through the ref argument. It starts false, so one
            // folder's change is enough to trigger the rebuild.
            bool changed = false;
            foreach (ResolverFactory folder in folders)
            {
                folder.Refresh(ref changed, stream, this);
            }
            if (changed)
            {
                fontsValid = false;
            }
            if (changed)
            {
                // The index is rebuilt from every folder rather than patched, and cached Find
                // results are dropped.
                index.Clear();
                lookups.Clear();
                foreach (ResolverFactory folder in folders)
                {
                    foreach (CachedFont font in folder.Fonts)
                    {
                        IndexFont(font);
                    }
                }
            }
        }

        public FontCache Clone()
        {
            return new FontCache(this);
        }

        object System.ICloneable.Clone()
        {
            return this.Clone();
        }
    }
}
