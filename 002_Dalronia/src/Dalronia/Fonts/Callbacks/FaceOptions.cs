/*
 * Keeps an ordered set of font folders and a search index over their faces, read from and written
 * to a fonts-cache XML document. Each face is indexed under a key for every non-empty subset of
 * its name chain's tokens, scored by the share of the summed token lengths that subset holds.
 * GetScores answers a chain by merging the lists for each of its subsets and caches the answer.
 * Adding, removing or refreshing folders clears that cache and marks the flattened, sorted face
 * list for rebuilding on its next read.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Text;
using Dalronia.IO;

namespace Dalronia.Fonts.Callbacks {
    using CacheSource = Dalronia.ContentFile;
    public class FaceOptions : ICloneable<FaceOptions>, ICloneable {

        /// <summary>
        /// Folders in the order they were added; Faces and Save walk them in this order.
        /// </summary>
        private readonly List<FontFolder> folders = new List<FontFolder>();
        
        /// <summary>
        /// False whenever the folders change, telling Faces to rebuild its sorted list before
        /// returning it.
        /// </summary>
        private bool facesValid;
        internal int revision;
        private List<FontKey> faces = new List<FontKey>();

        /// <summary>
        /// Maps each subset key to every (score, face) entry added for it; indexing the same face
        /// twice leaves two entries.
        /// </summary>
        private readonly Dictionary<FontFamilyChain, List<FontRunScore>> index =
            new Dictionary<FontFamilyChain, List<FontRunScore>>();

        /// <summary>
        /// Lists already returned by GetScores, keyed by the requested chain; cleared on every
        /// folder change so stale lists are not handed out.
        /// </summary>
        internal Dictionary<FontFamilyChain, List<FontRunScore>> resultCache =
            new Dictionary<FontFamilyChain, List<FontRunScore>>();

        /// <summary>
        /// Starts valid because the empty faces list already matches the empty folder list.
        /// </summary>
        public FaceOptions() {
            facesValid = true;
        }

        #region Clone constructor
        /// <summary>
        /// Re-adds the source's folder objects through AddFolder, so the copy shares those folders
        /// but builds its own index and caches.
        /// </summary>
        private FaceOptions(FaceOptions source) {
            foreach (FontFolder folder in source.folders) {
                AddFolder(folder);
            }
        }
        #endregion

        /// <summary>
        /// Leaves the reader on the last node of what is skipped, so the caller's next Read moves
        /// to the following sibling.
        /// </summary>
        private static void SkipElement(XmlReader reader) {
            if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement) {
                reader.ReadSubtree().Close();
            }
        }

        private void RemoveFromIndex(FontKey font) {
            FontFamilyChain mask = new FontFamilyChain(font.Name);
            // Tokens 1 and 2 also indexed the font under the other token's key; those entries
            // are removed here as well.
            foreach (int token in mask.tokens) {
                switch (token) {
                    case 1:
                        RemoveFromKey(new FontFamilyChain(2), font);
                        break;
                    case 2:
                        RemoveFromKey(new FontFamilyChain(1), font);
                        break;
                }
            }
            // Walks the same non-empty subsets as IndexFace: with three tokens, i runs from 1 to
            // 7, one key per bit pattern.
            int last = 1 << mask.Count;

            for (int i = 1; i < last; ++i) {
                FontFamilyChain key = new FontFamilyChain(mask, i);

                RemoveFromKey(key, font);
            }
        }

        /// <summary>
        /// Only the last entry whose Run == font is removed, undoing a single AddToIndex for that
        /// key; a missing key or face changes nothing.
        /// </summary>
        private void RemoveFromKey(FontFamilyChain key, FontKey font) {
            List<FontRunScore> font_by_names;
            if (index.TryGetValue(key, out font_by_names)) {

                int ind = -1;

                for (int j = 0; j < font_by_names.Count; ++j) {
                    if (font_by_names[j].Run == font) {
                        ind = j;
                    }
                }

                if (ind != -1) {
                    font_by_names.RemoveAt(ind);
                }
            }
        }

        /// <summary>
        /// Creates the key's list on first use and appends without checking for an existing entry
        /// of the same face.
        /// </summary>
        private void AddToIndex(FontFamilyChain key, int score, FontKey font) {

            List<FontRunScore> font_by_names;
            if (!index.TryGetValue(key, out font_by_names)) {
                index[key] = font_by_names = new List<FontRunScore>();
            }

            font_by_names.Add(new FontRunScore(score, font, true));
        }

        private void IndexFace(FontKey font) {
            if (string.IsNullOrEmpty(font.Name)) {
                return;
            }
            FontFamilyChain mask = new FontFamilyChain(font.Name, true);
            // all_length sums the token lengths and is the denominator of every score below.
            int all_length = 0;
            int[] lengths = new int[mask.Count];
            for (int i = 0; i < lengths.Length; ++i) {
                lengths[i] = FontFamilyChain.GetLength(mask.tokens[i]);
                all_length += lengths[i];
            }

            // Tokens 1 and 2 each add the face under the other's single-token key with the flat
            // score 80 / all_length in integer division: with all_length 4 that is 20.
            foreach (int mask_size in mask.tokens) {
                switch (mask_size) {
                    case 1:
                        AddToIndex(new FontFamilyChain(2), 80 / all_length, font);
                        break;
                    case 2:
                        AddToIndex(new FontFamilyChain(1), 80 / all_length, font);
                        break;
                }
            }

            // Each bit pattern k scores the share of the total length held by the tokens whose
            // bits are set: with lengths 3 and 1, k = 1 scores 75, k = 2 scores 25 and k = 3
            // scores 100.
            for (int last2 = 1 << lengths.Length, k = 1; k < last2; ++k) {
                FontFamilyChain key = new FontFamilyChain(mask, k);
                int length = 0;
                int z = 1;

                for (int j = 0; j < lengths.Length; ++j) {
                    if ((z & k) != 0) {
                        length += lengths[j];
                    }
                    z <<= 1;
                }

                AddToIndex(key, 100 * length / all_length, font);
            }
        }

        /// <summary>
        /// With several tokens, each font's scores over all subsets are summed into a new list.
        /// With one token or none, the index's own list is returned and sorted in place. Results
        /// are cached per chain until folders are added, removed or changed.
        /// </summary>
        internal List<FontRunScore> GetScores(FontFamilyChain chain) {

            List<FontRunScore> result;
            // A cached list is returned as is, so every caller gets the same instance.
            if (resultCache.TryGetValue(chain, out result)) {
                return result;
            }

            int last = 1 << chain.Count;

            // At least two tokens: the scores of every subset key are summed per face, so with the
            // lengths above a face found under all three subsets totals 200.
            if (last > 2) {
                Dictionary<FontKey, double> dictionary =
                    new Dictionary<FontKey, double>();

                for (int i = 1; i < last; ++i) {
                    FontFamilyChain key = new FontFamilyChain(chain, i);

                    List<FontRunScore> font_by_names;
                    if (index.TryGetValue(key, out font_by_names)) {
                        foreach (FontRunScore fbn in font_by_names) {
                            double score;
                            if (dictionary.TryGetValue(fbn.Run, out score)) {
                                dictionary[fbn.Run] = score + fbn.Position;
                            } else {
                                dictionary[fbn.Run] = fbn.Position;
                            }
                        }
                    }
                }

                result = new List<FontRunScore>();

                foreach (KeyValuePair<FontKey, double> item in dictionary) {
                    result.Add(new FontRunScore(item.Value, item.Key, true));
                }
            } else if (!index.TryGetValue(chain, out result)) {
                result = new List<FontRunScore>();
            }

            result.Sort();

            // Add cannot collide here because the cache lookup above missed for this chain.
            resultCache.Add(chain, result);
            return result;
        }

        internal List<FontFolder> Folders {
            get { return this.folders; }
        }

        public static FaceOptions Create(CacheSource source) {
            // The reader is closed only for an external source; otherwise it is left open.
            XmlReader reader = source.CreateXmlReader();
            try {
                return Create(reader, source.Provider);
            } finally {
                if (source.IsExternal) {
                    reader.Close();
                }
            }
        }

        public static FaceOptions Create(XmlReader reader, FileProvider provider) {
            // Skips leading non-element nodes; null results when no element exists, the root is
            // not fonts-cache, or the root is empty.
            while (reader.NodeType != XmlNodeType.Element) {
                if (!reader.Read()) {
                    return null;
                }
            }
            if (reader.LocalName != "fonts-cache") {
                return null;
            }
            if (reader.IsEmptyElement) {
                return null;
            }

            FaceOptions result = new FaceOptions();

            // The first EndElement ends parsing as the root's closing tag, so each child handler
            // must leave the reader on the last node of its own element.
            while (reader.Read()) {
                switch (reader.NodeType) {
                    case XmlNodeType.Element:
                        if (reader.LocalName == "fonts-folder") {
                            // AddFolder indexes the folder's fonts, which RebuildIndex redoes
                            // only when a folder has changed.
                            FontFolder folder = FontFolder.Create(reader, provider, result);
                            if (folder != null) {
                                result.AddFolder(folder);
                            }
                        } else {
                            SkipElement(reader);
                        }
                        break;
                    case XmlNodeType.EndElement:
                        // Refreshes every folder and reindexes from scratch only if one of them
                        // reports a change.
                        result.RebuildIndex(provider);
                        return result;
                    // On non-element nodes SkipElement does nothing and the next Read moves past
                    // them.
                    default:
                        SkipElement(reader);
                        break;
                }
            }

            result.RebuildIndex(provider);
            return result;
        }

        /// <summary>
        /// A null folder is ignored. New faces are added to the existing index without clearing it,
        /// cached lookups are dropped, and the sorted face list is rebuilt on next use.
        /// </summary>
        public void AddFolder(FontFolder folder) {
            if (folder == null) {
                return;
            }

            folders.Add(folder);
            facesValid = false;
            resultCache.Clear();

            foreach (FontKey size in folder.FontList) {
                IndexFace(size);
            }
        }

        /// <summary>
        /// Only the first folder whose Path equals path is removed; its faces leave the index
        /// before the folder leaves the list, and caches are reset only when a folder was found.
        /// </summary>
        public void RemoveFolder(string path) {
            int found_folder_ind = -1;
            for (int i = 0; i < folders.Count; ++i) {
                if (folders[i].Path == path) {
                    found_folder_ind = i;
                    break;
                }
            }

            if (found_folder_ind != -1) {
                foreach (FontKey size in folders[found_folder_ind].FontList) {
                    RemoveFromIndex(size);
                }
                folders.RemoveAt(found_folder_ind);
                facesValid = false;
                resultCache.Clear();
            }
        }

        public void Save(string fileName) {
            Save(new XmlTextWriter(fileName, System.Text.Encoding.UTF8));
        }

        /// <summary>
        /// Writes one fonts-cache root with each folder's own XML inside, then flushes; the writer
        /// stays open for the caller.
        /// </summary>
        public void Save(XmlTextWriter writer) {
            writer.WriteStartElement("fonts-cache");

            foreach (FontFolder folder in folders) {
                folder.Save(writer);
            }

            writer.WriteEndElement();
            writer.Flush();
        }

        internal List<FontKey> Faces {
            get {

                // Flattens the faces of all folders in folder order and sorts them; the same list
                // instance is returned until the next folder change.
                if (!facesValid) {

                    this.faces = new List<FontKey>();

                    foreach (FontFolder folder in this.folders) {
                        foreach (FontKey size in folder.FontList) {
                            this.faces.Add(size);
                        }
                    }

                    this.faces.Sort();
                    this.facesValid = true;
                }
                return this.faces;
            }
        }

        /// <summary>
        /// Each Refresh may set changed through the ref argument, and nothing resets it in the
        /// loop, so one changed folder is enough to trigger the rebuild.
        /// </summary>
        public void RebuildIndex(FileProvider provider) {
            bool changed = false;

            foreach (FontFolder folder in this.folders) {
                folder.Refresh(ref changed, provider, this);
            }

            if (changed) {
                this.facesValid = false;
                this.resultCache.Clear();
            }

            if (changed) {
                // The index is cleared and rebuilt from all folders rather than patched, which
                // also drops entries for faces a folder no longer lists.
                this.index.Clear();

                foreach (FontFolder folder in this.folders) {
                    foreach (FontKey size in folder.FontList) {
                        IndexFace(size);
                    }
                }
            }
        }

        public FaceOptions Clone() {
            return new FaceOptions(this);
        }

        #region ICloneable Members

        object ICloneable.Clone() {
            return Clone();
        }
        #endregion
    }
}
