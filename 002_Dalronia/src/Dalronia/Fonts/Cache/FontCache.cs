/*
 * Keeps an index of font faces drawn from a list of folders and scores them against style keys
 * built from their names. Each face is entered under every non-empty subset of its name's parts,
 * with a base score in proportion to how much of the name's length that subset covers. GetEntries
 * sums those scores across the subsets of a query key and memoises the sorted result. Adding,
 * removing or refreshing folders keeps the index, the lookup memo and the lazily sorted AllFaces
 * list in step. The cache loads from and saves to a fonts-cache XML element that holds
 * fonts-folder children.
 */
using System;
using System.Collections.Generic;
using Dalronia.IO;
using System.Text;
using System.Xml;

#pragma warning disable 1591

namespace Dalronia.Fonts.Cache {
  using StyleKey = Dalronia.Fonts.StyleKey;
  using Encoding = System.Text.Encoding;
  internal class FontCache : ICloneable<FontCache>, ICloneable {

    #region Fields

    /// <summary>
    /// False means allFaces no longer matches the folders, and the AllFaces getter rebuilds it on
    /// its next read.
    /// </summary>
    private bool allFacesValid;

    internal int Revision;

    private readonly List<FontFolder> folders = new List<FontFolder>();

    private List<FontFace> allFaces = new List<FontFace>();

    /// <summary>
    /// Maps a style key to the faces filed under it, each with the base score given when it was
    /// added; lists may be left empty after removals.
    /// </summary>
    private readonly Dictionary<StyleKey, List<FontCandidate>> entries = new
        Dictionary<StyleKey, List<FontCandidate>>();

    /// <summary>
    /// Holds the summed, sorted lists returned by GetEntries; any change to the index must clear
    /// it, or stale lists are served.
    /// </summary>
    internal Dictionary<StyleKey, List<FontCandidate>> LookupCache = new
        Dictionary<StyleKey, List<FontCandidate>>();

    /// <summary>
    /// The reader is left on the last node of the skipped item, so the caller's next Read moves
    /// to the node after it.
    /// </summary>
    private static
        void SkipNode(System.Xml.XmlReader reader) {
      // Empty elements and non-element nodes are left alone, since the reader is already on their
      // only node.
      if (reader.NodeType == System.Xml.XmlNodeType.Element && !reader.IsEmptyElement) {
        reader.ReadSubtree().Close();
      }
    }

    #endregion

    #region Methods

    public FontCache() {
      // There are no folders yet, so the empty allFaces list is already correct.
      allFacesValid = true;
    }

    /// <summary>
    /// Rebuilds the index by adding each source folder in order; allFacesValid stays false, so
    /// AllFaces is rebuilt on its first read.
    /// </summary>
    private FontCache(FontCache source) {
      foreach (FontFolder folder in source.folders) {
        AddFolder(folder);
      }
    }

    private
        void RemoveFaceEntries(FontFace face) {
      // The subset keys below are built from this key, made from the raw name.
      StyleKey nameKey = new StyleKey(face.Name);
      // Part values 1 and 2 also indexed the face under the other value's key; those entries
      // are removed here as well.
      if (!string.IsNullOrEmpty(face.Name)) {
        StyleKey crossKey = new StyleKey(face.Name, false);
        StyleKey.StyleResolver normalizer = new StyleKey.StyleResolver(crossKey);
        if (!object.ReferenceEquals(crossKey.Parts, normalizer.Parts)) {
          crossKey.Set(normalizer.Parts);
        }
        foreach (int part in crossKey.Parts) {
          switch (part) {
            case 1:
              RemoveEntry(new StyleKey(2), face);
              break;
            case 2:
              RemoveEntry(new StyleKey(1), face);
              break;
          }
        }
      }
      // Visits every non-empty mask over the name's parts; with three parts, masks run from 1 to
      // 7.
      for (int count = 1 << nameKey.Count, mask = 1; mask < count;
           mask++) {
        StyleKey key = new StyleKey(nameKey, mask);
        List < FontCandidate > list;
        if (entries.TryGetValue(key, out list)) {
          // The last match in each list is removed, one candidate per key, so a face added once is
          // taken out once.
          int found = -1;
          for (int i = 0; i < list.Count; i++) {
            if (list[i].Record.Equals(face)) {
              found = i;
            }
          }
          if (found != -1) {
            list.RemoveAt(found);
          }
        }
      }
    }

    /// <summary>
    /// Removes at most one candidate for the face under the key; a missing key or face does
    /// nothing.
    /// </summary>
    private void RemoveEntry(StyleKey key, FontFace face) {
      List < FontCandidate > list;
      if (entries.TryGetValue(key, out list)) {
        int found = -1;
        for (int i = 0; i < list.Count; i++) {
          if (list[i].Record.Equals(face)) {
            found = i;
          }
        }
        if (found != -1) {
          list.RemoveAt(found);
        }
      }
    }

    /// <summary>
    /// Creates the list for a new key; a face added twice under the same key appears twice.
    /// </summary>
    private void AddEntry(StyleKey key, int score, FontFace face) {
      List < FontCandidate > list;
      if (!entries.TryGetValue(key, out list)) {
        entries[key] = list = new List<FontCandidate>();
      }
      list.Add(new FontCandidate(score, face, true));
    }

    private void AddFaceEntries(FontFace face) {
      // Faces without a name are not indexed, so they never match a key.
      if (string.IsNullOrEmpty(face.Name)) {
        return;
      }
      StyleKey nameKey = new StyleKey(face.Name, false);
      StyleKey.StyleResolver normalizer = new StyleKey.StyleResolver(nameKey);
      if (!object.ReferenceEquals(nameKey.Parts, normalizer.Parts)) {
        nameKey.Set(normalizer.Parts);
      }
      // Per-part lengths let each subset's score reflect how much of the name it covers.
      int totalLength = 0;
      int[] lengths = new int[nameKey.Count];
      for (int i = 0; i < lengths.Length; i++) {
        lengths[i] = StyleKey.GetLength(nameKey.Parts[i]);
        totalLength += lengths[i];
      }
      // A part value of 1 or 2 also files the face under the single-part key of the other value,
      // at a flat 80 divided by the total length; with a total length of 8 that is 10.
      foreach (int part in nameKey.Parts) {
        switch (part) {
          case 1:
            AddEntry(new StyleKey(2), 80 / totalLength, face);
            break;
          case 2:
            AddEntry(new StyleKey(1), 80 / totalLength, face);
            break;
        }
      }
      // Bit j of the mask adds lengths[j]. With part lengths 3 and 5 (total 8), mask 1 scores
      // 100*3/8 = 37, mask 2 scores 62 and mask 3, the whole name, scores 100, all by integer
      // division.
      for (int count = 1 << lengths.Length, mask = 1; mask < count;
           mask++) {
        StyleKey subKey = new StyleKey(nameKey, mask);
        int length = 0;
        int bit = 1;
        for (int j = 0; j < lengths.Length; j++) {
          if ((bit & mask) != 0) {
            length += lengths[j];
          }
          bit <<= 1;
        }
        AddEntry(subKey, 100 * length / totalLength, face);
      }
    }

    /// <summary>
    /// Results are memoised in LookupCache per key; adding, removing or refreshing folders clears
    /// it.
    /// </summary>
    internal List<FontCandidate> GetEntries(StyleKey key) {
      lock (this) {
        List < FontCandidate > list;
        if (LookupCache.TryGetValue(key, out list)) {
          return list;
        }
        // count is 1 << part count, so more than two means the key has at least two parts and
        // scores are combined across its subsets.
        int count = 1 << key.Count;
        if (count > 2) {
          Dictionary < FontFace, double > scores = new Dictionary<FontFace, double>();
          // A face's scores from every subset key are summed, so a face matching more of the query
          // ranks higher; with the lengths above, a face whose sub-keys equal the query's gets 37
          // + 62 + 100 = 199.
          for (int mask = 1; mask < count; mask++) {
            StyleKey subKey = new StyleKey(key, mask);
            List < FontCandidate > candidates;
            if (entries.TryGetValue(subKey, out candidates)) {
              foreach (var candidate in candidates) {
                double score;
                if (scores.TryGetValue(candidate.Record, out score)) {
                  scores[candidate.Record] = score + candidate.BaseScore;
                } else {
                  scores[candidate.Record] = candidate.BaseScore;
                }
              }
            }
          }
          list = new List<FontCandidate>();
          foreach (var pair in scores) {
            list.Add(new FontCandidate(pair.Value, pair.Key, true));
          }
        } else {
          // With one part or none, the stored list itself is used, or an empty list when the key
          // is unknown; it is sorted in place and cached.
          if (!entries.TryGetValue(key, out list)) {
            list = new List<FontCandidate>();
          }
        }
        list.Sort();
        LookupCache.Add(key, list);
        return list;
      }
    }

    #endregion

    #region Properties

    internal List<FontFolder> Folders {
      get {
        return folders;
      }
    }

    #endregion

    #region Methods

    public static FontCache Create(URI uri) {
      // The reader is closed only when the URI asks for it, and this happens even if parsing
      // throws.
      XmlReader reader = uri.CreateReader();
      try {
        return Create(reader, uri.Resolver);
      } finally {
        if (uri.ShouldClose) {
          reader.Close();
        }
      }
    }

    public static FontCache Create(System.Xml.XmlReader reader, Dalronia.IO.ResourceResolver resolver) {
      // Advances to the first element; a document with no element gives null.
      while (reader.NodeType != System.Xml.XmlNodeType.Element) {
        if (!reader.Read()) {
          return null;
        }
      }
      // A root other than a non-empty fonts-cache element also gives null.
      if (reader.LocalName != "fonts-cache") {
        return null;
      }
      if (reader.IsEmptyElement) {
        return null;
      }
      FontCache cache = new FontCache();
      while (reader.Read()) {
        switch (reader.NodeType) {
          case System.Xml.XmlNodeType.Element:
            // Each fonts-folder child is parsed with this cache passed in; null results are
            // dropped, and other elements are skipped whole.
            if (reader.LocalName == "fonts-folder") {
              FontFolder folder = FontFolder.Create(reader, resolver, cache);
              if (folder != null) {
                cache.AddFolder(folder);
              }
            } else {
              SkipNode(reader);
            }
            break;
          // An end tag here is taken as the close of fonts-cache, which holds while
          // FontFolder.Create and SkipNode consume each child through its end tag.
          case System.Xml.XmlNodeType.EndElement:
            // Folders are refreshed through the resolver before the cache is returned, both here
            // and when the input ends without the closing tag.
            cache.Refresh(resolver);
            return cache;
          default:
            SkipNode(reader);
            break;
        }
      }
      cache.Refresh(resolver);
      return cache;
    }

    public void AddFolder(FontFolder folder) {
      if (folder == null) {
        return;
      }
      folders.Add(folder);
      // Marks AllFaces stale and drops memoised lookups before the new faces are indexed.
      allFacesValid = false;
      LookupCache.Clear();
      foreach (var face in folder.Fonts) {
        AddFaceEntries(face);
      }
    }

    public void RemoveFolder(string path) {
      // Only the first folder whose Path equals path is removed; an unknown path changes nothing.
      int index = -1;
      for (int i = 0; i < folders.Count; i++) {
        if (folders[i].Path == path) {
          index = i;
          break;
        }
      }
      if (index != -1) {
        // Index entries are removed before the folder is dropped, while its faces can still be
        // read.
        foreach (var face in folders[index].Fonts) {
          RemoveFaceEntries(face);
        }
        folders.RemoveAt(index);
        allFacesValid = false;
        LookupCache.Clear();
      }
    }

    public void Save(string fileName) {
      // Writes UTF-8 to the named file and disposes the writer afterwards.
      using (XmlTextWriter writer = new XmlTextWriter(fileName, Encoding.UTF8)) {
        Save(writer);
      }
    }

    public
        void Save(System.Xml.XmlTextWriter writer) {
      // Folders are written in list order inside one fonts-cache element; the writer is flushed
      // but left open for the caller.
      writer.WriteStartElement("fonts-cache");
      foreach (FontFolder folder in folders) {
        folder.Save(writer);
      }
      writer.WriteEndElement();
      writer.Flush();
    }

    #endregion

    #region Properties

    internal List<FontFace> AllFaces {
      get {
        lock (this) {
          // Flattens the faces of all folders and sorts them once, then reuses the list until a
          // folder change marks it stale.
          if (!allFacesValid) {
            allFaces = new List<FontFace>();
            foreach (FontFolder folder in folders) {
              foreach (FontFace face in folder.Fonts) {
                allFaces.Add(face);
              }
            }
            allFaces.Sort();
            allFacesValid = true;
          }
          return allFaces;
        }
      }
    }

    #endregion

    #region Methods

    public void Refresh(Dalronia.IO.ResourceResolver resolver) {
      bool changed = false;
      foreach (FontFolder folder in folders) {
        // Each folder can set changed through the ref flag; nothing resets it, so one changed
        // folder is enough.
        folder.Refresh(ref changed, resolver, this);
      }
      if (changed) {
        allFacesValid = false;
      }
      // The whole index is rebuilt from scratch rather than patched; with no change, entries and
      // memoised lookups are kept.
      if (changed) {
        entries.Clear();
        LookupCache.Clear();
        foreach (FontFolder folder in folders) {
          foreach (FontFace face in folder.Fonts) {
            AddFaceEntries(face);
          }
        }
      }
    }

    public FontCache Clone() {
      // The copy gets its own folder list and its own index, built from the source's folders.
      return new FontCache(this);
    }

    object ICloneable.Clone() {
      return Clone();
    }

    #endregion

  }
}
