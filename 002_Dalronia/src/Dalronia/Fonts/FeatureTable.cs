/*
 * Reads a version, a count and that many pairs of 16-bit values into a list of FeatureName
 * entries, and writes them back in the same order. Save takes the count from the list itself, so
 * entries added through Names are written. NameCount, however, keeps reporting the count read from
 * the stream.
 */
using IFontInfo = Dalronia.Fonts.IFontStamp;
using System;
using System.Collections.Generic;
using System.IO;

// ReSharper disable once CheckNamespace
namespace Dalronia.Fonts
{
    internal class FeatureTable : IFontWriter
        {
            public struct FeatureName
            {
                public int featureType;
                public FeatureSettingKind setting;

                public FeatureName(int rangeMaxPPEM, int rangeGaspBehavior)
                {
                    featureType = rangeMaxPPEM;
                    // The cast does not check the value, so any 16-bit number read from the stream
                    // is kept, even one outside the four named members.
                    setting = (FeatureSettingKind)rangeGaspBehavior;
                }

                public void Save(Stream stream)
                {
                    BigEndianWriter.WriteUInt16(stream, (uint)featureType);
                    BigEndianWriter.WriteUInt16(stream, (uint)setting);
                }
            }
            public enum FeatureSettingKind
            {
                Normal = 0x0000,
                OptionOne = 0x0001,
                OptionTwo = 0x0002,
                OptionThree = 0x0003
            }

            private int version;
            private int numRanges;
            /// <summary>
            /// Entries stay in stream order, and Save writes them in that order.
            /// </summary>
            private List<FeatureName> gaspRanges = new List<FeatureName>();

            public FeatureTable(Stream stream)
            {
                version = (int)BigEndianReader.ReadUInt16(stream);
                numRanges = (int)BigEndianReader.ReadUInt16(stream);
                for (int i = 0; i < numRanges; i++)
                    gaspRanges.Add(new FeatureName((int)BigEndianReader.ReadUInt16(stream), (int)BigEndianReader.ReadUInt16(stream)));
            }

            [SinceVersion]
            public double Version
            {
                get { return version; }
            }

            [SinceVersion]
            public int NameCount
            {
                get { return numRanges; }
            }

            [SinceVersion]
            public List<FeatureName> Names
            {
                get { return gaspRanges; }
            }

            public void Save(Stream stream, IFontInfo collector)
            {
                BigEndianWriter.WriteUInt16(stream, (uint)version);
                BigEndianWriter.WriteUInt16(stream, (uint)gaspRanges.Count);
                foreach (var r in gaspRanges) r.Save(stream);
            }
        }

    }
