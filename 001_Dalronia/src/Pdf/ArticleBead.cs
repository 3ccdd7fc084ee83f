/*
 * Wraps a PDF bead dictionary and exposes its links as lazily cached properties. Each getter
 * returns its cached field if set; otherwise it reads its key (P, T, N or V) once and caches a
 * wrapper. Each setter stores the wrapper and writes that wrapper's dictionary under the key.
 * Thread, NextBead and PreviousBead reuse a wrapper from Resources when one exists and construct a
 * new one otherwise.
 */
namespace Dalronia.Pdf {
using Rectangle2 = Dalronia.Core.Rectangle2;
	using System;

	using Dalronia.Core;

	/// <summary>
	/// Pdf Bead
	/// </summary>
	internal class ArticleBead : ActionBase {
		private Page page;
		private ArticleThread thread;
		private ArticleBead nextBead;
		private ArticleBead previousBead;
		private PageRectangle mediaBox;
		
		public static ActionBase Factory(PdfDirectObject obj) { return new ArticleBead(obj); }
		public ArticleBead(PdfDirectObject obj) : base(obj) { }
		public string Type { get { return "Bead"; } }

		/// <summary>
		/// Setting null throws, because page.Dictionary is read. The getter resolves P only when it
		/// is an indirect reference with an owner document, looking it up in that document's Pages.
		/// Otherwise it returns null and caches nothing.
		/// </summary>
		public Page BeadPage { set { page = value; Dictionary["P"] = (PdfObject)page.Dictionary;  } get { if(page != null) return page;
			PdfIndirectObject reference = Dictionary["P", false] as PdfIndirectObject; if(reference == null || reference.OwnerDocument == null) return null; page = reference.OwnerDocument.Pages[reference]; return page;} }

		public ArticleThread Thread { set { thread = value; Dictionary["T"] = (PdfObject)thread.Dictionary;  } get { if(thread != null) return thread; PdfDictionary dict = Dictionary["T"] as PdfDictionary; if(dict == null) return thread;
			thread = Resources.Get(dict, typeof(ArticleThread)) as ArticleThread; if(thread == null) thread = new ArticleThread(dict); return thread; } }

		public ArticleBead NextBead { set { nextBead = value; Dictionary["N"] = (PdfObject)nextBead.Dictionary;  } get { if(nextBead != null) return nextBead; PdfDictionary dict = Dictionary["N"] as PdfDictionary; if(dict == null) return nextBead;
			nextBead = Resources.Get(dict, typeof(ArticleBead)) as ArticleBead; if(nextBead == null) nextBead = new ArticleBead(dict); return nextBead; } }

		public ArticleBead PreviousBead { set { previousBead = value; Dictionary["V"] = (PdfObject)previousBead.Dictionary;  } get { if(previousBead != null) return previousBead; PdfDictionary dict = Dictionary["V"] as PdfDictionary; if(dict == null) return previousBead;
			previousBead = Resources.Get(dict, typeof(ArticleBead)) as ArticleBead; if(previousBead == null) previousBead = new ArticleBead(dict); return previousBead; } }

		/// <summary>
		/// The rectangle is created once and bound to key R. It is seeded from the four numbers of
		/// MediaBox, or zeros if that entry is absent. The setter copies into it through the
		/// getter, so the rectangle is built first.
		/// </summary>
		public Rectangle2 MediaBox { set { MediaBox.CopyFrom(value); } get { if(mediaBox == null){ double[] values = new double[4];  PdfArray array = Dictionary["MediaBox"] as PdfArray; 
			if(array != null) PdfFactory.CopyNumbers(array, 0, 4, values, 0); mediaBox = new PageRectangle(Dictionary, "R", values); } return mediaBox; } }
	}
}
