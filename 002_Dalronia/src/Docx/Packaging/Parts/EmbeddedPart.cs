/*
 * Parts whose content is fixed text stored as assembly resources; a static table lists their names
 * with two type codes and is filled once by Initialize before the factory builds them.
 */
using System.Collections.Generic;
using Dalronia.Packaging;

namespace Docx.Packaging.Parts
{
  class EmbeddedPart : PackagePart
  {

    #region Constructors

    public EmbeddedPart(string uri, ContentType contentType, RelationshipType relationshipType)
      : base(uri, contentType, relationshipType)
    {
    }

    #endregion
    // Constructors

    #region interface 
    public static void Initialize()
    {
      if (!initialized)
      {
        // The first number is the type code for the part's own types; the second is the code whose
        // content type selects the parts that get a relationship to it.
        predefinedParts.Add("/word/settings.xml", new int[] {11, 0});
        predefinedParts.Add("/word/webSettings.xml", new int[] {10, 0});
        predefinedParts.Add("/docProps/app.xml", new int[] {13, 12});
        predefinedParts.Add("/docProps/core.xml", new int[] {14, 12});
      }

      initialized = true;

    }

    public override bool WriteContent(System.Xml.XmlTextWriter writer)
    {
      System.Reflection.Assembly a = System.Reflection.Assembly.GetExecutingAssembly();
      // The resource name is a fixed prefix plus the part's file name, e.g. 'app.xml' for
      // '/docProps/app.xml', and its text is written unescaped.
      System.IO.Stream bStrm = a.GetManifestResourceStream("Dalronia.MsOffice.Office2003.Xml2DocX.XPackager.XPages." + System.IO.Path.GetFileName(Name));
      System.IO.StreamReader sr = new System.IO.StreamReader(bStrm);
      writer.WriteRaw(sr.ReadToEnd());
      return true;
    }
    #endregion
    // interface

    #region Members

    public static Dictionary<string, int[]> predefinedParts = new Dictionary<string, int[]>();
    public static bool initialized = false;

    #endregion
    // Members
  }
}
