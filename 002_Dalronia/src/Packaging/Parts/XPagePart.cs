/*
 * Package part whose XML body is copied verbatim from an embedded resource chosen by the part's
 * file name. A static table pairs four part names with two-number arrays and is filled once by
 * Initialize.
 */
using System.Xml;
using System.Collections.Generic;
using Dalronia.Packaging;
using Docx.Packaging;

namespace Packaging.Parts
{
	using PackagePart = Docx.Packaging.PackagePart;

	internal class XPagePart : PackagePart
	{
        public static Dictionary<string, int[]> PartOrder = new Dictionary<string, int[]>();
        public static bool IsInitialized = false;
        public static void Initialize()
        {
            // The flag makes repeated calls harmless; without it Dictionary.Add would throw on the
            // duplicate keys.
            if (IsInitialized) return;
            PartOrder.Add("/word/settings.xml", new int[] { 11, 0 });
            PartOrder.Add("/word/webSettings.xml", new int[] { 10, 0 });
            PartOrder.Add("/docProps/app.xml", new int[] { 13, 12 });
            PartOrder.Add("/docProps/core.xml", new int[] { 14, 12 });
            IsInitialized = true;
        }

		public XPagePart(string name, ContentType ct, RelationshipType tm)
            : 
			base(name, ct, tm)
        {
		}

        /// <summary>
        /// Writing internal xml of this part
        /// </summary>
        /// <param name="alXmlw">XmlWriter</param>
        /// <returns>flag that this operation was successful</returns>
        public override bool WriteMarkup(XmlTextWriter alXmlw)
        {
            // A part named /word/settings.xml reads the resource ending in XPages.settings.xml.
            // The text goes out through WriteRaw, so it is neither escaped nor checked. If the
            // resource is absent the stream is null and the StreamReader constructor throws.
            System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
            System.IO.Stream str =
                    asm.GetManifestResourceStream("Dalronia.MsOffice.Office2003.Xml2DocX.XPackager.XPages." + System.IO.Path.GetFileName(this.Name));
            System.IO.StreamReader sr = new System.IO.StreamReader(str);
            alXmlw.WriteRaw(sr.ReadToEnd());
            // Returns true whenever the copy finishes.
            return true;
        }
	}
}
