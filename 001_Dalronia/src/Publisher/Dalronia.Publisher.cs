/*
 * Static publishing entry points built on a licence state kept by Security. Init loads a serial
 * key once, and Append and AddBackground call it or depend on it before placing a source into a
 * destination's document. Append lays the source out on plain 600 by 800 pages. AddBackground lays
 * it out into a PhysicalDocument that collects pages, then stamps them onto an existing page
 * range. Both count warnings before they start, attach the destination's handlers, catch every
 * exception into the returned APLog and detach afterwards. GDIPlusPrint hooks a GDIPrinter onto a
 * PrintDocument's events.
 */
using System;
using System.Resources;
using System.Reflection;
using System.Runtime.InteropServices;
using System.EnterpriseServices;
using Dalronia.Core;
using Dalronia.Drawing.Document.Faces;
using Dalronia.Drawing.Document;

namespace Dalronia.Publisher
{
	[Guid("58ACECDB-D155-495f-94B3-A1B6A4B51BA3")]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public sealed partial class APEngine
	{
		/// <summary>
		/// Only code inside the class can create an instance, so callers use the static members.
		/// </summary>
		private APEngine() { }

		#region Licence

		private static string QueryLicence(uint[] key)
		{
			return (string)Security.Invoke("c", new object[] { key });
		}

		/// <summary>
		/// The loaded key is encoded first because QueryLicence takes the encoded form, not the raw
		/// string.
		/// </summary>
		static public string GetLicenceInfo() { return QueryLicence(CodecUtils.Encode(Security.LoadedKey)); }

		private static void RegisterAssembly(uint[] key, System.Reflection.Assembly assembly)
		{
			Security.Invoke("a", new object[] { key, assembly });
		}

		/// <summary>
		/// A null or empty key falls back to Security.serialKey. If the key equals the one already
		/// loaded, nothing happens, so repeated calls with the same key are cheap. Security.Load
		/// must run before the encode because the encode reads Security.LoadedKey.
		/// </summary>
		static public void Init(string serialKey) {
			if (serialKey == null || serialKey.Length == 0) serialKey = Security.serialKey;
			if (!String.Equals(serialKey, Security.LoadedKey)) {
				new Dalronia.Xml2PDF.Xml2PdfOptions();
				Security.Load(serialKey);
				RegisterAssembly(CodecUtils.Encode(Security.LoadedKey),
					System.Reflection.Assembly.GetExecutingAssembly());
			}
		}

		/// <summary>
		/// A null result chooses the Place overload without a configuration string in Append.
		/// </summary>
		private static string GetAppendConfiguration(int source, int pageCount)
		{
			return (string)Security.Invoke("e", new object[] { source, pageCount });
		}

		#endregion

		static public APLog Append(APSource source, APDestination destination)
		{
			// Reloads only if the loaded key differs from the resolved fallback, so publishing
			// never runs before a key has been loaded.
			Init(Security.LoadedKey);

			if (source == null) throw new ArgumentNullException("source");
			if (destination == null) throw new ArgumentNullException("destination");

			DateTime start = DateTime.Now;
			Exception error = null;
			// This is a snapshot of the warning count. APLog skips this many warnings, so the log
			// lists only warnings raised by this call. For example, 3 warnings before and 5 after
			// give a log with 2.
			int warnings = destination.document.Tracker.Warnings.Count;
			
			destination.AttachHandlers();

			try 
            {                
                string configuration = GetAppendConfiguration((int)source.inputFormat, destination.PageCount);
                if (configuration == null)
                    source.document = destination.document.Place(source.source,
                      new PageWriter(destination.document, 
                        new Dalronia.Core.Rectangle2(0, 0, 600, 800)));
                else
                    source.document = destination.document.Place(source.source,
                      new PageWriter(destination.document,
                        new Dalronia.Core.Rectangle2(0, 0, 600, 800)), configuration);
			}
			catch (System.Reflection.TargetInvocationException exc) {error = exc.InnerException;}
			catch (Exception exc) { error = exc; }

			// Every exception is caught above, so handlers are detached even when placement fails.
			destination.DetachHandlers();

			return new APLog(DateTime.Now-start, destination.document.Tracker, warnings, error);
		}

		static private string GetBackgroundConfiguration(int source)
		{
			return (string)Security.Invoke("d", new object[] { source });
		}

		/// <summary>
		/// Both page indices are zero-based and must lie in [0, PageCount). No order is enforced,
		/// and when fromPage is greater than toPage, RenderPages draws nothing.
		/// </summary>
		static public APLog AddBackground(APSource source,
			APDestination destination, int fromPage, int toPage,
			bool useOnlyFirstPage, double level)
		{
			if (source == null) throw new ArgumentNullException("source");
			if (destination == null) throw new ArgumentNullException("destination");
			if (fromPage < 0 || fromPage >= destination.PageCount) throw new ArgumentOutOfRangeException("fromPage");
			if (toPage < 0 || toPage >= destination.PageCount) throw new ArgumentOutOfRangeException("toPage");

			DateTime start = DateTime.Now;
			Exception error = null;
			int warnings = destination.document.Tracker.Warnings.Count;
			
			destination.AttachHandlers();

			try {
				// The variable is assigned inside the Place argument so the same instance can be
				// used afterwards for MarkPhysicalPageCount and RenderPages.
				PhysicalDocument doc = null;
				string configuration = GetBackgroundConfiguration((int)source.inputFormat);
				if (configuration == null)
					source.document = destination.document.
						Place(source.source, doc =new PhysicalDocument(
						destination.document, fromPage, toPage,
						useOnlyFirstPage, level));
				else 
					source.document = destination.document.
						Place(source.source, doc = new PhysicalDocument(
						destination.document, fromPage, toPage,
						useOnlyFirstPage, level), configuration);
				doc.MarkPhysicalPageCount();
				// Runs only after Place has filled the page list through BeginPage.
				doc.RenderPages();
				
			}
			catch (System.Reflection.TargetInvocationException exc) {error = exc.InnerException;}
			catch (Exception exc) { error = exc; }

			destination.DetachHandlers();

			return new APLog(DateTime.Now-start, destination.document.Tracker, warnings, error);
		}

		#region GDI Print
    
		static private void CheckPrintSupport() {}

		/// <summary>
		/// Prints nothing itself. The GDIPrinter subscribes to BeginPrint, and the work happens
		/// when the caller prints the PrintDocument. The event subscription keeps the printer alive
		/// until then.
		/// </summary>
		static public void GDIPlusPrint(APDestination gdiPlus,
			System.Drawing.Printing.PrintDocument printDoc)
		{
			CheckPrintSupport();

			if (gdiPlus == null) throw new ArgumentNullException("gdiPlus");
			if (printDoc == null) throw new ArgumentNullException("printDoc");
			
			if (gdiPlus.outputFormat != APDestinationFormat.GDIPlus) 
				throw new InvalidOperationException(string.Format(
					"GDIPlusPrint method can not operate with {0} destinations.",
					gdiPlus.outputFormat));

			new GDIPrinter(gdiPlus, printDoc);
		}
	
		#endregion
    
		/// <summary>
		/// This document is used to prepare background document.
		/// </summary>
		private class PhysicalDocument : PageOutput
		{
			/// <summary>
			/// Holds the background pages created by BeginPage. It stays null until the first
			/// BeginPage call.
			/// </summary>
			private System.Collections.ArrayList pages;
			private readonly DocumentContext document;
			private readonly int fromPage;
			private readonly int toPage;
			private readonly bool useOnlyFirstPage;
			private readonly double level;

			public PhysicalDocument(DocumentContext document, int fromPage, int toPage,
				bool useOnlyFirstPage, double level)
			{
				this.document = document;
				this.fromPage = fromPage;
				this.toPage = toPage;
				this.useOnlyFirstPage = useOnlyFirstPage;
				this.level = level;
			}

			/// <summary>
			/// Stamps a background page onto each destination page from fromPage to toPage, both
			/// included. The background pages are reused in a cycle, or only the first one when
			/// useOnlyFirstPage is set. For example, pages 0 to 4 with 2 backgrounds use indices
			/// 0,1,0,1,0. At least one BeginPage call is needed first.
			/// </summary>
			public void RenderPages()
			{
				int index = 0;
				for (int i = fromPage; i <= toPage; i++) {
					document.Pages[i].Writer.Begin();
					document.Pages[i].AddPosition(pages[index] as Page2, document.Pages[i].Bounds, new OutlineLevel(level));
					document.Pages[i].Writer.End();
					if (!useOnlyFirstPage) {
						index++;
						if (index == pages.Count) index = 0;
					}
				}
			}
        
			/// <summary>
			/// Every call creates a new page, appends it to the list and returns it as the page
			/// state. With useOnlyFirstPage, later calls first reset the layout and canvas, but the
			/// page is still added. Only pages[0] is ever stamped in that case.
			/// </summary>
			public override object BeginPage(Dalronia.Core.Rectangle2 bounds)
			{
				if (pages == null) pages = new System.Collections.ArrayList();
				else if (useOnlyFirstPage) {
						layout = null;
						currentCanvas = null;
						pageStyle = new OutlineLevel(level);
						currentBounds = bounds;
						currentPage = null;
					}

				currentBounds = bounds;
				currentPage = document.CreatePage(bounds);
				pageStyle = new OutlineLevel(level);
				currentContext = new Dalronia.Drawing.AffineMatrix();
				pages.Add(currentPage);
				return currentPage;
			}
			/// <summary>
			/// A null state clears the current page. Otherwise the page returned by BeginPage is
			/// restored with its bounds, a fresh style and a new matrix.
			/// </summary>
			public override void ResumePage(object state)
			{
				if (state == null) {
					layout = null;
					currentCanvas = null;
					pageStyle = new OutlineLevel(level);
					currentPage = null;
					return;
				}

				currentPage = state as Page2;
				currentBounds = currentPage.Bounds;				
				pageStyle = new OutlineLevel(level);
				currentContext = new Dalronia.Drawing.AffineMatrix();
			}

			/// <summary>
			/// Pages stay in the list after they end, so RenderPages can use them later.
			/// </summary>
			public override void EndPage(object state) {}
		}

		// основано на: http://support.microsoft.com/default.aspx?scid=%2fsupport%2fmsdn%2fpreview.asp%3fid%3dMSDNBTA060702

		// Исключения прокидываются наружу, так как этот класс создается пользователем.
		private class GDIPrinter
		{
			readonly APDestination gdiPlus;
			readonly System.Drawing.Printing.PrintDocument printDoc;

			/// <summary>
			/// Holds the 1-based number of the page to print next. The value -1 means the first
			/// QueryPageSettings call has not happened yet.
			/// </summary>
			int currentPage = -1;
        
			public GDIPrinter(APDestination gdiPlus,
				System.Drawing.Printing.PrintDocument printDoc)
			{
				this.gdiPlus = gdiPlus;
				this.printDoc = printDoc;
				printDoc.BeginPrint += new System.Drawing.Printing.PrintEventHandler(OnBeginPrint);
			}

			void OnQueryPageSettings(object s, System.Drawing.Printing.QueryPageSettingsEventArgs e)
			{
				// On the first query, printing starts at the dialog's FromPage for a page range,
				// otherwise at page 1.
				if (currentPage < 0) {
					if (e.PageSettings.PrinterSettings.PrintRange == System.Drawing.Printing.PrintRange.SomePages)
					    currentPage = e.PageSettings.PrinterSettings.FromPage;
						else
					currentPage = 1;
				}
				if (currentPage < gdiPlus.PageCount &&
					e.PageSettings.PrinterSettings.PrintRange == System.Drawing.Printing.PrintRange.SomePages &&
					currentPage > e.PageSettings.PrinterSettings.ToPage) {}
			}
        
			void OnPrintPage(object s, System.Drawing.Printing.PrintPageEventArgs e)
			{
				// Subtracting 1 turns the 1-based page number into the 0-based index used by
				// Pages.
				Dalronia.Drawing.Document.Rendering.PoweredByBadge page = gdiPlus.document.Pages[currentPage-1] as Dalronia.Drawing.Document.Rendering.PoweredByBadge;
				// Scales the document page's bounds onto the printer page edges given by
				// e.PageBounds.
				Dalronia.Drawing.AffineMatrix matrix = Dalronia.Drawing.AffineMatrix.FromRectangles(page.Bounds,
					new Dalronia.Core.Rectangle2(
					e.PageBounds.Left,
					e.PageBounds.Top,
					e.PageBounds.Right,
					e.PageBounds.Bottom));
				Dalronia.Drawing.Document.VisibilityOptions info =
					new Dalronia.Drawing.Document.VisibilityOptions();
				info.Print2 = true;
				page.Render(e.Graphics, matrix, info);

				currentPage++;
				// Stops after the last document page or past ToPage for a page range. For example,
				// with 5 pages and a range of 2 to 3, pages 2 and 3 print, then 4 is greater than
				// 3. Unsubscribing leaves HasMorePages false, which ends the job.
				if (currentPage > gdiPlus.PageCount ||
					e.PageSettings.PrinterSettings.PrintRange == System.Drawing.Printing.PrintRange.SomePages && currentPage > e.PageSettings.PrinterSettings.ToPage) {
					printDoc.BeginPrint -= new System.Drawing.Printing.PrintEventHandler(OnBeginPrint);
					printDoc.EndPrint -= new System.Drawing.Printing.PrintEventHandler(OnEndPrint);
					printDoc.PrintPage -= new System.Drawing.Printing.PrintPageEventHandler(OnPrintPage);
					printDoc.QueryPageSettings -= new System.Drawing.Printing.QueryPageSettingsEventHandler(OnQueryPageSettings);
				} else
					e.HasMorePages = true;
			}
        
			/// <summary>
			/// Removes all four handlers, so this printer serves only one print job. Printing again
			/// needs a new GDIPlusPrint call.
			/// </summary>
			void OnEndPrint(object s, System.Drawing.Printing.PrintEventArgs e)
			{
				printDoc.BeginPrint -= new System.Drawing.Printing.PrintEventHandler(OnBeginPrint);
				printDoc.EndPrint -= new System.Drawing.Printing.PrintEventHandler(OnEndPrint);
				printDoc.PrintPage -= new System.Drawing.Printing.PrintPageEventHandler(OnPrintPage);
				printDoc.QueryPageSettings -= new System.Drawing.Printing.QueryPageSettingsEventHandler(OnQueryPageSettings);
			}
        
			void OnBeginPrint(object s, System.Drawing.Printing.PrintEventArgs e)
			{
				// Page handlers are added only when there are pages. EndPrint is always subscribed
				// so cleanup still runs.
				if (gdiPlus.PageCount > 0) {
					printDoc.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(OnPrintPage);
					printDoc.QueryPageSettings += new System.Drawing.Printing.QueryPageSettingsEventHandler(OnQueryPageSettings);
				}
				printDoc.EndPrint += new System.Drawing.Printing.PrintEventHandler(OnEndPrint);
			}
		}
	} // end of APEngine class
}
