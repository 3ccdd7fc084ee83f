/*
 * Sets the rules for writing a PDF at one conformance level. Create maps OutputOptions.Conformance
 * to one private handler, and the writer then reads that handler's flags and calls its hooks.
 * PrepareOptions rewrites font options before writing. FilterEncryption, ApplyDocumentInfo,
 * ApplyOutputIntent and ApplyPageBoxes edit the encryption, info, catalog and page dictionaries.
 * ApplyOutputIntent embeds the ICC profile named by OutputOptions.OutputProfile and passes it to
 * the ReadOutputProfile hook, which is how the X-3 and A handlers set isCmyk; their ConvertColor
 * result therefore depends on whether that has already run.
 */
using System;
using System.Text;

using Dalronia.Core;
using Dalronia.Drawing.Colors;
using Dalronia.Pdf;
using System.IO;
using System.Xml;
using System.Reflection;

namespace Dalronia.Drawing.Document.PDF {
	using Source = Dalronia.Core.Source;
	/// <summary>
	/// Base for the per-level rules applied while writing a PDF. Create picks one subclass from
	/// OutputOptions.Conformance, and the writer asks it about options, colours, encryption,
	/// document info, output intents and page boxes.
	/// </summary>
	internal abstract class ConformanceHandler {

        /// <summary>
        /// Shared writer context that handlers read OutputOptions, Tracker and Document from.
        /// PrepareOptions writes corrected options back into its OutputOptions.
        /// </summary>
        protected PdfDocumentWriter Context;

        protected ConformanceHandler(PdfDocumentWriter context) {
            this.Context = context;
        }

        /// <summary>Specifies PDF conformance level.</summary>
        public abstract PdfBlendMode ConformanceLevel {
            get;
        }

        public virtual void PrepareOptions(ProgressTracker tracker) { 
        }

        /// <summary>
        /// Defaults to true; the PDF/A handlers override it to false.
        /// </summary>
        public virtual bool            CanEncryptDocument {
            get {
                return true;
            }
        }

        public abstract bool        AllowsTransparency {            
            get;
        }
        public abstract bool        AllowsAnnotations {
            get;
        }
        public abstract bool        AllowsLayers {
            get;
        }
        public abstract bool        IsCmykOutput {
            get;
        }
        /// <summary>
        /// The PDF/X and PDF/A bases record a warning through Context.Tracker each time this is
        /// read, so it must only be read once the tracker exists.
        /// </summary>
        public abstract bool        SupportsPdfInput {
            get;
        }
        public abstract bool        RequiresOutputIntent {
            get;
        }

        /// <summary>
        /// Inverse of ParseConformance, and each name round-trips, e.g. PdfX32003 gives
        /// "PDF/X-3:2003" and back. AddWarning uses this for every message, so a handler must
        /// report one of these five values or warnings throw.
        /// </summary>
        public static string ToString(PdfBlendMode level) {
            switch (level) {
                case PdfBlendMode.PdfX1a2003:
                    return "PDF/X-1a:2003";
                case PdfBlendMode.PdfX32003:
                    return "PDF/X-3:2003";
                case PdfBlendMode.PdfA1a:
                    return "PDF/A-1a";
                case PdfBlendMode.PdfA1b:
                    return "PDF/A-1b";
                case PdfBlendMode.Default:
                    return "default";
            }
            throw new Exception("Unknown PDF conformance level.");
        }

        /// <summary>
        /// Despite the name, DeviceRGB, HSL and ICCBased colours come back in CMYK form: RGB
        /// through ToCmyk, the others through ToRgb then ToCmyk. DeviceCMYK, DeviceGray and pattern
        /// colours pass through unchanged, and null gives null.
        /// </summary>
        internal IColor ConvertToRgbColor(IColor color) {
            if (color == null) {
                return null;
            }

            switch (color.ColorSpace.Name) {
                case "DeviceRGB": {
                        RgbColor rgb = (RgbColor)color;
                        return ((IColor)rgb.ToCmyk());
                    }
                case "DeviceCMYK":
                case "DeviceGray":
                    return color;
                case "HSL":
                case "ICCBased":
                    return ((IColor)color.ToRgb().ToCmyk());
                case "GradientCS":
                    // Gradients are changed in place: each stop's Color and Out are converted
                    // recursively and written back into the stop, and the same gradient colour is
                    // returned after the switch.
                    foreach (GradientFill.GradientStop stop in ((GradientFill.GradientGeometry)color.ColorSpace).Stops) {
                        stop.Color = ConvertToRgbColor(stop.Color);
                        stop.Out = ConvertToRgbColor(stop.Out);
                    }
                    break;
                case "PatternCS":
                    return color;
                case "SpotColor":
                    // Uses Context.Tracker, so spot colours may only be converted once the tracker
                    // is available. The recursive call then turns the spot colour's RGB form into
                    // CMYK.
                    AddWarning("Spot color is ignored");
                    return ConvertToRgbColor((IColor)color.ToRgb());
                default:
                    // Unlisted colour spaces are first moved to RGB, and the recursive call
                    // handles the result by its colour-space name.
                    return ConvertToRgbColor((IColor)color.ToRgb());
            }

            return color;
        }

        /// <summary>
        /// Mirror of the method above, in the other direction: DeviceRGB is returned as is, and
        /// DeviceCMYK, DeviceGray, HSL, ICCBased, spot and unlisted colours are replaced by their
        /// ToRgb form. Pattern colours are untouched and null gives null.
        /// </summary>
        internal IColor ConvertToCmykColor(IColor color) {
            if (color == null) {
                return null;
            }

            switch (color.ColorSpace.Name) {
                case "DeviceRGB": {
							RgbColor rgb = (RgbColor)color;
                            return ((IColor)rgb);
                        }
                case "DeviceCMYK":
                case "DeviceGray":
                    return ((IColor)color.ToRgb());
                case "HSL":
                case "ICCBased":
                    return ((IColor)color.ToRgb());
                case "GradientCS":
                    // Same in-place rewrite of gradient stops as in ConvertToRgbColor, using this
                    // method for each stop's Color and Out.
                    foreach (GradientFill.GradientStop stop in ((GradientFill.GradientGeometry)color.ColorSpace).Stops) {
                        stop.Color = ConvertToCmykColor(stop.Color);
                        stop.Out = ConvertToCmykColor(stop.Out);
                    }
                    break;
                case "PatternCS":
                    return color;
                case "SpotColor":
                    AddWarning("Spot color is ignored");
                    return (IColor)color.ToRgb();
                default:
                    return (IColor)color.ToRgb();
            }
            return color;
        }

        /// <summary>
        /// Base behaviour keeps every colour as given; the default and PDF/X-1a handlers rely on
        /// the level's own override or on this.
        /// </summary>
        public virtual IColor ConvertColor(IColor color) {
            return color;
        }

        /// <summary>
        /// Any level not listed, including Default, falls back to DefaultConformance.
        /// </summary>
        public static ConformanceHandler Create(PdfDocumentWriter context) {
            switch (context.OutputOptions.Conformance) {
                case PdfBlendMode.PdfX1a2003:
                    return new PdfX1aConformance(context);
                case PdfBlendMode.PdfX32003:
                    return new PdfX3Conformance(context);
                case PdfBlendMode.PdfA1b:
                    return new PdfA1bConformance(context);
                case PdfBlendMode.PdfA1a:
                    return new PdfA1aConformance(context);
            }
            return new DefaultConformance(context);
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "pdf/a-1b" or surrounding spaces throw rather
        /// than falling back to the default.
        /// </summary>
        public static PdfBlendMode ParseConformance(string value) {
            switch (value) {
                case "PDF/X-1a:2003":
                    return PdfBlendMode.PdfX1a2003;
                case "PDF/X-3:2003":
                    return PdfBlendMode.PdfX32003;
                case "PDF/A-1a":
                    return PdfBlendMode.PdfA1a;
                case "PDF/A-1b":
                    return PdfBlendMode.PdfA1b;
                case "default":
                    return PdfBlendMode.Default;
            }

            throw new Exception("Unknown PDF conformance level.");
        }
        /// <summary>
        /// The null is cast to object so that the Context.Tracker overload is chosen; a bare null
        /// would bind to the more specific ProgressTracker overload and dereference a null tracker.
        /// </summary>
        internal void AddWarning(string message) {
            AddWarning(message, (object)null);
        }

        /// <summary>
        /// This overload is for use before Context.Tracker is available, for example in
        /// PrepareOptions. For example, "UseType1Fonts option is ignored" becomes "UseType1Fonts
        /// option is ignored according to PDF/A-1b conformance level."
        /// </summary>
        internal void AddWarning(string message, ProgressTracker tracker) {
            tracker.Warnings.Add(new Warning(String.Format("{0} according to {1} conformance level.", message, ToString(ConformanceLevel)), "PDFP", null));
        }
        /// <summary>
        /// Example: "Document can not be encrypted" on an X-1a handler becomes "Document can not be
        /// encrypted according to PDF/X-1a:2003 conformance level.", and source is kept, e.g. "on
        /// page 3" from ApplyPageBoxes.
        /// </summary>
        internal void AddWarning(string message, object source) {
            Context.Tracker.Warnings.Add(new Warning(String.Format("{0} according to {1} conformance level.", message, ToString(ConformanceLevel)), "PDFP", source));
        }

        public void ProcessXmlDocument(XmlDocument document) {
        }

        /// <summary>
        /// Hook called by EmbedOutputProfile after the profile is parsed and before it is written;
        /// subclasses validate it or record whether output is CMYK.
        /// </summary>
        protected virtual void ReadOutputProfile(IccProfile profile) {
        }

        /// <summary>
        /// Returns the indirect reference of an ICC stream holding the whole profile file. Returns
        /// null only if an exception stops it first. The source stream must be seekable because it
        /// is rewound after parsing.
        /// </summary>
        protected PdfIndirectObject EmbedOutputProfile(ProgressTracker tracker) {
            PdfIndirectObject result = null;
            using (Source source = Source.Create(Context.OutputOptions.OutputProfile)) {
                using (Stream input = source.OpenStream(tracker)) {
                    IccProfile profile = new IccProfile(input);
                    ReadOutputProfile(profile);

                    // Parsing the profile advances the stream, so it is rewound to build the PDF
                    // stream from the start of the file.
                    input.Position = 0;
					PdfStream stream = PdfFactory.CreateStream(input);
                    // N is the component count: CMYK gives 4, RGB gives 3, gray gives 1. The match
                    // ignores case, and other colour spaces get no N entry.
                    switch (profile.ColorSpace.ToLower()) {
                        case "cmyk":
                            stream.Dictionary["N"] = PdfFactory.CreateInteger(4);
                            break;
                        case "rgb":
                            stream.Dictionary["N"] = PdfFactory.CreateInteger(3);
                            break;
                        case "gray":
                            stream.Dictionary["N"] = PdfFactory.CreateInteger(1);
                            break;
                    };
                    result = Context.Document.IndirectObjects.Add(stream);
                }
            }
			return result;
        }

        public abstract void ApplyOutputIntent(PdfDictionary catalog, ProgressTracker tracker);

        public abstract DocumentEncryption FilterEncryption(DocumentEncryption encryption);

        public abstract void ApplyDocumentInfo(PdfDictionary info);

        public abstract void ApplyPageBoxes(PdfDictionary page, int pageNr);

        /// <summary>
        /// Level with no restrictions: everything is allowed, encryption passes through, and the
        /// dictionary hooks leave their input untouched.
        /// </summary>
        private class DefaultConformance : ConformanceHandler {
            public DefaultConformance(PdfDocumentWriter context) : base(context) {
            }

            public override bool        IsCmykOutput {
                get {
                    return false;
                }
            }

            public override PdfBlendMode ConformanceLevel {
                get {
                    return PdfBlendMode.Default;
                }
            }
            public override bool AllowsTransparency {
                get {
                    return true;
                }
            }
            public override bool RequiresOutputIntent {
                get {
                    return true;
                }
            }
            public override bool AllowsAnnotations {
                get {
                    return true;
                }
            }
            public override bool AllowsLayers {
                get {
                    return true;
                }
            }
            public override bool SupportsPdfInput {
                get {
                    return true;
                }
            }

            public override DocumentEncryption FilterEncryption(DocumentEncryption encryption) {
                return encryption;
            }
            public override void ApplyDocumentInfo(PdfDictionary info) {
            }

            public override void ApplyOutputIntent(PdfDictionary catalog, ProgressTracker tracker) {
            }
            public override void ApplyPageBoxes(PdfDictionary page, int pageNr) {
            }
        }

        /// <summary>
        /// PDF/X-1a handler: CMYK-only output, with no annotations, layers or transparency.
        /// </summary>
        private class PdfX1aConformance : PdfXConformanceBase {
            public PdfX1aConformance(PdfDocumentWriter context) : base(context) {
            }

            public override PdfBlendMode ConformanceLevel {
                get {
                    return PdfBlendMode.PdfX1a2003;
                }
            }

            public override bool AllowsAnnotations {
                get {
                    return false;
                }
            }
            public override bool AllowsLayers {
                get {
                    return false;
                }
            }
            /// <summary>
            /// Overrides the PDF/X base, which allows transparency.
            /// </summary>
            public override bool AllowsTransparency {
                get {
                    return false;
                }
            }
            /// <summary>
            /// Overrides the PDF/X base value of true.
            /// </summary>
            public override bool RequiresOutputIntent {
                get {
                    return false;
                }
            }
            public override bool IsCmykOutput {
                get {
                    return true;
                }
            }

            /// <summary>
            /// The version key is set before the base fills in Title, Creator, Producer and
            /// Trapped.
            /// </summary>
            public override void ApplyDocumentInfo(PdfDictionary info) {
                info["GTS_PDFXVersion"] = PdfFactory.CreateString("PDF/X-1a:2003");
                base.ApplyDocumentInfo(info);
            }

            /// <summary>
            /// Only an exact "CMYK" profile passes; anything else records an Error in the warnings
            /// list, and writing continues.
            /// </summary>
            protected override void ReadOutputProfile(IccProfile profile) {
                if (profile.ColorSpace != "CMYK") {
                    Context.Tracker.Warnings.Add(new Error("Output profile color space doesn't correspond PDF conformance level.", ""));
                }
            }
            /// <summary>
            /// Through ConvertToRgbColor this yields CMYK for RGB, HSL and ICC-based colours, and
            /// keeps CMYK and gray.
            /// </summary>
            public override IColor ConvertColor(IColor color) {
                return ConvertToRgbColor(color);
            }
        }

        private class PdfX3Conformance : PdfXConformanceBase {
            /// <summary>
            /// Starts as true, so colours converted before a profile is read are treated as CMYK
            /// output.
            /// </summary>
            private bool    isCmyk = true;

            public PdfX3Conformance(PdfDocumentWriter context) : base(context) {
            }

            public override void ApplyDocumentInfo(PdfDictionary info) {
                info["GTS_PDFXVersion"] = PdfFactory.CreateString("PDF/X-3:2003");
                base.ApplyDocumentInfo(info);
            }

            public override bool AllowsAnnotations {
                get {
                    return false;
                }
            }
            public override bool AllowsLayers {
                get {
                    return false;
                }
            }
            public override bool RequiresOutputIntent {
                get {
                    return false;
                }
            }
            public override bool AllowsTransparency {
                get {
                    return false;
                }
            }

            /// <summary>
            /// A "CMYK" or "RGB" profile sets the output mode. Any other colour space records an
            /// error and leaves isCmyk as it was. The match is case-sensitive.
            /// </summary>
            protected override void ReadOutputProfile(IccProfile profile) {
                switch (profile.ColorSpace) {
                    case "CMYK":
                        isCmyk = true;
                        break;
                    case "RGB":
                        isCmyk = false;
                        break;
                    default:
                        Context.Tracker.Warnings.Add(new Error("Output profile color space doesn't correspond PDF conformance level.", ""));
                        return;
                }
            }

            public override bool IsCmykOutput {
                get {
                    return isCmyk;
                }
            }

            public override PdfBlendMode ConformanceLevel {
                get {
                    return PdfBlendMode.PdfX32003;
                }
            }

            /// <summary>
            /// Example: after an "RGB" profile sets isCmyk false, a DeviceCMYK colour goes through
            /// ConvertToCmykColor and comes back as its ToRgb form.
            /// </summary>
            public override IColor ConvertColor(IColor color) {
                if (isCmyk) {
                    return ConvertToRgbColor(color);
                }
                return ConvertToCmykColor(color);
            }
        }

        private class PdfA1aConformance : PdfAConformanceBase {

            public PdfA1aConformance(PdfDocumentWriter context) : base(context) {
            }
            public override PdfBlendMode ConformanceLevel {
                get {
                    return PdfBlendMode.PdfA1a;
                }
            }

            /// <summary>
            /// The base implementation is empty, so this only adds XMP metadata and marks the
            /// document as PDF/A.
            /// </summary>
            public override void ApplyDocumentInfo(PdfDictionary info) {
                base.ApplyDocumentInfo(info);

                // Every manifest resource whose name ends with PDFA_metadata is processed, and
                // each one replaces Catalog["Metadata"], so the last match wins. If none matches,
                // IsPdfA is still set.
                foreach (string res in Assembly.GetExecutingAssembly().GetManifestResourceNames())
                    if (res.EndsWith("PDFA_metadata")) {
                        using (Stream str = Assembly.GetExecutingAssembly().GetManifestResourceStream(res)) {
                            byte[] data = new byte[str.Length];
                            str.Read(data, 0, data.Length);
                            // The resource is treated as a String.Format template. Placeholders 0
                            // to 2 get the same current time from PdfWriter.FormatDate, and 3 and
                            // 4 get "1" and "A". Any literal brace in the template must be
                            // doubled, or formatting throws.
                            string metadata = Encoding.Default.GetString(data);
                            string date = PdfWriter.FormatDate(DateTime.Now);
                            metadata = String.Format(metadata, date, date, date, "1", "A");
                            data = Encoding.Default.GetBytes(metadata);
                            // The metadata stream is stored as an indirect object, and the catalog
                            // refers to it by that reference.
                            PdfStream stream = PdfFactory.CreateStream(data, 0, data.Length, false, null);
                            stream.Dictionary["Type"] = PdfFactory.CreateName("Metadata");
                            stream.Dictionary["Subtype"] = PdfFactory.CreateName("XML");
                            Context.Document.Catalog["Metadata"] = Context.Document.IndirectObjects.Add(stream);
                        }
                    }

                Context.Document.IsPdfA = true;
            }
        }

        private class PdfA1bConformance : PdfAConformanceBase {

            public PdfA1bConformance(PdfDocumentWriter context) : base(context) {
            }
            public override PdfBlendMode ConformanceLevel {
                get {
                    return PdfBlendMode.PdfA1b;
                }
            }

            /// <summary>
            /// Same as the 1a handler except that the fifth template argument is "B".
            /// </summary>
            public override void ApplyDocumentInfo(PdfDictionary info) {
                base.ApplyDocumentInfo(info);

                // As in the 1a handler, each matching resource overwrites the catalog's Metadata
                // entry in turn.
                foreach (string res in Assembly.GetExecutingAssembly().GetManifestResourceNames())
                    if (res.EndsWith("PDFA_metadata")) {
                        using (Stream str = Assembly.GetExecutingAssembly().GetManifestResourceStream(res)) {
                            byte[] data = new byte[str.Length];
                            str.Read(data, 0, data.Length);
                            string metadata = Encoding.Default.GetString(data);
                            string date = PdfWriter.FormatDate(DateTime.Now);
                            metadata = String.Format(metadata, date, date, date, "1", "B");
                            data = Encoding.Default.GetBytes(metadata);
                            PdfStream stream = PdfFactory.CreateStream(data, 0, data.Length, false, null);
                            stream.Dictionary["Type"] = PdfFactory.CreateName("Metadata");
                            stream.Dictionary["Subtype"] = PdfFactory.CreateName("XML");
                            Context.Document.Catalog["Metadata"] = Context.Document.IndirectObjects.Add(stream);
                        }
                    }

                Context.Document.IsPdfA = true;
            }
        }

        /// <summary>
        /// Not chosen by Create. It only sets the version string before running the PDF/X base
        /// defaults.
        /// </summary>
        private abstract class PdfX4Conformance : PdfXConformanceBase {
            protected PdfX4Conformance(PdfDocumentWriter context) : base(context) {
            }

            public override void ApplyDocumentInfo(PdfDictionary info) {
                info["GTS_PDFXVersion"] = PdfFactory.CreateString("PDF/X-4");
                base.ApplyDocumentInfo(info);
            }

        }

        /// <summary>
        /// Same pattern as the class above, with a different version string.
        /// </summary>
        private abstract class PdfX4pConformance : PdfXConformanceBase {
            protected PdfX4pConformance(PdfDocumentWriter context) : base(context) {
            }
            public override void ApplyDocumentInfo(PdfDictionary info) {
                info["GTS_PDFXVersion"] = PdfFactory.CreateString("PDF/X-4p");
                base.ApplyDocumentInfo(info);
            }
        }

        /// <summary>
        /// Shared PDF/X rules: font options are forced toward embedding, encryption is dropped, the
        /// info dictionary gets required keys, pages get a TrimBox, and a GTS_PDFX output intent is
        /// written.
        /// </summary>
        private abstract class PdfXConformanceBase : ConformanceHandler {
            protected PdfXConformanceBase(PdfDocumentWriter context) : base(context) {
            }

            public override bool SupportsPdfInput {
                get {
                    AddWarning("PDF input documents are not supported.");
                    return false;
                }
            }
            /// <summary>
            /// Each option records a warning only when its value is changed. For example, with
            /// Type1Fonts set and embedding off, the Type1 option is cleared and embedding is
            /// switched on, with two warnings.
            /// </summary>
            public override void PrepareOptions(ProgressTracker tracker) {
                if (Context.OutputOptions.OnlyType1Fonts) {
                    AddWarning("UseType1FontsOnly option is ignored", tracker);
                    Context.OutputOptions.OnlyType1Fonts = false;
                }
                if (Context.OutputOptions.Type1Fonts) {
                    AddWarning("UseType1Fonts option is ignored", tracker);
                    Context.OutputOptions.Type1Fonts = false;
                }
                if (!Context.OutputOptions.EmbedSystemFonts) {
                    AddWarning("MakeEmbedding option is switched on", tracker);
                    Context.OutputOptions.EmbedSystemFonts = true;
                }
                if (!Context.OutputOptions.EmbedSystemFontsAlways) {
                    AddWarning("EmbeddAlways option is switched on", tracker);
                    Context.OutputOptions.EmbedSystemFontsAlways = true;
                }
                base.PrepareOptions(tracker);
            }
            /// <summary>
            /// Missing Title and Creator get placeholder text plus a warning; a missing Producer is
            /// filled with a fixed string silently. Trapped is always set to False, overwriting any
            /// value already present.
            /// </summary>
            public override void ApplyDocumentInfo(PdfDictionary info) {
                if (!info.ContainsKey("Title")) {
                    info["Title"] = PdfFactory.CreateString("Document title.");
                    Context.Tracker.Warnings.Add(new Warning("Title of document is not specified.", "PDFP"));
                }
                if (!info.ContainsKey("Creator")) {
                    info["Creator"] = PdfFactory.CreateString("unknown");
                    Context.Tracker.Warnings.Add(new Warning("Creator of document is not specified.", "PDFP"));
                }
                if (!info.ContainsKey("Producer")) {
                    info["Producer"] = PdfFactory.CreateString("Dalronia Xml2PDF 2007");
                }

                info["Trapped"] = PdfFactory.CreateName("False");
            }

            /// <summary>
            /// Sealed so that every PDF/X level uses the same box rule. A page with TrimBox and
            /// ArtBox loses the ArtBox with a warning; a page with neither gets its MediaBox entry
            /// as TrimBox; a page with only ArtBox is left unchanged.
            /// </summary>
            public sealed override void ApplyPageBoxes(PdfDictionary page, int pageNr) {
                if (page.ContainsKey("TrimBox")) {
                    if (page.ContainsKey("ArtBox")) {
                        AddWarning("ArtBox is ignored", "on page " + pageNr);
                        page.Remove("ArtBox");
                    }
                } else if (!page.ContainsKey("ArtBox")) {
                    page["TrimBox"] = page["MediaBox"];
                }
            }

            /// <summary>
            /// Always returns null, so no encryption is written. A warning is recorded only when
            /// the given encryption is protected.
            /// </summary>
            public override DocumentEncryption FilterEncryption(DocumentEncryption encryption) {
                if (encryption != null && encryption.IsProtected) {
                    AddWarning("Document can not be encrypted");
                }
                return null;
            }
            public override bool AllowsTransparency {
                get {
                    return true;
                }
            }
            public override bool RequiresOutputIntent {
                get {
                    return true;
                }
            }

            /// <summary>
            /// The array is stored on Context.Document.Catalog, not on the catalog parameter. The
            /// intent dictionary is registered as an indirect object before its entries are filled
            /// in.
            /// </summary>
            public override void ApplyOutputIntent(PdfDictionary catalog, ProgressTracker tracker) {
                PdfArray intents = PdfFactory.CreateArray();
                Context.Document.Catalog["OutputIntents"] = intents;

                PdfDictionary intent = PdfFactory.CreateDictionary();
                intents.Add(Context.Document.IndirectObjects.Add(intent));

                intent["Type"] = PdfFactory.CreateName("OutputIntent");
                intent["S"] = PdfFactory.CreateName("GTS_PDFX");
                string condition = Context.OutputOptions.OutputCondition;
                // A null or empty condition is treated as "(custom)".
                if (condition == null || condition.Length == 0) condition = "(custom)";

                // A custom condition gets fixed identifier strings and no RegistryName. Without a
                // profile, an Error is recorded and no DestOutputProfile is written.
                if (condition == "(custom)") {
                    intent["OutputConditionIdentifier"] = PdfFactory.CreateString("Custom");
                    intent["OutputCondition"] = PdfFactory.CreateString("Custom condition identifier");
                    if (Context.OutputOptions.OutputProfile == null || Context.OutputOptions.OutputProfile.Length == 0) {
                        tracker.Warnings.Add(new Error("Output profile must be specified for (custom) output condition.", null));
                    }
                } else {
                    intent["OutputConditionIdentifier"] = PdfFactory.CreateString(Context.OutputOptions.Identifier);
                    intent["OutputCondition"] = PdfFactory.CreateString(Context.OutputOptions.ConditionDescription);
                    intent["RegistryName"] = PdfFactory.CreateString(Context.OutputOptions.RegistryName);
                }

                // A profile is embedded whenever one is named, whatever the condition. This is
                // also where ReadOutputProfile runs.
                if (Context.OutputOptions.OutputProfile != null && Context.OutputOptions.OutputProfile.Length > 0) {
                    intent["DestOutputProfile"] = EmbedOutputProfile(tracker);
                }
            }

        }
        
        /// <summary>
        /// Shared PDF/A rules. isCmyk starts false, so colours converted before a profile is read
        /// are treated as RGB output.
        /// </summary>
        private abstract class PdfAConformanceBase : ConformanceHandler {
            private bool    isCmyk;

            protected PdfAConformanceBase(PdfDocumentWriter context) : base(context) {
            }

            /// <summary>
            /// A major version above 4 records an error, but the colour-space check still runs. For
            /// example, a version 5 CMYK profile gives one error and still sets isCmyk.
            /// </summary>
            protected override void ReadOutputProfile(IccProfile profile) {
                if (profile.MajorVersion > 4) {
                    Context.Tracker.Warnings.Add(new Error("Output profile must have version <= 4.", ""));
                }

                switch (profile.ColorSpace) {
                    case "CMYK":
                        isCmyk = true;
                        break;
                    case "RGB":
                        isCmyk = false;
                        break;
                    default:
                        Context.Tracker.Warnings.Add(new Error("Output profile color space doesn't correspond PDF conformance level.", ""));
                        return;
                }
            }

            public override void ApplyPageBoxes(PdfDictionary page, int pageNr) {
            }

            /// <summary>
            /// Same font-option rewrite as the PDF/X base, with a warning only for each value
            /// actually changed.
            /// </summary>
            public override void PrepareOptions(ProgressTracker tracker) {
                if (Context.OutputOptions.OnlyType1Fonts) {
                    AddWarning("UseType1FontsOnly option is ignored", tracker);
                    Context.OutputOptions.OnlyType1Fonts = false;
                }
                if (Context.OutputOptions.Type1Fonts) {
                    AddWarning("UseType1Fonts option is ignored", tracker);
                    Context.OutputOptions.Type1Fonts = false;
                }
                if (!Context.OutputOptions.EmbedSystemFonts) {
                    AddWarning("MakeEmbedding option is switched on", tracker);
                    Context.OutputOptions.EmbedSystemFonts = true;
                }
                if (!Context.OutputOptions.EmbedSystemFontsAlways) {
                    AddWarning("EmbeddAlways option is switched on", tracker);
                    Context.OutputOptions.EmbedSystemFontsAlways = true;
                }
                base.PrepareOptions(tracker);
            }

            public override bool CanEncryptDocument {
                get {
                    return false;
                }
            }

            public override bool IsCmykOutput {
                get {
                    return isCmyk;
                }
            }

            /// <summary>
            /// Same rule as the X-3 handler: CMYK output uses ConvertToRgbColor, and RGB output
            /// uses ConvertToCmykColor.
            /// </summary>
            public override IColor ConvertColor(IColor color) {
                if (isCmyk) {
                    return ConvertToRgbColor(color);
                }
                return ConvertToCmykColor(color);
            }

            /// <summary>
            /// As with PDF/X, the result is always null, and a warning is recorded only for
            /// protected input.
            /// </summary>
            public override DocumentEncryption FilterEncryption(DocumentEncryption encryption) {
                if (encryption != null && encryption.IsProtected) {
                    AddWarning("Document can not be encrypted");
                }
                return null;
            }

            /// <summary>
            /// Left empty here; the 1a and 1b handlers call it first and then add their metadata.
            /// </summary>
            public override void ApplyDocumentInfo(PdfDictionary info) {
            }

            public override bool AllowsLayers {
                get {
                    return true;
                }
            }
            public override bool AllowsAnnotations {
                get {
                    return false;
                }
            }
            public override bool SupportsPdfInput {
                get {
                    AddWarning("PDF input documents are not supported.");
                    return false;
                }
            }
            public override bool RequiresOutputIntent {
                get {
                    return false;
                }
            }
            public override bool AllowsTransparency {
                get {
                    return true;
                }
            }

            /// <summary>
            /// Unlike PDF/X, a missing profile is an error even for a named condition, and the
            /// intent subtype is GTS_PDFA1.
            /// </summary>
            public override void ApplyOutputIntent(PdfDictionary catalog, ProgressTracker tracker) {
                PdfDictionary dictionary = PdfFactory.CreateDictionary();
                // MarkInfo is set on the catalog that was passed in, while OutputIntents goes on
                // Context.Document.Catalog. These are expected to be the same dictionary.
                catalog["MarkInfo"] = dictionary;
                // MarkInfo is set first, and then the same local variable is reused for the output
                // intent dictionary.
                dictionary["Marked"] = PdfFactory.CreateBoolean(true);
                PdfArray intents = PdfFactory.CreateArray();
                Context.Document.Catalog["OutputIntents"] = intents;

                dictionary = PdfFactory.CreateDictionary();
                intents.Add(Context.Document.IndirectObjects.Add(dictionary));

                dictionary["Type"] = PdfFactory.CreateName("OutputIntent");
                dictionary["S"] = PdfFactory.CreateName("GTS_PDFA1");
                string condition = Context.OutputOptions.OutputCondition;
                // A null or empty condition falls back to "(custom)", which gets fixed identifier
                // strings and no RegistryName.
                if (condition == null || condition.Length == 0) condition = "(custom)";

                if (Context.OutputOptions.OutputProfile == null || Context.OutputOptions.OutputProfile.Length == 0) {
                    tracker.Warnings.Add(new Error("Output profile must be specified", null));
                }

                if (condition == "(custom)") {
                    dictionary["OutputConditionIdentifier"] = PdfFactory.CreateString("Custom");
                    dictionary["OutputCondition"] = PdfFactory.CreateString("Custom condition identifier");
                } else {
                    dictionary["OutputConditionIdentifier"] = PdfFactory.CreateString(Context.OutputOptions.Identifier);
                    dictionary["OutputCondition"] = PdfFactory.CreateString(Context.OutputOptions.ConditionDescription);
                    dictionary["RegistryName"] = PdfFactory.CreateString(Context.OutputOptions.RegistryName);
                }

                // Embedding the profile also runs ReadOutputProfile, which sets isCmyk for later
                // ConvertColor calls.
                if (Context.OutputOptions.OutputProfile != null && Context.OutputOptions.OutputProfile.Length > 0) {
                    dictionary["DestOutputProfile"] = EmbedOutputProfile(tracker);
                }
            }
        }
    }
}
