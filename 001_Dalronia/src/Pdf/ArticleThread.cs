/*
 * Wraps a PDF thread dictionary, giving lazily cached access to its first bead (key F) and its
 * info dictionary (key I); setters write the wrapped dictionary back under the key.
 */
namespace Dalronia.Pdf { 
	using System; 

	/// <summary>
	/// Pdf Thread
	/// </summary>
	internal class ArticleThread : ActionBase {
		private ArticleBead firstBead;
		private ThreadInfo info;
		public static ActionBase Factory(PdfDirectObject obj) { return new ArticleThread(obj); }
		public ArticleThread(PdfDirectObject obj) : base(obj) { }
		public string Type { get { return "Thread"; } }
		/// <summary>
		/// Unlike the bead links, the first bead is constructed directly rather than looked up in
		/// Resources; a missing F yields null.
		/// </summary>
		public ArticleBead FirstBead { set { firstBead = value; Dictionary["F"] = (PdfObject)firstBead.Dictionary; } get { if(firstBead != null) return firstBead; 
			PdfDictionary dict = Dictionary["F"] as PdfDictionary; if(dict != null) firstBead = new ArticleBead(dict); return firstBead; } }
		public ThreadInfo Info { set { info = value; Dictionary["I"] = (PdfObject)info.InfoDictionary; } get { if(info != null) return info; 
			PdfDictionary dict = Dictionary["I"] as PdfDictionary; if(dict != null) info = new ThreadInfo(dict); return info; } }
	}
}
