/*
 * Records formatting events for the obsolete Xml2PDF API: warnings are written as "type : message
 * : source" lines to a text writer, standard output by default, while progress values and stage
 * descriptions are only stored and exposed through read-only properties. The first stage ever
 * begun is kept as the root, and each stage end moves the current description back to the parent
 * the caller passes.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Dalronia.Xml2PDF;

namespace Dalronia.Xml2PDF {
	/// <summary>This class is obsolete. Usage of the <see cref="Dalronia.Publisher">Dalronia.Publisher</see>
	/// namespace classes is recomended.</summary>
	[Obsolete("Usage of the Dalronia.Publisher namespace classes is recomended.")]
	public class Xml2PDFEventsReceiver : IEventsReceiver {

		private System.IO.TextWriter output;

		private string current, root;

		private double current_progress, overall_progress;

		public Xml2PDFEventsReceiver(System.IO.TextWriter output) {
			this.output = output;
		}

		public Xml2PDFEventsReceiver() {
			output = System.Console.Out;
		}

	
		/// <summary>
		/// A null writer, possible only through the first constructor, makes warnings silent rather
		/// than failing.
		/// </summary>
		void IEventsReceiver.OnNewWarning(string message, string type, string source, double level) {
			if (output != null)
				output.WriteLine(type + " : " + message + " : " + source);
		}

		void IEventsReceiver.OnProgress(double current, double overall) {
			current_progress = current;
			overall_progress = overall;
		}

		void IEventsReceiver.OnBeginStage(string description, double stageWeight) {
			if (root == null)
				root = description;
			current = description;
		}
	
		void IEventsReceiver.OnEndStage( string description, string parentDescription ) {
			current = parentDescription;
		}

		public string CurrentDescription {
			get { return current;}
		}

		public string RootDescription {
			get { return root;}
		}

		public double CurrentProgress {
			get { return current_progress; }
		}

		public double OverallProgress {
			get { return overall_progress; }
		}
	}
}
