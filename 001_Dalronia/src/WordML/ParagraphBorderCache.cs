/*
 * Gathers paragraph borders from a Word styles document, follows each style's basedOn chain to the
 * nearest border, and copies that border markup into body paragraphs that name a bordered style
 * but have no border of their own. CollectStyleBorders fills StyleBorders and ApplyStyleBorders
 * only reads it, so collection must run first on the same instance. ResolveBorder writes each
 * result back into the entries it walked, so later lookups stop early. XmlPackageFlattener wraps
 * the WordMlConverter2 conversions and rewinds the output stream to position 0 for the caller.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Xml.XPath;
using System.Windows.Forms;
namespace Dalronia.WordML
{
    /// <summary>
    /// StyleBorders maps a style id to its border markup followed by indent hints, plus the key
    /// "w:defaultPCrop" for the document-default border. Only styles whose resolved border is
    /// non-empty are stored.
    /// </summary>
    internal class ParagraphBorderCache
    {

        #region Fields


        /// <summary>Hashtable to storage word/styles.xml content</summary>
        public Hashtable StyleBorders = new Hashtable(16);

        #endregion

        #region Methods


        #region add constructor
        /// <summary>constructor</summary>
        public ParagraphBorderCache()
        {
        }
        #endregion
        #region add getBasedStyleBrdr method
        /// <summary>
        /// getBasedStyleBrdr
        /// </summary>
        /// <param name="stylesBrdr">Hashtable</param>
        /// <param name="name">string</param>
        /// <returns>string</returns>
        public string ResolveBorder(Hashtable stylesBrdr, string name)
        {
            // visited stops the walk on cyclic basedOn chains. If A is based on B and B on A, the
            // walk visits A, then B, then meets A again and ends with border "".
            Hashtable visited = new Hashtable();
            ArrayList chain = new ArrayList();
            string border = "";
            string current = name;
            while (!visited.ContainsKey(current))
            {
                StyleEntry entry = stylesBrdr[current] as StyleEntry;
                if (entry == null)
                    break;
                // The walk stops at the first style with its own border, and that style is not
                // added to chain, so its value stays as it is.
                if (entry.BorderXml != "")
                {
                    border = entry.BorderXml;
                    break;
                }
                visited.Add(current, null);
                chain.Add(entry);
                // A style with no parent ends the walk. If no border has been found by then, the
                // result is "".
                if (entry.BasedOnId == null || entry.BasedOnId == "")
                    break;
                current = entry.BasedOnId;
            }
            // Every style passed through gets the found border. For A based on B based on C, where
            // only C has border X, chain is [A, B] and both become X, so a later call for B
            // returns X at once.
            foreach (StyleEntry entry in chain)
                entry.BorderXml = border;
            return border;
        }
        #endregion
        #region add prBrd method
        /// <summary>
        /// Paragraph border and indent xml string
        /// </summary>
        /// <param name="pPrEle">XmlElement</param>
        /// <param name="context">ConversionContext</param>
        /// <returns>string</returns>
        public string BuildIndentMarkup(XmlElement pPrEle, WordMlConverter2.ConversionContext context)
        {
            // A null pPr or one without w:ind yields "".
            if (pPrEle == null)
                return "";
            XmlElement indEle = pPrEle.SelectSingleNode("w:ind", context.namespaceManager) as XmlElement;
            if (indEle != null)
            {
                // One wx margin element is emitted for each of w:left and w:right that is present,
                // with the value copied unchanged. For example, w:left="720" alone gives a single
                // margin-left element with wx:val="720".
                string str = "";
                if (indEle.HasAttribute("w:left"))
                    str += "<wx:margin-left wx:val=\"" + indEle.GetAttribute("w:left") + "\" xmlns:wx=\"http://schemas.microsoft.com/office/word/2003/auxHint\" />";
                if (indEle.HasAttribute("w:right"))
                    str += "<wx:margin-right wx:val=\"" + indEle.GetAttribute("w:right") + "\" xmlns:wx=\"http://schemas.microsoft.com/office/word/2003/auxHint\" />";
                return str;
            }
            return "";
        }
        #endregion
        #region add CollectStyleBorders method
        /// <summary>
        /// collect style and default paragraph borders
        /// </summary>
        /// <param name="stylesDocument">XmlDocument</param>
        /// <param name="context">ConversionContext</param>
        /// <returns>int</returns>
        public int CollectStyleBorders(XmlDocument stylesDocument, WordMlConverter2.ConversionContext context)
        {
            // First pass: builds an entry for every style that has a styleId. Borders are not
            // resolved until every entry exists, because a parent style may appear after its
            // children.
            Hashtable tempBdrHt = new Hashtable(16);
            XmlNodeList styles = stylesDocument.DocumentElement.SelectNodes("//w:style/@w:styleId", context.namespaceManager);
            StyleEntry sty;
            XmlAttribute basedStyle;
            foreach (XmlAttribute style in styles)
            {
                // An entry starts with empty parent and border, which ResolveBorder reads as "no
                // border" and "root style".
                sty = new StyleEntry("", "");
                if (style.OwnerElement.SelectSingleNode("w:pPr/w:pBdr", context.namespaceManager) != null)
                {
                    // The stored markup is the pBdr element itself followed by the indent hints
                    // from the same pPr.
                    sty.BorderXml = (style.OwnerElement.SelectSingleNode("w:pPr/w:pBdr", context.namespaceManager) as XmlElement).OuterXml;
                    sty.BorderXml += BuildIndentMarkup(style.OwnerElement.SelectSingleNode("w:pPr", context.namespaceManager) as XmlElement, context);
                }
                basedStyle = style.OwnerElement.SelectSingleNode("w:basedOn/@w:val", context.namespaceManager) as XmlAttribute;
                if (basedStyle != null)
                    sty.BasedOnId = basedStyle.Value;
                // When a styleId appears more than once, the first occurrence is kept.
                if (!tempBdrHt.ContainsKey(style.Value))
                    tempBdrHt.Add(style.Value, sty);
            }
            string prStrType = "";
            // Second pass: resolves each style through its chain. Hashtable.Add throws if a key
            // already exists, so this expects StyleBorders to hold none of these ids yet.
            foreach (string pS_key in tempBdrHt.Keys)
            {
                prStrType = ResolveBorder(tempBdrHt, pS_key);
                if (prStrType != "")
                    StyleBorders.Add(pS_key, prStrType);
            }
            // The docDefaults paragraph border is stored under the reserved key "w:defaultPCrop".
            XmlElement pBdr = stylesDocument.DocumentElement.SelectSingleNode("//w:docDefaults/w:pPrDefault/w:pPr/w:pBdr", context.namespaceManager) as XmlElement;
            string pBdrInd;
            if (pBdr != null)
            {
                pBdrInd = pBdr.OuterXml + BuildIndentMarkup(stylesDocument.DocumentElement.SelectSingleNode("//w:docDefaults/w:pPrDefault/w:pPr", context.namespaceManager) as XmlElement, context);
                if (!StyleBorders.ContainsKey("w:defaultPCrop"))
                    StyleBorders.Add("w:defaultPCrop", pBdrInd);
            }
            // The border of the default paragraph style is used only when docDefaults supplied
            // none. Its indent hints are still taken from the docDefaults pPr, not from the
            // style's own pPr.
            pBdr = stylesDocument.DocumentElement.SelectSingleNode("//w:style[@w:type='paragraph' and @w:default='1']/w:pPr/w:pBdr", context.namespaceManager) as XmlElement;
            if (pBdr != null)
            {
                pBdrInd = pBdr.OuterXml + BuildIndentMarkup(stylesDocument.DocumentElement.SelectSingleNode("//w:docDefaults/w:pPrDefault/w:pPr", context.namespaceManager) as XmlElement, context);
                if (!StyleBorders.ContainsKey("w:defaultPCrop"))
                    StyleBorders.Add("w:defaultPCrop", pBdrInd);
            }
            // The count includes the default-border entry when one was added.
            return StyleBorders.Count;
        }
        #endregion
        #region add ApplyStyleBorders method
        /// <summary>append the style border to paragraphs that have no border of their own</summary>
        /// <param name="document">XmlDocument</param>
        /// <param name="context">ConversionContext</param>
        public void ApplyStyleBorders(ref XmlDocument document, WordMlConverter2.ConversionContext context)
        {
            // Only paragraphs that are direct children of w:body and carry a pStyle are
            // considered.
            XmlNodeList pStyles = document.DocumentElement.SelectNodes("//w:body/w:p/w:pPr/w:pStyle", context.namespaceManager);
            string styleVal;
            foreach (XmlElement pStyle in pStyles)
            {
                styleVal = null;
                if (pStyle.Attributes["w:val"] != null)
                    styleVal = pStyle.Attributes["w:val"].Value;
                // Paragraphs with their own pBdr keep it. The "w:defaultPCrop" entry is not
                // applied here unless a paragraph's style value equals that key.
                if (styleVal != null && StyleBorders.Contains(styleVal) && pStyle.ParentNode.SelectSingleNode("w:pBdr", context.namespaceManager) == null)
                {
                    XmlNode pPr = pStyle.ParentNode;
                    // Appending through InnerXml re-parses the whole pPr content, with the border
                    // markup added after the existing children.
                    pPr.InnerXml = pPr.InnerXml + StyleBorders[styleVal];
                }
            }
        }
        #endregion

        #endregion

        #region Inner classes


        /// <summary>Class to storage based style informations</summary>
        public class StyleEntry
        {
            /// <summary>
            /// Id of the parent style. Null or "" marks the end of the chain.
            /// </summary>
            public string BasedOnId;
            /// <summary>
            /// The pBdr markup plus indent hints, or "" when there is none. ResolveBorder
            /// overwrites it with the inherited value.
            /// </summary>
            public string BorderXml;
            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="bStyle">string</param>
            /// <param name="pBrd">string</param>
            public StyleEntry(string bStyle, string pBrd)
            {
                BasedOnId = bStyle;
                BorderXml = pBrd;
            }
        }

        #endregion
    }
    internal class XmlPackageFlattener
    {
        #region Methods
        #region add getWordMLStream method
        public XmlPackageFlattener()
        { }

        /// <summary>
        /// Input docx path to get its WordML
        /// </summary>
        /// <param name="rMPath">string</param>
        /// <returns>MemoryStream</returns>
        public Stream LoadStream(string rMPath)
        {
            // The source file is opened for reading and held open while the conversion runs, but
            // the converter is given the path, not this stream, and nothing reads from fs here.
            Stream fs = new FileStream(rMPath, FileMode.Open, FileAccess.Read);
            Stream out_f = new MemoryStream();
            WordMlConverter2.Convert(rMPath, ref out_f);
            // The output is rewound so the caller reads the converted document from its start.
            out_f.Position = 0;
            // Any error while closing the source handle is discarded and the converted stream is
            // still returned.
            try
            {
                if (fs != null)
                    fs.Close();
                fs = null;
            }
            catch
            { }
            return out_f;
        }

        /// <summary>
        /// Input docx path to get its WordML
        /// </summary>
        /// <param name="rMPath">string</param>
        /// <param name="output">Stream</param>
        public void LoadStream(string rMPath, ref Stream output)
        {
            Stream fs = new FileStream(rMPath, FileMode.Open, FileAccess.Read);
            // Because output is passed by ref, the converter may replace it, and the rewind
            // applies to whatever stream it holds afterwards.
            WordMlConverter2.Convert(rMPath, ref output);
            output.Position = 0;
            fs.Close();
        }

        /// <summary>
        /// Input docx stream to get its WordML
        /// </summary>
        /// <param name="input">Stream</param>
        /// <param name="output">Stream</param>
        public void LoadStream(Stream input, ref Stream output)
        {
            // No file handle is involved, and the caller keeps ownership of the input stream.
            WordMlConverter2.Convert(input, ref output);
            output.Position = 0;
        }

        #endregion

        #region add getWordMLStream2007 method

        /// <summary>
        /// Input docx path to get its WordML for office 2007
        /// </summary>
        /// <param name="rMPath">string</param>
        /// <returns>MemoryStream</returns>
        public Stream LoadBufferedStream(string rMPath)
        {
            Stream fs = new FileStream(rMPath, FileMode.Open, FileAccess.Read);
            Stream out_f = new MemoryStream();
            // Same flow as LoadStream(string), but the conversion goes through ConvertAlternate.
            WordMlConverter2.ConvertAlternate(rMPath, ref out_f);
            out_f.Position = 0;
            try
            {
                if (fs != null)
                    fs.Close();
                fs = null;
            }
            catch
            { }
            return out_f;
        }

        /// <summary>
        /// Input docx path to get its WordML for office 2007
        /// </summary>
        /// <param name="rMPath">string</param>
        /// <param name="output">Stream</param>
        public void LoadBufferedStream(string rMPath, ref Stream output)
        {
            Stream fs = new FileStream(rMPath, FileMode.Open, FileAccess.Read);
            WordMlConverter2.ConvertAlternate(rMPath, ref output);
            output.Position = 0;
            fs.Close();
        }

        /// <summary>
        /// Input docx stream to get its WordML for office 2007
        /// </summary>
        /// <param name="input">Stream</param>
        /// <param name="output">Stream</param>
        public void LoadBufferedStream(Stream input, ref Stream output)
        {
            // Stream counterpart of LoadBufferedStream; the output is rewound after
            // ConvertAlternate writes it.
            WordMlConverter2.ConvertAlternate(input, ref output);
            output.Position = 0;
        }

        #endregion
        #endregion
    }
}
