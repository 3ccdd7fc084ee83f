/*
 * Reads a whole script/feature/lookup layout table into memory and indexes it. Each script is
 * mapped to the feature indices its language systems use; each feature to its tag and lookup
 * indices; each lookup to its type, subtable positions and coverage tables. Every offset is
 * resolved against the byte array, relative to the start of the list or table that holds it. The
 * three readers depend only on the header offsets, not on each other. Save ignores everything
 * parsed and writes the original bytes unchanged.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;

namespace Dalronia.Fonts
{
  internal class LayoutTable : IFontWriter
  {
    #region Fields and properties

    double version;
    byte[] data;
    Placeholder owner;
    string[] featureTags;
    int[] lookupTypes;
    /// <summary>
    /// Maps each script tag to feature indices, which are positions in featureTags and
    /// featureLookups.
    /// </summary>
    Dictionary<string, List<int>> mapping = new Dictionary<string, List<int>>();
    List<List<int>> featureLookups = new List<List<int>>();
    List<List<int>> subTableOffsets = new List<List<int>>();
    List<List<CoverageTable>> coverages = new List<List<CoverageTable>>();

    public Placeholder Owner
    {
      get { return owner; }
      set { owner = value; }
    }

    public double Version
    {
      get { return version; }
    }
    #endregion

    #region Constructors

    public LayoutTable(Stream source)
    {
      // The stream is read from its current position for its full Length, so it must start at the
      // table and hold nothing else.
      int length = (int)source.Length;
      data = new byte[length];
      source.Read(data, 0, length);
      version = BigEndianReader.ReadFixed(data, 0);
      // The three list offsets are relative to the table start, which is byte 0 of data.
      int scriptList = (int)BigEndianReader.ReadUInt16(data, 4);
      int featureList = (int)BigEndianReader.ReadUInt16(data, 6);
      int lookupList = (int)BigEndianReader.ReadUInt16(data, 8);

      ReadScriptList(scriptList);
      ReadFeatureList(featureList);
      ReadLookupList(lookupList);
    }

    private void ReadScriptList(int scriptList)
    {
      int scriptCount = (int)BigEndianReader.ReadUInt16(data, scriptList);
      for (int script = 0; script < scriptCount; script++)
      {
        // Script records are 6 bytes each, a 4-byte tag followed by a 16-bit offset, so record 0's
        // offset is at scriptList+6 and record 1's at scriptList+12.
        string tag = Encoding.ASCII.GetString(data, scriptList + 2 + 6 * script, 4);
        List<int> features = new List<int>();
        int scriptTable = (int)BigEndianReader.ReadUInt16(data, scriptList + 6 * (script + 1)) + scriptList;

        int defaultLangSys = (int)BigEndianReader.ReadUInt16(data, scriptTable);
        // A zero offset means the script has no default language system.
        if (defaultLangSys != 0)
        {
          defaultLangSys += scriptTable;
          int defaultRequired = (int)BigEndianReader.ReadUInt16(data, defaultLangSys + 2);
          // 0xFFFF marks that there is no required feature.
          if (defaultRequired != 0xFFFF)
            features.Add(defaultRequired);
          int defaultFeatureCount = (int)BigEndianReader.ReadUInt16(data, defaultLangSys + 4);
          for (int i = 0; i < defaultFeatureCount; i++)
            features.Add((int)BigEndianReader.ReadUInt16(data, defaultLangSys + 6 + 2 * i));
        }

        int langSysCount = (int)BigEndianReader.ReadUInt16(data, scriptTable + 2);
        for (int langSys = 0; langSys < langSysCount; langSys++)
        {
          // Language-system records start at scriptTable+4 and are 6 bytes each, so record i's
          // offset lies at scriptTable+8+6i and counts from the script table.
          int langSysTable = (int)BigEndianReader.ReadUInt16(data, scriptTable + 2 + 6 * (langSys + 1)) + scriptTable;
          int required = (int)BigEndianReader.ReadUInt16(data, langSysTable + 2);
          int featureCount = (int)BigEndianReader.ReadUInt16(data, langSysTable + 4);
          if (required != 0xFFFF)
            features.Add(required);
          for (int i = 0; i < featureCount; i++)
          {
            int feature = (int)BigEndianReader.ReadUInt16(data, langSysTable + 6 + 2 * i);
            // Only these optional indices are checked against the list. The default indices and
            // the required ones are added as read, so the list may repeat an index.
            if (!features.Contains(feature))
              features.Add(feature);
          }
        }

        // Dictionary.Add throws if two script records carry the same tag.
        mapping.Add(tag, features);
      }
    }

    private void ReadFeatureList(int featureList)
    {
      int featureCount = (int)BigEndianReader.ReadUInt16(data, featureList);
      featureTags = new string[featureCount];
      for (int feature = 0; feature < featureCount; feature++)
      {
        featureTags[feature] = Encoding.ASCII.GetString(data, featureList + 2 + 6 * feature, 4);
        List<int> lookups = new List<int>();
        int featureTable = (int)BigEndianReader.ReadUInt16(data, featureList + 6 * (feature + 1)) + featureList;
        int lookupCount = (int)BigEndianReader.ReadUInt16(data, featureTable + 2);
        for (int i = 0; i < lookupCount; i++)
          lookups.Add((int)BigEndianReader.ReadUInt16(data, featureTable + 4 + 2 * i));
        featureLookups.Add(lookups);
      }
    }

    private void ReadLookupList(int lookupList)
    {
      int lookupCount = (int)BigEndianReader.ReadUInt16(data, lookupList);
      lookupTypes = new int[lookupCount];
      for (int lookup = 0; lookup < lookupCount; lookup++)
      {
        int lookupTable = lookupList + (int)BigEndianReader.ReadUInt16(data, lookupList + 2 * (lookup + 1));
        lookupTypes[lookup] = (int)BigEndianReader.ReadUInt16(data, lookupTable);
        int subTableCount = (int)BigEndianReader.ReadUInt16(data, lookupTable + 4);
        List<int> offsets = new List<int>();
        List<CoverageTable> lookupCoverages = new List<CoverageTable>();

        // Only lookups of types 1 and 4 get subtable positions and coverage tables, read through
        // the 16-bit offset at subtable+2. Other lookups add empty lists, so coverages and
        // subTableOffsets stay aligned with lookupTypes by index.
        if (lookupTypes[lookup] == 1 || lookupTypes[lookup] == 4)
        {
          for (int i = 0; i < subTableCount; i++)
          {
            int subTable = (int)BigEndianReader.ReadUInt16(data, lookupTable + 6 + 2 * i) + lookupTable;
            offsets.Add(subTable);
            int coverage = (int)BigEndianReader.ReadUInt16(data, subTable + 2) + subTable;
            lookupCoverages.Add(new CoverageTable(data, coverage));
          }
        }

        subTableOffsets.Add(offsets);
        coverages.Add(lookupCoverages);
      }
    }
    #endregion

    #region Save
    public void Save(Stream stream, IFontStamp font)
    {
      stream.Write(data, 0, data.Length);
    }
    #endregion
  }
}
