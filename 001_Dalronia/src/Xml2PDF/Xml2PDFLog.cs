/*
 * Holds the outcome of an obsolete-API formatting run as one error message and an array of warning
 * strings. One constructor copies both from an APLog; the others fill them from a ProgressTracker,
 * where a warning of positive-infinite level becomes the error and the rest become "message
 * source" strings. ToString prints the error line first, then one line per warning.
 */
using System;
using System.Text;
using System.Collections;
using Dalronia.Xml2PDF;

using Dalronia.Core;

namespace Dalronia.Xml2PDF {
	/// <summary>This class is obsolete. Usage of the <see cref="Dalronia.Publisher">Dalronia.Publisher</see>
	/// namespace classes is recomended.</summary>
	[Obsolete("Usega of the Dalronia.Publisher namespace classes is recomended.")]
	public class Xml2PDFLog {
		private string error;
		private string[] warnings;

        internal Xml2PDFLog(Dalronia.Publisher.APLog log) {
            this.error = log.Error.Message;
            this.warnings = new string[log.Warnings.Count];
            for (int i = 0; i < log.Warnings.Count; i++)
                this.warnings[i] = log.Warnings[i].ToString();
        }

		public bool IsFormattedOK {
			get {
				return error == null || 0 == error.Length;
			}
		}

		public bool HasWarnings {
			get { return (Warnings != null && 0 != Warnings.Length); }
		}

		public string ErrorMessage {
			get { return error; }
		}

		public string[] Warnings {
			get { return warnings; }
		}

		public override string ToString() {
			StringBuilder str = new StringBuilder();
			if (!IsFormattedOK) 
				str.Append("ERROR: " + ErrorMessage + "\n");
			if (HasWarnings) 
				foreach (string warning in Warnings) 
					str.Append("WARNING: " + warning + "\n");
			return str.ToString();
		}
		    
        internal Xml2PDFLog(ProgressTracker tracker)
		{
			fillLog(tracker);
		}

		internal Xml2PDFLog(string error, ProgressTracker tracker)
		{
			this.error = error;
			fillLog(tracker);
		}
		
		internal Xml2PDFLog(string error)
		{
			this.error = error;
			fillLog(null);
		}

		private void fillLog(ProgressTracker tracker)
		{
			if (tracker==null)
				tracker = new ProgressTracker();

			ArrayList formatWarnings = new ArrayList();

			// Reading the static flag also clears it, so each key reassignment is reported in only
			// the next log that is filled.
			if (LicenseState.KeyReassigned) {
				formatWarnings.Add("License key was set up at least twice during the formatting process");
				LicenseState.KeyReassigned = false;
			}

			foreach(FormatWarning warning in tracker.Warnings) {
				// Each infinite-level warning overwrites the error, so the last one wins and
				// replaces any error given to the constructor; for levels 1 then infinity, one
				// warning string remains and the error is set.
				if (double.IsPositiveInfinity(warning.Level)) {
					this.error = warning.Message;
				} else {	
					formatWarnings.Add(warning.Message + " " + warning.Source);
				}
			}

			this.warnings = new string[formatWarnings.Count];
			formatWarnings.CopyTo(0, warnings, 0, formatWarnings.Count);
		}
	}//class
}//Xml2PDF
