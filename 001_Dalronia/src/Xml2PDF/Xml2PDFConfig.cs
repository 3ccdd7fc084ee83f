using System;
using System.IO;
using System.Security.Policy;
using Dalronia.Xml2PDF;

using Dalronia.Core;

namespace Dalronia.Xml2PDF {
	/// <summary>This class is obsolete. Usage of the <see cref="Dalronia.Publisher">Dalronia.Publisher</see>
	/// namespace classes is recomended.</summary>
	[Obsolete("Usage of the Dalronia.Publisher namespace classes is recomended.")]
	public class Xml2PDFConfig {
		/// <summary>
		/// Holds the actual options; the public constructors only choose how they are loaded.
		/// </summary>
		internal Xml2PdfOptions config;
		private IEventsReceiver eventsReceiver;
		private ProgressTracker nofifier;
		private PDFEncryption pdfEncryption;
		private IMergeFieldResolver resolver;

		public Xml2PDFConfig() {
			config = new Xml2PdfOptions();
		}

		internal Xml2PDFConfig(Source File) {
			config = new Xml2PdfOptions(File);
		}

		public Xml2PDFConfig(string pathToFile) {
			config = new Xml2PdfOptions(pathToFile);
		}

		public Xml2PDFConfig(Stream configStream) {
			config = new Xml2PdfOptions(configStream);
		}

		public Xml2PDFConfig(Xml2PDFConfig initialConfig) {
			// Copies the options of the other instance; receiver, encryption and resolver are not
			// carried over.
			config = new Xml2PdfOptions(initialConfig.config);
		}

		[System.ComponentModel.Browsable(false)]
		/// <summary>Gets or sets an object that will receive events related to the formatting process.</summary>
		/// <remarks>
		/// If value is <see langword="null"/>, instances of the <see cref="Xml2PDFEventsReceiver"/> class
		///  are used internally.
		/// </remarks>
		public IEventsReceiver EventsReceiver {
			get {
				// Created lazily, so the getter never returns null; setting null just makes the
				// next read create a new default receiver.
				if (eventsReceiver == null)
					eventsReceiver = new Xml2PDFEventsReceiver();
				return eventsReceiver;
			}
			set { 
				eventsReceiver = value;
			}
		}

		[System.ComponentModel.Browsable(false)]
		internal ProgressTracker GetSession() {
			// The tracker is built once and cached, so a receiver assigned after the first call is
			// never wired in.
			if (nofifier == null) {
				IEventsReceiver er = EventsReceiver;
				nofifier = new ProgressTracker();
				// Always true because EventsReceiver never returns null.
				if (er != null) {
					nofifier.StageStarted += new ProgressTracker.StageStartedHandler(er.OnBeginStage);
					nofifier.OnEndStage += new ProgressTracker.StageEndedHandler(er.OnEndStage); 
					nofifier.OnProgress += new ProgressTracker.ProgressHandler2(er.OnProgress);
					nofifier.Warnings.WarningRaised += new ProgressTracker.WarningCollection.WarningHandler2(er.OnNewWarning);
				}
			}
			return nofifier;
		}

		[System.ComponentModel.Browsable(false)]
		/// <summary>Gets or sets a PDF encryption specification.</summary>
		public PDFEncryption PDFEncryption {
			get {
				if (pdfEncryption == null) 
					pdfEncryption = new PDFEncryption();
				return pdfEncryption; 
			}
			set { pdfEncryption = value;}
		}

		[System.ComponentModel.Browsable(false)]
		/// <summary>Gets or sets the license key.</summary>
		public static string License {
			get { return LicenseState.LicenseKey;}
			set { 
				// Re-initialises the engine only when the key changes; replacing an existing key
				// is flagged so the next log carries a warning.
				if (LicenseState.LicenseKey != value) {
					if (LicenseState.LicenseKey != null) {
						LicenseState.KeyReassigned = true;
					}
					LicenseState.LicenseKey = value;
					Dalronia.Publisher.APEngine.Init(value);
				}
				// Runs the warm-up render on every assignment, even when the key is unchanged.
				Xml2PDFConnector.Init();
			}
		}

		[System.ComponentModel.Browsable(false)]
		/// <summary>Gets or sets an object that resolves data bindings in the document.</summary>
		public IMergeFieldResolver MergeFieldResolver { 
			get { return resolver; }
			set {
				// The resolver is wrapped and stored in the WordML options; clearing it removes
				// the wrapper too.
				resolver = value;
				if (resolver != null)
					config.WordML.MergeFieldSource = new MergeFieldResolver(value);
				else
					config.WordML.MergeFieldSource = null;
			}
		}
	}
}
//eof
