/*
 * Builds an output page as a PDF form object, with one PdfContentWriter per level and one resource
 * manager shared by all of them. CreateFormXObject merges every level into a single form stream.
 * CollectResources converts each level into its own form object once and caches the result.
 * AddPosition draws another builder's cached per-level forms into the matching levels of this
 * page.
 */
using RenderContext = Dalronia.Drawing.Document.Page2;
using RenderLevel = Dalronia.Drawing.Document.OutlineLevel;
using GraphicsRenderer = Dalronia.Drawing.Document.ContentWriter;
using System;
using System.IO;
using System.Collections;
using Dalronia.Pdf;
using Dalronia.Core;

namespace Dalronia.Drawing.Document.PDF
{
using Rectangle2 = Dalronia.Core.Rectangle2;
    internal class PdfFormBuilder : RenderContext
    {
        /// <summary>
        /// Filled once by CollectResources and keyed by level; it is never rebuilt, so levels added
        /// after the first call are left out.
        /// </summary>
        protected SortedList sortedResources = null;
        protected internal PdfResourceManager pageResources = null;

        public PdfFormBuilder(PdfDocumentWriter document, Rectangle2 bounds) : base(document, bounds)
        {
            pageResources = new PdfResourceManager(document);
            // The default writer is the one for a freshly created level.
            Writer = this[new RenderLevel()];
        }

        public PdfStream CreateFormXObject()
        {
            Stream	resultStream;
            // With several levels, each level's content is enclosed by fixed bytes written before
            // and after it, all in one memory stream.
            if (levels.Count > 1)
            {
                resultStream = new MemoryStream();
                byte[]	buffer = new byte[2048];
                foreach (PdfContentWriter conts in levels.Values)
                {
                    resultStream.WriteByte(113); resultStream.WriteByte(10);
                    Stream	stream = conts.GetContentStream();
                    int	readed;
                    while((readed = stream.Read(buffer, 0, buffer.Length)) != 0)
                    {
                        resultStream.Write(buffer, 0, readed);
                    }
                    resultStream.WriteByte(81); resultStream.WriteByte(10);
                }
            }
            else if (levels.Count == 1)
            {
                // A single level's content stream is used directly, without the enclosing bytes.
                resultStream = ((PdfContentWriter)levels.GetValueList()[0]).GetContentStream();
            }
            else
            {
                resultStream = new MemoryStream();
            }
            // The position is rewound so the whole stream is read; with no levels the form is
            // empty.
            resultStream.Position = 0;
            PdfDictionary	dict = PdfFactory.CreateDictionary();
            dict["Type"] = (PdfObject)PdfFactory.CreateName("XObject");
            dict["Subtype"] = (PdfObject)PdfFactory.CreateName("Form");
            // The form's box comes from the builder's bounds, and its resources are the shared
            // manager's dictionary.
            dict["BBox"] = (PdfObject)PdfFactory.CreateArray(false, new object[] {bounds.Left, bounds.Bottom, bounds.Right, bounds.Top});
            dict["Resources"] = (PdfObject)pageResources.Dictionary.HoldingObject;
            return PdfFactory.CreateStream(resultStream, 0, resultStream.Length, dict, true);
        }

        protected string GetLayerName(RenderLevel level)
        {
            return string.Empty;
        }

        public void CollectResources()
        {
            if (sortedResources == null)
            {
                sortedResources = new SortedList();
                foreach (PdfContentWriter cnt in levels.Values)
                {
                    sortedResources[cnt.Level] = cnt.ToFormXObject();
                }
            }
        }

        public SortedList CollectedResources
        {
            get
            {
                return sortedResources;
            }
        }

        protected override GraphicsRenderer CreateLevel(RenderLevel level)
        {
            return new PdfContentWriter(this, level, pageResources);
        }

        /// <summary>
        /// For a PdfFormBuilder source, each of its level forms is registered as an XObject here
        /// and drawn into the level that ResolveLevel derives from the form's level and the
        /// requested one. Any other page gets only the base handling.
        /// </summary>
        public override void AddPosition(RenderContext other, Rectangle2 position, RenderLevel level)
        {
            base.AddPosition(other, position, level);
            PdfFormBuilder	page = other as PdfFormBuilder;
            PdfContentWriter	cnt1;
            if (page != null)
            {
                page.CollectResources();
                foreach (System.Collections.DictionaryEntry np in page.CollectedResources)
                {
                    PdfIndirectObject		resRef = np.Value as PdfIndirectObject;
                    string		res = pageResources.RegisterXObject(resRef);
                    cnt1 = this[ResolveLevel(this[(RenderLevel)np.Key], level)] as PdfContentWriter;
                    cnt1.Begin();
                    cnt1.SaveState();
                    cnt1.DrawXObject(res);
                    cnt1.RestoreState();
                    cnt1.End();
                }
            }
        }
    }
}
