/*
 * Reads a layout table into memory and indexes its script, feature and lookup lists, while Save
 * writes the original bytes back untouched. The constructor first walks the lookup list. For each
 * lookup it keeps the type and the subtable offsets, and for types 1 and 4 it also builds a
 * HighByteMappingTable from each subtable's second field. It then maps each script tag to the
 * feature indices its language systems use, and each feature tag to its lookup indices. The saved
 * output never depends on this parsed state.
 */
using IFontInfo = Dalronia.Fonts.IFontStamp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

// ReSharper disable once CheckNamespace
namespace Dalronia.Fonts
{
    internal class OpenTypeLayoutTable : IFontWriter
        {
            /// <summary>
            /// Maps each script tag to feature indices: those of the default language system first,
            /// then those of each named language system.
            /// </summary>
            private Dictionary<string, List<int>> scriptFeatures = new Dictionary<string, List<int>>();
            private double version;
            private byte[] data;
            private int[] lookupTypes;
            // format specific variables
            private List<List<int>> lookupSubTableOffsets = new List<List<int>>();
            private List<List<HighByteMappingTable>> lookupCoverages = new List<List<HighByteMappingTable>>();
            private string[] featureTags;
            private List<List<int>> featureLookups = new List<List<int>>();
            private PenDefaults metadata;

            public OpenTypeLayoutTable(Stream stream)
            {
                // The whole stream is read, so it must contain only this table. Every offset below
                // is an index into data.
                int length = (int)stream.Length;
                data = new byte[length];
                stream.Read(data, 0, length);
                version = BigEndianReader.ReadFixed(data, 0);

                // The header values at bytes 4, 6 and 8 are offsets from the table start to the
                // script list, the feature list and the lookup list.
                int list1offset = (int)BigEndianReader.ReadUInt16(data, 4),
                    list2offset = (int)BigEndianReader.ReadUInt16(data, 6),
                    lookupListOffset = (int)BigEndianReader.ReadUInt16(data, 8);

                lookupTypes = new int[(int)BigEndianReader.ReadUInt16(data, lookupListOffset)]; // lookup list
                for (int i = 0; i < lookupTypes.Length; i++)
                {
                    // Each lookup offset is relative to the lookup list. The entry for lookup i
                    // sits after the 2-byte count, at 2 + 2 * i.
                    int lookupElementOffset = lookupListOffset + (int)BigEndianReader.ReadUInt16(data, lookupListOffset + (i + 1) * 2);
                    lookupTypes[i] = (int)BigEndianReader.ReadUInt16(data, lookupElementOffset);
                    BigEndianReader.ReadUInt16(data, lookupElementOffset + 2); // flags
                    int subTableCount = (int)BigEndianReader.ReadUInt16(data, lookupElementOffset + 4);
                    List<int> subTableOffsets = new List<int>();
                    List<HighByteMappingTable> subTablesDerived = new List<HighByteMappingTable>();
                    switch (lookupTypes[i])
                    {
                        case 1:
                            {
                                for (int j = 0; j < subTableCount; j++)
                                {
                                    // Subtable offsets are relative to their lookup. The 16-bit
                                    // value two bytes into the subtable is then followed as a
                                    // further relative offset to the structure handed to
                                    // HighByteMappingTable.
                                    int substOffset = (int)BigEndianReader.ReadUInt16(data, lookupElementOffset + 6 + 2 * j) + lookupElementOffset;
                                    subTableOffsets.Add(substOffset); // adding  subtable offset`s
                                    int formatOffset = (int)BigEndianReader.ReadUInt16(data, substOffset + 2) + substOffset;
                                    HighByteMappingTable table1 = new HighByteMappingTable(data, formatOffset);
                                    subTablesDerived.Add(table1);
                                }
                                break;
                            }
                        case 4:
                            {
                                for (int j = 0; j < subTableCount; j++)
                                {
                                    int substOffset = (int)BigEndianReader.ReadUInt16(data, lookupElementOffset + 6 + 2 * j) + lookupElementOffset;
                                    subTableOffsets.Add(substOffset); // add subtable offset`s
                                    int formatOffset = (int)BigEndianReader.ReadUInt16(data, substOffset + 2) + substOffset;
                                    HighByteMappingTable table4 = new HighByteMappingTable(data, formatOffset);
                                    subTablesDerived.Add(table4);
                                }
                                break;
                            }
                        // Types 5 and 6, like any type not listed, get empty lists.
                        case 5:
                        case 6:
                            break;
                    }
                    // Both lists are appended for every lookup so that their indices line up with
                    // lookupTypes.
                    lookupSubTableOffsets.Add(subTableOffsets);
                    lookupCoverages.Add(subTablesDerived);
                }
                int nScriptCount = (int)BigEndianReader.ReadUInt16(data, list1offset);
                for (int i = 0; i < nScriptCount; i++)
                {
                    // Script records are 6 bytes each, a 4-byte tag then a 2-byte offset. The
                    // offset of record i therefore sits at 2 + 6 * i + 4, which is 6 * (i + 1).
                    string scriptTag = System.Text.Encoding.ASCII.GetString(data, list1offset + 2 + 6 * i, 4);
                    List<int> alts = new List<int>();
                    int nScriptOffset = (int)BigEndianReader.ReadUInt16(data, list1offset + 6 * (i + 1)) + list1offset;
                    int defLangSys = (int)BigEndianReader.ReadUInt16(data, nScriptOffset);
                    // An offset of 0 means there is no default language system. A required feature
                    // of 0xFFFF means none.
                    if (defLangSys != 0)
                    {
                        defLangSys += nScriptOffset;
                        int reqFeature = (int)BigEndianReader.ReadUInt16(data, defLangSys + 2);
                        if (reqFeature != 0xFFFF)
                            alts.Add(reqFeature);
                        int featureCount = (int)BigEndianReader.ReadUInt16(data, defLangSys + 4);
                        // Features of the default language system are added without a duplicate
                        // check, unlike those of the named language systems below.
                        for (int post = 0; post < featureCount; post++)
                            alts.Add((int)BigEndianReader.ReadUInt16(data, defLangSys + 6 + 2 * post));
                    }
                    int langSysCount = (int)BigEndianReader.ReadUInt16(data, nScriptOffset + 2);
                    for (int j = 0; j < langSysCount; j++)
                    {
                        System.Text.Encoding.ASCII.GetString(data, nScriptOffset + 4 + 6 * j, 4);
                        // Language records follow the 4-byte script header with the same 6-byte
                        // layout. Record j's offset therefore sits at 4 + 6 * j + 4, written here
                        // as 2 + 6 * (j + 1).
                        int langSysOffset = (int)BigEndianReader.ReadUInt16(data, nScriptOffset + 2 + 6 * (j + 1)) + nScriptOffset;
                        int langReqFeature = (int)BigEndianReader.ReadUInt16(data, langSysOffset + 2);
                        int langFeatureCount = (int)BigEndianReader.ReadUInt16(data, langSysOffset + 4);
                        if (langReqFeature != 0xFFFF)
                            alts.Add(langReqFeature);
                        for (int k = 0; k < langFeatureCount; k++)
                        {
                            int featureIndex = (int)BigEndianReader.ReadUInt16(data, langSysOffset + 6 + 2 * k);
                            if (!alts.Contains(featureIndex))
                                alts.Add(featureIndex);
                        }
                    }
                    // Dictionary.Add throws if the same script tag appears twice.
                    scriptFeatures.Add(scriptTag, alts);
                }
                var nFeatureCount = (int)BigEndianReader.ReadUInt16(data, list2offset);
                featureTags = new string[nFeatureCount];
                for (int i = 0; i < nFeatureCount; i++)
                {
                    featureTags[i] = System.Text.Encoding.ASCII.GetString(data, list2offset + 2 + 6 * i, 4);
                    List<int> list = new List<int>();
                    // Feature records mirror script records, with 6 bytes each and the offset at 6
                    // * (i + 1) from the list start. Within a feature, the lookup count is at byte
                    // 2 and the indices start at byte 4.
                    int featureOffset = (int)BigEndianReader.ReadUInt16(data, list2offset + 6 * (i + 1)) + list2offset;

                    var featureLookupListing = (int)BigEndianReader.ReadUInt16(data, featureOffset + 2);
                    for (int j = 0; j < featureLookupListing; j++)
                        list.Add((int)BigEndianReader.ReadUInt16(data, featureOffset + 4 + 2 * j));
                    featureLookups.Add(list);
                }
            }

            public PenDefaults Metadata
            {
                get { return metadata; }
                set { metadata = value; }
            }

            public void Save(Stream stream, IFontInfo collector)
            {
                // The buffer read in the constructor is written out as it is.
                stream.Write(data, 0, data.Length);
            }

            public double Version
            {
                get { return version; }
            }
        }

    }
