using System;
using System.IO;
using System.Runtime.InteropServices;
using System.EnterpriseServices;
using System.Drawing.Printing;
using System.Collections;

using Dalronia.Core;
using Dalronia.Drawing.Document;

namespace Dalronia.Publisher
{
	///<ATTRIBUTE>
	///	<DisplayName>APLog's description.</DisplayName>
	///</ATTRIBUTE>
	///<SUMMARY>
	///	APLog instance is contain information about publishing results.
	///	Short information could be retrieved with call toString(). APEngine create it 
	///	after each publishing operation
	///</SUMMARY>
	///<DSPE_INFO src=".\documents\other\release_manual\publishing\publisher\API\COM\Definition\APLog.html"></DSPE_INFO>
	///<MISMATCH_INFO src=".\documents\other\release_manual\publishing\publisher\API\COM\Definition\APLog.html"></MISMATCH_INFO>
	[Guid("F677A52B-D1C7-49e4-AEA1-11BE5CDA2B5B")]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class APLog
	{
		///<ATTRIBUTE>
		///	<DisplayName>Exception thrown during publishing proccess</DisplayName>
		///	<possible_values>
		///		"System.Exception" - if publishing failed.
		///		"null" - if success.
		///	</possible_values>
		///</ATTRIBUTE>
		private Exception exception;
		///<ATTRIBUTE>
		///	<DisplayName>Time used for publishing process</DisplayName>
		///</ATTRIBUTE>
		private System.TimeSpan time;
		///<ATTRIBUTE>
		///	<DisplayName>Collection of almost APWarnings instances</DisplayName>
		///</ATTRIBUTE>
		private ArrayList warnings;

		/// <summary>
		/// old is the warning count taken before the operation. Only entries from index old onward
		/// are copied. With old = 3 and 5 warnings, the log holds the last 2.
		/// </summary>
		internal APLog(System.TimeSpan time, ProgressTracker document, int old, Exception e)
		{
			warnings = new ArrayList(document.Warnings.Count-old);
			System.Collections.IEnumerator enumera = document.Warnings.GetEnumerator();
			int index = 0;
			while (enumera.MoveNext())
			{
				if (index >= old)
				{
					Warning warnng = (Warning)enumera.Current;
					warnings.Add(new APWarning(warnng.Message, warnng.Source)); 
				}
				index++;
			}
	
			this.exception = e;
			this.time = time;
		}

		/// <summary>
		/// Failed log with zero time and no warnings.
		/// </summary>
		internal APLog(Exception e)
		{
			exception = e;
			warnings = new ArrayList();
			time = new TimeSpan();
		}

		/// <summary>
		/// Формирует успешный лог
		/// </summary>
		public APLog()
		{
			exception = null;
			time = new TimeSpan();
			warnings = new ArrayList();
		}

		#region Public members
		///<ATTRIBUTE>
		///	<DisplayName>warnings getter.</DisplayName>
		///	<possible_values>
		///		"System.Collections.ArrayList" - almost APWarning instances inside.
		///		"null" - never.
		///	</possible_values>
		///</ATTRIBUTE>
		///<SUMMARY>Instance information method.</SUMMARY>
		public ArrayList Warnings {
			get {return warnings;}
		}

		///<ATTRIBUTE>
		///	<DisplayName>succeed getter.</DisplayName>
		///	<possible_values>
		///		"sfalse" - bad publishing status.
		///		"true" - otherwise.
		///	</possible_values>
		///</ATTRIBUTE>
		///<SUMMARY>Instance information method.</SUMMARY>
		public bool Succeed 
		{
			get {return exception==null;}
		}

		///<ATTRIBUTE>
		///	<DisplayName>description getter.</DisplayName>
		///	<possible_values>
		///		"null" - succeed status.
		///		"System.Exception" - exception, where has been thrown.
		///	</possible_values>
		///</ATTRIBUTE>
		///<SUMMARY>Instance information method.</SUMMARY>
		public System.Exception Error {
			get {return exception;}
		}

		/// <summary>
		/// Accumulates information from succeed aplog.
		/// </summary>
		/// <param name="log">APLog instance. Contain succeed log information.</param>
		public void Add(APLog log) { 
			// Warnings and times are summed. The first non-null exception is kept, so the combined
			// log fails if any part failed.
			warnings.AddRange(log.warnings);
			time += log.time;
			if (exception == null) exception = log.exception;
		}

		///<ATTRIBUTE>
		///	<DisplayName>publishing time getter.</DisplayName>
		///	<possible_values>
		///		"System.TimeSpan" - publishing time.
		///	</possible_values>
		///</ATTRIBUTE>
		///<SUMMARY>Instance information method.</SUMMARY>
		public TimeSpan TimeUsed
		{
			get {return time;} 
		}
		/// <summary>
		/// Возвращает краткую информацию.
		/// </summary>
		public string ToString(string operation, bool printWarnings)
		{
			// A null or empty operation produces a capitalised sentence with no prefix.
			System.Text.StringBuilder b = new System.Text.StringBuilder(operation);
			if (b.Length > 0)
				if (this.Succeed)
					b.AppendFormat(" succeed in {0} seconds with {1} messages",
						this.time.TotalSeconds.ToString("F2"), this.warnings.Count==0 ? "no" : this.warnings.Count.ToString());
				else
					b.AppendFormat(" failed with message : {0}", this.exception.Message);
			else
				if (this.Succeed)
					b.AppendFormat("Succeed in {0} seconds with {1} messages",
						this.time.TotalSeconds.ToString("F2"), this.warnings.Count==0 ? "no" : this.warnings.Count.ToString());
				else
					b.AppendFormat("Failed with message : {0}", this.exception.Message);
			// Warnings are listed only on success, one per line, as "message (source)".
			if (printWarnings && Succeed)
				foreach (APWarning obj in warnings) b.AppendFormat("\n{0}", obj);
			return b.ToString();
		}

		/// <summary>
		/// Возвращает краткую информацию.
		/// </summary>
		public override string ToString() {
			return ToString(null, true);
		}
		#endregion
	}

	///<ATTRIBUTE>
	///	<DisplayName>APSource's description.</DisplayName>
	///</ATTRIBUTE>
	///<SUMMARY>
	///	Instance contain publishing source, like XSLT, XSLFO, SVG or XHTML configuration
	///	apply external structure instanses.
	///</SUMMARY>
	///<DSPE_INFO src=".\documents\other\release_manual\publishing\publisher\API\COM\Definition\APSource.html"></DSPE_INFO>
	///<MISMATCH_INFO src=".\documents\other\release_manual\publishing\publisher\API\COM\Definition\APSource.html"></MISMATCH_INFO>
	[Guid("49B391B0-8C30-4b9c-9B68-DEC5A0737DE4")]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class APSource
		: IDisposable
	{
		internal Dalronia.Core.Source source;
		internal APSourceFormat inputFormat;
		internal IDocumentNode document;

		private APSource(Source source, APSourceFormat inputFormat)
		{
			this.source = source;
			this.inputFormat = inputFormat;
		}
		
		private static APSource Create(Source source, APSourceFormat inputFormat) {
			return new APSource(source, inputFormat);
		}

		///<ATTRIBUTE>
		///	<DisplayName>Create external instance.</DisplayName>
		///	<possible_values>
		///		"URI string" - correct URI string.
		///	</possible_values>
		///</ATTRIBUTE>
		///<SUMMARY>Just create instance and fill handler.</SUMMARY>
		public static APSource Create(string uri) {
			return Create(Source.Create(uri), APSourceFormat.Unknown);
		}

		///<ATTRIBUTE>
		///	<DisplayName>Create external instance.</DisplayName>
		///	<possible_values>
		///			<appendix name = "APSourceFormat">
		///				The way how to handle uri content.
		///			</appendix>
		///		"URI string" - correct URI string.
		///	</possible_values>
		///</ATTRIBUTE>
		///<SUMMARY>Just create instance and fill handler.</SUMMARY>
		public static APSource Create(string uri, APSourceFormat inputFormat) {
			return Create(Source.Create(uri), inputFormat);
		}

		public static APSource Create(Stream stream, string baseURI,
			APSourceFormat inputFormat, bool takesOwnership)
		{
			// An empty base URI resolves to "temp" under the current directory.
			if (baseURI == null || baseURI.Length == 0) baseURI = Path.GetFullPath("temp");

			return Create(new Source.StreamSource(stream, takesOwnership, 
				Source.Create(baseURI), null), inputFormat);
		}

		// The caller keeps ownership of the stream (Xml2PDFConnector's stream overloads).
		public static APSource Create(Stream stream, string baseURI) {
			return Create(stream, baseURI, APSourceFormat.Unknown, false);
		}

		public static APSource Create(Stream stream, string baseURI, APSourceFormat inputFormat) {
			return Create(stream, baseURI, inputFormat, false);
		}

		public static APSource Create(Stream stream, APSourceFormat inputFormat) {
			// The caller keeps ownership of the stream.
			return Create(stream, null, inputFormat, false);
		}

		///<ATTRIBUTE>
		///	<DisplayName>Create external XSLT instance.</DisplayName>
		///	<possible_values>
		///		"XSLT URI string" - correct URI string.
		///	</possible_values>
		///</ATTRIBUTE>
		///<SUMMARY>Create external XSLT instance.</SUMMARY>
		public static APSource CreateXSLT(string xsltUri) {
			return Create(xsltUri, APSourceFormat.XSLT);
		}

		///<ATTRIBUTE>
		///	<DisplayName>Create external XSLFO instance.</DisplayName>
		///	<possible_values>
		///		"XSLFO URI string" - correct URI string.
		///	</possible_values>
		///</ATTRIBUTE>
		///<SUMMARY>Create external XSLFO instance.</SUMMARY>
		public static APSource CreateFO(string foUri) {
			return Create(foUri, APSourceFormat.FO);
		}

		///<ATTRIBUTE>
		///	<DisplayName>Create external SVG instance.</DisplayName>
		///	<possible_values>
		///		"SVG URI string" - correct URI string.
		///	</possible_values>
		///</ATTRIBUTE>
		///<SUMMARY>Create external SVG instance.</SUMMARY>
		public static APSource CreateSVG(string svgUri) {
			return Create(svgUri, APSourceFormat.SVG);
		}

		///<ATTRIBUTE>
		///	<DisplayName>Create external XHTML instance.</DisplayName>
		///	<possible_values>
		///		"XHTML string" - correct URI string.
		///	</possible_values>
		///</ATTRIBUTE>
		///<SUMMARY>Create external XHTML instance.</SUMMARY>
		public static APSource CreateXHTML(string xhtmlUri) {
			return Create(xhtmlUri, APSourceFormat.XHTML);
		}

		///<ATTRIBUTE>
		///	<DisplayName>Create external Word2003 document instance.</DisplayName>
		///	<possible_values>
		///		"uri" - correct URI string.
		///	</possible_values>
		///</ATTRIBUTE>
		///<SUMMARY>Create external Word2003 document instance</SUMMARY>
		internal static APSource CreateWord2003Xml(string uri) {
			return Create(uri, APSourceFormat.Word2003Xml);
		}

		///<ATTRIBUTE>
		///	<DisplayName>Create external Word2007 docx instance.</DisplayName>
		///	<possible_values>
		///		"uri" - correct URI string.
		///	</possible_values>
		///</ATTRIBUTE>
		///<SUMMARY>Create external Word2007 docx instance</SUMMARY>
		// Other name of CreateWord2003Xml (Xml2PDFConnector.WordML2PDF).
		public static APSource CreateWordML(string uri) {
			return CreateWord2003Xml(uri);
		}

		internal static APSource CreateWord2007DocX(string uri) {
			return Create(uri, APSourceFormat.Word2007DocX);
		}

		///<ATTRIBUTE>
		///	<DisplayName>Create external Word2007 docx instance.</DisplayName>
		///	<possible_values>
		///		"uri" - correct URI string.
		///	</possible_values>
		///</ATTRIBUTE>
		///<SUMMARY>Create external Word2007 docx instance.</SUMMARY>
		public static APSource CreateDocX(string docXUri) {
			return Create(docXUri, APSourceFormat.Word2007DocX);
		}

		///<ATTRIBUTE>
		///	<DisplayName>Apply external XSLT.</DisplayName>
		///	<possible_values>
		///		"APSource" - XSLT APSource instance.
		///		"null" - never.
		///	</possible_values>
		///</ATTRIBUTE>
		///<SUMMARY>Apply external XSLT.</SUMMARY>
		public APSource ApplyXSLT(APSource xslt) {
			// By default the source takes ownership of the stylesheet.
			return ApplyXSLT(xslt, true);
		}

		public APSource ApplyXSLT(APSource xslt, bool takeOwnership) {
			if (xslt == null) throw new ArgumentNullException("xslt");

			// Only sources created with the XSLT format are accepted.
			if (xslt.inputFormat == APSourceFormat.XSLT)
				source.ApplyTransform(xslt.source, takeOwnership);
			else
				throw new ArgumentException("Invalid XSLT source.");

			return this;
		}

		void IDisposable.Dispose() {
			// Close and Dispose both release the underlying source.
			if (source != null) source.Dispose();
		}

		public void Close() {
			((IDisposable)this).Dispose();
		}
	}

	/// <summary>
	/// This class is defines a warning item.
	/// </summary>
	///<ATTRIBUTE>
	///	<DisplayName>APWarning's description.</DisplayName>
	///	<DisplayNameLocalized name = "APWarningDN"/>
	///</ATTRIBUTE>
	///<SUMMARY>
	///	This class is defines warning.
	///</SUMMARY>
	public struct APWarning
	{
		private string message;
		private string source;

		internal APWarning(string message, object source) {
			this.message = message; 
			// A null source becomes an empty string, so Source is never null.
			this.source = source == null ? string.Empty : source.ToString();
		}

		/// <summary>
		/// Returns a warning message.
		/// </summary>
		public string Message {
			get {return message;}
		}

		/// <summary>
		/// Returns a component name, created warning.
		/// </summary>
		public string Source {
			get {return source;}
		}
	
		/// <summary>
		/// See base docs.
		/// </summary>
		public override string ToString() {
			return string.Format("{0} ({1})", message, source);
		}
	}
}
