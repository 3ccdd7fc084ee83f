/*
 * Wraps PDF dictionaries for groups and for form and PostScript XObjects, reading entries from the
 * underlying dictionary and writing them back on set. Group.Factory chooses the wrapper from the S
 * entry, and "Transparency" is the only subtype it accepts. Form and PostScriptXObject create
 * themselves by writing subtype entries onto a stream and then getting the typed wrapper through
 * Resources.Get. Several properties cache their parsed value in a field on first read.
 */
using System;
using System.IO;

using Dalronia.Xml;
using Dalronia.Drawing.Colors;

namespace Dalronia.Pdf {
#region Group

	internal class Group {
		internal PdfDictionary Dictionary;
		internal Group(PdfDictionary dict) {
			Dictionary = dict;
		}
		/// <summary>
		/// Throws PdfReferenceException when S is absent or not a name, and for any subtype other
		/// than "Transparency".
		/// </summary>
		internal static Group Factory(PdfDictionary dict) {
			PdfName subtype = dict["S"] as PdfName;
			if (subtype == null)
				throw new PdfReferenceException(dict, "Missing group subtype");
			if (subtype.Value == "Transparency")
				return new TransparencyGroup(dict);
			throw new PdfReferenceException(dict, "Invalid group subtype");
		}
	}

	internal class TransparencyGroup : Group {
		private PdfResource colorSpace;
		internal TransparencyGroup(PdfDictionary dict) : base(dict) {
		}
		public PdfResource ColorSpace {
			get {
				// When CS is absent nothing is cached, so each later read checks the dictionary
				// again.
				if (colorSpace == null) {
					PdfDirectObject cs = Dictionary["CS"] as PdfDirectObject;
					if (cs == null) return null;
					colorSpace = Dictionary.Document.Resources[cs, typeof(PdfResource)] as PdfResource;
				}
				return colorSpace;
			}
			set {
				// The value must not be null, since its n02A4 is stored under CS.
				colorSpace = value;
				Dictionary["CS"] = value.n02A4;
			}
		}
		public bool Isolated {
			get {
				PdfBoolean i = Dictionary["I"] as PdfBoolean;
				if (i == null) return false;
				return i.Value;
			}
			set {
				Dictionary["I"] = PDF.n02F0(value);
			}
		}
		public bool Knockout {
			get {
				PdfBoolean k = Dictionary["K"] as PdfBoolean;
				if (k == null) return false;
				return k.Value;
			}
			set {
				Dictionary["K"] = PDF.n02F0(value);
			}
		}
	}

#endregion
#region Form XObject

	internal class Form : n3FC7 {
		public const string FormSubtype = "Form";
		private n3DE7 resources;
		private PdfDateFormatter lastModified;
		private PageRectangle boundingBox;

		public Form(PdfDirectObject directObject) : base(directObject) {
		}
		public override n3DE7 Resources {
			get {
				if (resources != null) return resources;
				// Returns null without caching when there is no Resources entry; once built, the
				// wrapper is reused on later reads.
				if (n0318["Resources"] == null) return null;
				resources = new n3DE7((PdfDictionary)n0318["Resources"], n0318, null);
				return resources;
			}
		}
		public static Form Create(PdfStream stream, Dalronia.Core.Rectangle2 box) {
			// The Subtype entry is written onto the caller's stream, so that stream is changed in
			// place.
			stream.n0318["Subtype"] = PdfFactory.n0336(FormSubtype);
			Form text = Dalronia.Pdf.Resources.Get(stream, typeof(Form)) as Form;
			text.BoundingBox = box;
			return text;
		}
		public PdfDateFormatter LastModified {
			get {
				if (lastModified == null) {
					PdfString text = n0318["LastModified"] as PdfString;
					lastModified = new PdfDateFormatter(text);
				}
				return lastModified;
			}
			set {
				n0318["LastModified"] = PDF.n02F0(value.String);
				// Clearing the cache makes the next read parse the newly stored string.
				lastModified = null;
			}
		}
		public Dalronia.Core.Rectangle2 BoundingBox {
			get {
				if (boundingBox == null)
					boundingBox = new PageRectangle(n0318, "BBox", new double[] { 0, 0, 0, 0 });
				return boundingBox;
			}
			set {
				// The setter goes through the getter, so the cached rectangle is created first and
				// then updated from value by n0026 rather than replaced.
				BoundingBox.n0026(value);
			}
		}
	}

#endregion
#region Postscript XObject

	internal class PostScriptXObject : n3FC7 {
		internal PostScriptXObject(PdfDirectObject directObject) : base(directObject) {
		}
		public static PostScriptXObject Create(System.IO.Stream data) {
			// Builds a new dictionary with Type XObject and Subtype PS, wraps data in a stream
			// with it, then returns the typed wrapper.
			PdfDictionary dictionary = PdfFactory.n0333();
			dictionary["Type"] = PDF.n0388("XObject");
			dictionary["Subtype"] = PDF.n0388("PS");
			PdfStream stream = PdfFactory.n03B8(data, dictionary);
			return Dalronia.Pdf.Resources.Get(stream, typeof(PostScriptXObject)) as PostScriptXObject;
		}

		public System.IO.Stream Stream {
			get {
				return (n02A4 as PdfStream).n031E();
			}
			set {
				(n02A4 as PdfStream).n036B(value);
			}
		}
		public System.IO.Stream Level1Stream {
			get {
				PdfStream level1 = n0318["Level1"] as PdfStream;
				// Level1 is optional; when it is absent or not a stream, the getter returns null.
				if (level1 == null) return null;
				return level1.n031E();
			}
			set {
				n0318["Level1"] = PdfFactory.n03B8(value);
			}
		}
	}

#endregion

}
