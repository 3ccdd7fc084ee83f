/*
 * Supplies the tables the packaging code rests on: a lazily filled map from namespace URI to
 * prefix used when part trees are serialized, a pairing of content type and relationship type, and
 * a factory that turns integer type codes into parts. PartFactory fills its code table once in its
 * constructor. Create then gives fixed part names, numbering header and footer files per factory
 * instance, and takes each part's types from the table under the same code. CreateEmbeddedParts
 * and CreateStreamPart build the parts whose content comes from resources or streams.
 */
using System;
using System.Collections.Generic;
using Dalronia.Packaging;
using System.IO;
namespace Docx.Packaging
{
  class NamespacePrefixes
  {
    public static Dictionary<string, string> Prefixes
    {
      get { return GetPrefixes(); }
      set { prefixes = value; }
    }

    /// <summary>
    /// The map is filled on first use while it is empty; after the setter replaces it with an empty
    /// dictionary, the next call fills that one, and a non-empty replacement is returned unchanged.
    /// </summary>
    public static Dictionary<string, string> GetPrefixes()
    {
      if (prefixes.Count == 0)
      {
        prefixes["http://schemas.openxmlformats.org/markup-compatibility/2006"] = "ve";
        prefixes["urn:schemas-microsoft-com:office:office"] = "o";
        prefixes["http://schemas.openxmlformats.org/officeDocument/2006/relationships"] = "r";
        prefixes["http://schemas.openxmlformats.org/officeDocument/2006/math"] = "m";
        prefixes["urn:schemas-microsoft-com:vml"] = "v";
        prefixes["http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing"] = "wp";
        prefixes["urn:schemas-microsoft-com:office:word"] = "w10";
        prefixes["http://schemas.openxmlformats.org/wordprocessingml/2006/main"] = "w";
        prefixes["http://schemas.microsoft.com/office/word/2006/wordml"] = "wne";
        prefixes["http://schemas.microsoft.com/aml/2001/core"] = "aml";
        prefixes["http://schemas.microsoft.com/office/2006/xmlPackage"] = "pkg";
        prefixes["http://schemas.openxmlformats.org/package/2006/relationships"] = "";
        prefixes["http://schemas.openxmlformats.org/drawingml/2006/main"] = "a";
        prefixes["http://schemas.openxmlformats.org/officeDocument/2006/extended-properties"] = "";
        prefixes["http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes"] = "vt";
        prefixes["http://schemas.openxmlformats.org/package/2006/metadata/core-properties"] = "cp";
        prefixes["http://purl.org/dc/elements/1.1/"] = "dc";
        prefixes["http://purl.org/dc/terms/"] = "dcterms";
        prefixes["http://purl.org/dc/dcmitype/"] = "dcmitype";
        prefixes["http://www.w3.org/2001/XMLSchema-instance"] = "xsi";
      }
      return prefixes;
    }

    #region members
    private static Dictionary<string, string> prefixes = new Dictionary<string, string>(16);
    #endregion
    // members
  }
  class PartTypeInfo
  {
    public ContentType ContentType = ContentType.None;
    public RelationshipType RelationshipType = RelationshipType.None;

    public PartTypeInfo(ContentType contentType, RelationshipType relationshipType)
    {
      ContentType = contentType;
      RelationshipType = relationshipType;
    }
  }

  class PartFactory
  {
    #region members
    /// <summary>
    /// Keyed by type code; a code added twice keeps the last pair. DocxPackageWriter reads content
    /// types from it directly.
    /// </summary>
    public Dictionary<int, PartTypeInfo> partTypes = new Dictionary<int, PartTypeInfo>(16);
    /// <summary>
    /// Numbering starts at 1 and rises with each Create call of that kind, so the first two footers
    /// are footer1.xml and footer2.xml.
    /// </summary>
    protected int footerCounter = 1;
    protected int headerCounter = 1;
    protected int noteCounter = 1;
    #endregion
    // members

    #region interface
    public PartFactory()
    {
      // Each triple is type code, relationship type and content type; the arguments are cast to
      // the Dalronia enums as they stand.
      AddPartTypes(//type,                 relationship type,      content type
              0,                    22,                     115,
              1,                    0,                      17,
              3,                    23,                     112,
              4,                    110,                    111,
              5,                    108,                    108,
              6,                    105,                    105,
              7,                    106,                    106,
              8,                    103,                    103,
              9,                    104,                    104,
              1000,                 0,                      0,
              10,                   112,                    113,
              13,                   14,                     13,
              14,                   12,                     11,
              12,                   0,                      0,
              18,                   16,                     0,
              11,                   102,                    102
            );
    }

    /// <summary>
    /// Arguments come as type, relationship, content, while PartTypeInfo takes content first; both
    /// ints are cast as they stand.
    /// </summary>
    private void AddPartType(int Type, int relationshipType, int contentType)
    {
      partTypes[Type] = new PartTypeInfo((ContentType)contentType, (RelationshipType)relationshipType);
    }

    /// <summary>
    /// Reads the values in triples; leftovers are ignored when the length is not a multiple of
    /// three, so seven values give two entries.
    /// </summary>
    private void AddPartTypes(params int[] values)
    {
      for (int i = 0; i < values.Length / 3; i++)
      {
        AddPartType(values[3 * i], values[3 * i + 1], values[3 * i + 2]);
      }
    }


    /// <summary>
    /// Builds one EmbeddedPart per predefined entry, taking its types from the code in the first
    /// position of the entry's array; e.g. '/docProps/app.xml' uses code 13.
    /// </summary>
    public PackagePart[] CreateEmbeddedParts()
    {
      Parts.EmbeddedPart.Initialize();
      PackagePart[] retval = new PackagePart[Parts.EmbeddedPart.predefinedParts.Count];
      int r = 0;
      foreach (KeyValuePair<string, int[]> with in Parts.EmbeddedPart.predefinedParts)
      {
        PackagePart target = new Parts.EmbeddedPart(with.Key, partTypes[with.Value[0]].ContentType, partTypes[with.Value[0]].RelationshipType);
        retval[r++] = target;
      }
      return retval;

    }

    /// <summary>
    /// Code 12 builds the package relationships part without types from the table; codes with no
    /// case here, including 11, 13 and 18 that do have table entries, reach the exception.
    /// </summary>
    public PackagePart Create(int Type)
    {
      switch (Type)
      {
        // Parts that may own relationships are RelationshipsPart; styles, web settings and the
        // font table are plain parts, so the RelationshipsPart casts in DocxPackageWriter yield
        // null for them.
        case 0:         return new RelationshipsPart("/word/document.xml", partTypes[Type]);
        case 1:         return new PackagePart("[Content_Types].xml", partTypes[Type]);
        case 8:         return new RelationshipsPart("/word/endnotes.xml", partTypes[Type]);
        case 6:         return new RelationshipsPart(string.Format("/word/footer{0}.xml", footerCounter++), partTypes[Type]);
        case 7:         return new RelationshipsPart("/word/footnotes.xml", partTypes[Type]);
        case 5:         return new RelationshipsPart(string.Format("/word/header{0}.xml", headerCounter++), partTypes[Type]);
        case 4:         return new RelationshipsPart("/word/numbering.xml", partTypes[Type]);
        case 3:         return new PackagePart("/word/styles.xml", partTypes[Type]);
        case 10:        return new PackagePart("/word/webSettings.xml", partTypes[Type]);
        case 9:        return new PackagePart("/word/fontTable.xml", partTypes[Type]);
        case 12:        return new PackageRelationshipsPart("/_rels/.rels");
      }

      throw new Exception("Can`t find proper type of Doc");
    }

    /// <summary>
    /// Every media part shares the types of code 18.
    /// </summary>
    public PackagePart CreateStreamPart(string Name, Stream stream)
    {
      return new Parts.StreamPart(Name, stream, partTypes[18]);
    }
    #endregion
    // interface

  }
}
