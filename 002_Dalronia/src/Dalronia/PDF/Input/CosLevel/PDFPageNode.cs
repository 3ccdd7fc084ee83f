/*
 * Wraps one page's dictionary together with its parent's dictionary so callers can read and edit
 * the page's entries. ImportBackground clones another page's dictionary into this document and
 * stores it under the name /BackgroundForm inside entries 227 and 277. It also puts a content
 * stream that names it at the front of entry 50. AddOverlay places the existing content between
 * shared save and restore streams, then draws a caller-supplied stream under a matrix that fits a
 * fixed-size box onto the page box from BBox. It also appends a dictionary of matching transformed
 * coordinates to entry 12. Both methods change pageDict in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Dalronia.Publisher.Configuration;
using Dalronia.Drawing;
using Dalronia.Collections;

namespace Dalronia.PDF.Input.CosLevel
{
	class PDFPageNode
	{
		/// <summary>
		/// The page's own dictionary; every edit made through this node lands here.
		/// </summary>
		PDFDict pageDict;
		/// <summary>
		/// Read by BBox as a fallback at each step, and by ImportBackground as the source of entry
		/// 227 when the page has none of its own.
		/// </summary>
		PDFDict parentDict;
		static PDFStream saveStateStream;
		static object saveStateOwner;

		internal PDFPageNode(PDFDict pageDict, PDFDict parentDict, PDFDocument document)
		{
			this.pageDict = pageDict;
			this.parentDict = parentDict;
		}

		public void Remove(int key)
		{
			pageDict.Remove(key);
		}

		internal PDFObject this[int key]
		{
			get { return pageDict[key]; }
			set { pageDict[key] = value; }
		}

		/// <summary>
		/// Clone copies the source page dictionary into this page's document, with objectMap passed
		/// along; the copy p is later stored as an indirect object and referenced by name.
		/// </summary>
		internal void ImportBackground(PDFPageNode source, TagMap<int, int> objectMap)
		{
			PDFDict p = (PDFDict)source.pageDict.Clone(pageDict.Document, objectMap);

			// The clone gets fresh name values under 259 and 245, and loses keys 205 and 14
			// carried over from the source page.
			p[259] = new PDFName(pageDict.Document.NameTable.GetFromID(277), pageDict.Document);
			p[245] = new PDFName(pageDict.Document.NameTable.GetFromID(114), pageDict.Document);

			p.Remove(205);

			p.Remove(14);

			// Moves the value from key 166 to key 22, so the clone keeps only one copy of it.
			p[22] = p[166];
			p.Remove(166);

			// Each entry of the clone's array 12 is appended to this page's array 12 as an
			// indirect object, creating the array when absent; existing entries stay, so importing
			// twice adds them twice.
			if (p.ContainsKey(12))
			{
				if (!pageDict.ContainsKey(12))
					pageDict[12] = new PDFArray(pageDict.Document);

				foreach (PDFObject o in p[12].GetArrayValue())
					pageDict[12].GetArrayValue().Add(pageDict.Document.GetOrAddIndirect(o.GetDirectValue()));
			}

			// Builds a short content stream naming /BackgroundForm; the same name is used as the
			// resource key at the end, which ties the two together.
			MemoryStream ms = new MemoryStream();
			PDFDict d = new PDFDict(pageDict.Document);
			PdfWriter writer = new PdfWriter(ms, null);
			PdfWriter.OperatorWriter ops = new PdfWriter.OperatorWriter(writer);
			ops.n6955("/BackgroundForm");
			writer.n6975();
			// Both key 149 and the PDFStream extent take ms.Length as measured after writer.n6975
			// returns.
			d[149] = new PDFInteger((int)ms.Length, pageDict.Document);
			PDFStream sm = new PDFStream(d, ms, 0L, (int)ms.Length, pageDict.Document);

			// The new stream goes first so it is drawn before the page's own content: an n6914
			// entry not resolving to n6980 is wrapped in a new array after it, while an n6980
			// value gets it inserted at index 0.
			if ((pageDict[50].Type() == CosType.n6914) && (pageDict[50].GetDirectValue().Type() != CosType.n6980))
			{
				PDFArray contentsArray = new PDFArray(pageDict.Document);
				contentsArray.Add(pageDict.Document.GetOrAddIndirect(sm));
				contentsArray.Add(pageDict[50]);
				pageDict[50] = contentsArray;
			}
			else
				if (pageDict[50].GetDirectValue().Type() == CosType.n6980)
				pageDict[50].GetDirectValue().GetArrayValue().Insert(pageDict.Document.GetOrAddIndirect(sm), 0);

			// Without its own 227, the page gets a copy of the parent's 227 entries, and the
			// nested 277 dictionary is copied too, so the /BackgroundForm entry below lands in the
			// page's copy and not in the parent's dictionary.
			if (!pageDict.ContainsKey(227))
			{
				PDFDict res = new PDFDict(pageDict.Document);
				if (parentDict.ContainsKey(227))
					foreach (KeyValuePair<int, PDFObject> kvp in parentDict[227].GetDictValue())
						res[kvp.Key] = kvp.Value;
				if (res.ContainsKey(277))
				{
					PDFDict xo = new PDFDict(pageDict.Document);
					foreach (KeyValuePair<int, PDFObject> kvp in res[277].GetDictValue())
						xo[kvp.Key] = kvp.Value;
					res[277] = xo;
				}
				pageDict[227] = res;
			}

			if (!pageDict[227].GetDictValue().ContainsKey(277))
				pageDict[227].GetDictValue()[277] = new PDFDict(pageDict.Document);

			// Dictionary assignment replaces any earlier /BackgroundForm entry, but each import
			// still adds another stream to entry 50.
			pageDict[227].GetDictValue()[277].GetDictValue()[pageDict.Document.NameTable.n3378("/BackgroundForm")] = pageDict.Document.GetOrAddIndirect(p);
		}

		/// <summary>
		/// Each call adds four streams to entry 50 and one dictionary to entry 12, so calling it
		/// twice stamps the page twice.
		/// </summary>
		internal void AddOverlay(PDFStream overlay, PDFDirect resource)
		{
			MemoryStream ms = new MemoryStream();
			PDFDict matrixDict = new PDFDict(pageDict.Document);
			PdfWriter writer = new PdfWriter(ms, null);
			PdfWriter.OperatorWriter ops = new PdfWriter.OperatorWriter(writer);

			// width and height describe the overlay's own box; FromRectangles maps it onto BBox,
			// which throws before anything is changed if neither dictionary has a box entry.
			double width = 262.46832;
			double height = 383.59536;
			BoundingBox bbox = new BoundingBox(0, 0, width, height);
			AffineMatrix matrix = AffineMatrix.FromRectangles(bbox, BBox);

			// Entry 304 is read as degrees, e.g. 90 gives rad = π/2, cos 0 and sin 1. Both corners
			// of the overlay box go through the rotation, with width and height reused for the far
			// corner. That rectangle is fitted to BBox and then combined with the rotation by
			// Multiply.
			if (pageDict.ContainsKey(304))
			{
				double rad = pageDict[304].n68ED() * Math.PI / 180.0;
				AffineMatrix rotation = new AffineMatrix(Math.Cos(rad), Math.Sin(rad), -Math.Sin(rad), Math.Cos(rad), 0, 262.46832);
				double xr, yr;
				rotation.Transform(0, 0, out xr, out yr);
				rotation.Transform(262.46832, 383.59536, out width, out height);
				matrix = AffineMatrix.FromRectangles(new BoundingBox(xr, yr, width, height), BBox);
				matrix = matrix.Multiply(rotation);
			}

			// The matrix stream begins with RestoreState because it follows the original content,
			// which starts after the shared save stream; closing that state before a new SaveState
			// keeps the original content's changes from reaching the overlay.
			ops.RestoreState();
			ops.SaveState();
			ops.Transform(matrix);
			writer.n6975();

			matrixDict[149] = new PDFInteger((int)ms.Length, pageDict.Document);
			PDFStream matrixStream = new PDFStream(matrixDict, ms, 0L, (int)ms.Length, pageDict.Document);

			ms = new MemoryStream();
			PDFDict restoreDict = new PDFDict(pageDict.Document);
			writer = new PdfWriter(ms, null);
			ops = new PdfWriter.OperatorWriter(writer);
			writer.n0AE7.Flush();
			// Ends the overlay's graphics state, pairing with the SaveState written into the
			// matrix stream.
			ops.RestoreState();
			writer.n6975();
			restoreDict[149] = new PDFInteger((int)ms.Length, pageDict.Document);
			PDFStream restoreStream = new PDFStream(restoreDict, ms, 0L, (int)ms.Length, pageDict.Document);

			ms = new MemoryStream();
			PDFDict saveDict = new PDFDict(pageDict.Document);
			writer = new PdfWriter(ms, null);
			ops = new PdfWriter.OperatorWriter(writer);
			writer.n0AE7.Flush();
			ops.SaveState();
			writer.n6975();
			saveDict[149] = new PDFInteger((int)ms.Length, pageDict.Document);

			// The save stream is kept in a static field and built once per document, then shared by
			// every page of that document stamped afterwards.
			if (saveStateStream == null || !ReferenceEquals(saveStateOwner, pageDict.Document))
			{
				saveStateStream = new PDFStream(saveDict, ms, 0L, (int)ms.Length, pageDict.Document);
				saveStateOwner = pageDict.Document;
			}

			// Final order is save, original content, matrix, overlay, restore. A missing entry 50
			// becomes an empty array handled by the second branch, giving save, matrix, overlay,
			// restore, where each save still pairs with the next restore.
			if (!pageDict.ContainsKey(50))
				pageDict[50] = new PDFArray(pageDict.Document);

			if ((pageDict[50].Type() == CosType.n6914) && (pageDict[50].GetDirectValue().Type() != CosType.n6980))
			{
				PDFArray contents = new PDFArray(pageDict.Document);
				contents.Add(pageDict.Document.GetOrAddIndirect(saveStateStream));
				contents.Add(pageDict[50]);
				contents.Add(pageDict.Document.GetOrAddIndirect(matrixStream));
				contents.Add(pageDict.Document.GetOrAddIndirect(overlay));
				contents.Add(pageDict.Document.GetOrAddIndirect(restoreStream));
				pageDict[50] = contents;
			}
			else
				if ((pageDict[50].GetDirectValue().Type() == CosType.n6980))
			{
				pageDict[50].GetDirectValue().GetArrayValue().Insert(pageDict.Document.GetOrAddIndirect(saveStateStream), 0);
				pageDict[50].GetDirectValue().GetArrayValue().Add(pageDict.Document.GetOrAddIndirect(matrixStream));
				pageDict[50].GetDirectValue().GetArrayValue().Add(pageDict.Document.GetOrAddIndirect(overlay));
				pageDict[50].GetDirectValue().GetArrayValue().Add(pageDict.Document.GetOrAddIndirect(restoreStream));
			}

			if (!pageDict.ContainsKey(227))
				pageDict[227] = pageDict.Document.GetOrAddIndirect(new PDFDict(pageDict.Document));

			PDFDict pd = pageDict[227].GetDictValue();

			if (!pd.ContainsKey(47))
				pd[47] = new PDFDict(pageDict.Document);

			// Only the first resource stored under 47/303 is kept; later calls passing a different
			// resource leave the existing entry in place.
			if (!pd[47].GetDictValue().ContainsKey(303))
				pd[47].GetDictValue()[303] = pageDict.Document.GetOrAddIndirect(resource);

			// A dictionary of fixed entries whose coordinate arrays 223 and 217 are overlay-box
			// points passed through the same matrix, so they follow the overlay's placement and
			// rotation on the page.
			PDFDict ai = new PDFDict(pageDict.Document);
			ai[259] = new PDFName(pageDict.Document.NameTable.GetFromID(11), pageDict.Document);
			ai[245] = new PDFName(pageDict.Document.NameTable.GetFromID(154), pageDict.Document);

			ai[88] = new PDFInteger(4, pageDict.Document);

			ai[26] = new PDFArray(pageDict.Document);
			ai[26].GetArrayValue().Add(new PDFObject[] { new PDFInteger(0, pageDict.Document), new PDFInteger(0, pageDict.Document), new PDFInteger(0, pageDict.Document) });

			ai[1] = new PDFDict(pageDict.Document);

			ai[1].GetDictValue()[229] = new PDFName(pageDict.Document.NameTable.GetFromID(264), pageDict.Document);
			ai[1].GetDictValue()[264] = new PDFString("http://www.vendor.example", pageDict.Document);

			double xb, yb;
			matrix.Transform(116.00235, 249.20005, out xb, out yb);
			ai[223] = new PDFArray(pageDict.Document);
			ai[223].GetArrayValue().Add(new PDFDouble(xb, pageDict.Document));
			ai[223].GetArrayValue().Add(new PDFDouble(yb, pageDict.Document));
			matrix.Transform(213.26085, 387.39807, out xb, out yb);
			ai[223].GetArrayValue().Add(new PDFDouble(xb, pageDict.Document));
			ai[223].GetArrayValue().Add(new PDFDouble(yb, pageDict.Document));
			ai[217] = new PDFArray(pageDict.Document);
			matrix.Transform(116.00235, 266.68163, out xb, out yb);
			ai[217].GetArrayValue().Add(new PDFDouble(xb, pageDict.Document));
			ai[217].GetArrayValue().Add(new PDFDouble(yb, pageDict.Document));
			matrix.Transform(180.58434, 387.39807, out xb, out yb);
			ai[217].GetArrayValue().Add(new PDFDouble(xb, pageDict.Document));
			ai[217].GetArrayValue().Add(new PDFDouble(yb, pageDict.Document));
			matrix.Transform(213.26085, 369.91649, out xb, out yb);
			ai[217].GetArrayValue().Add(new PDFDouble(xb, pageDict.Document));
			ai[217].GetArrayValue().Add(new PDFDouble(yb, pageDict.Document));
			matrix.Transform(148.67886, 249.20005, out xb, out yb);
			ai[217].GetArrayValue().Add(new PDFDouble(xb, pageDict.Document));
			ai[217].GetArrayValue().Add(new PDFDouble(yb, pageDict.Document));

			if (!pageDict.ContainsKey(12))
				pageDict[12] = new PDFArray(pageDict.Document);

			pageDict[12].GetArrayValue().Add(pageDict.Document.GetOrAddIndirect(ai));
		}

		internal void Placeholder()
		{
		}

		public bool ContainsKey(int key)
		{
			return pageDict.ContainsKey(key);
		}

		public PDFDict Dict
		{
			get { return pageDict; }
		}

		internal PDFObject this[Tag tag]
		{
			// Uses the tag's n342A value as the integer key into pageDict.
			get { return pageDict[tag.n342A]; }
			set { pageDict[tag.n342A] = value; }
		}

		/// <summary>
		/// Compares against a PDFDict, not a node: true when it belongs to the same document and
		/// each of its keys maps to an equal value in this page's dictionary.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (!(obj is PDFDict))
				return false;

			PDFDict d = obj as PDFDict;

			if (!d.Document.Equals(pageDict.Document))
				return false;

			foreach (KeyValuePair<int, PDFObject> kvp in d)
			{
				if (!d[kvp.Key].Equals(pageDict[kvp.Key]))
					return false;
			}

			return true;
		}

		internal PDFDict Parent
		{
			get { return parentDict; }
		}

		public BoundingBox BBox
		{
			// Tries keys 56, 306, 166 and 305 in that order, checking the page and then its
			// immediate parent at each step, and the first hit wins. For example, a parent holding
			// 56 beats the page's own 306. The array's first four numbers become the box.
			get
			{

				if (pageDict.ContainsKey(56))
				{
					PDFArray point = (PDFArray)pageDict[56];
					return new BoundingBox(point[0].GetNumber(), point[1].GetNumber(), point[2].GetNumber(), point[3].GetNumber());
				}

				if (parentDict.ContainsKey(56))
				{
					PDFArray point = (PDFArray)parentDict[56];
					return new BoundingBox(point[0].GetNumber(), point[1].GetNumber(), point[2].GetNumber(), point[3].GetNumber());
				}

				if (pageDict.ContainsKey(306))
				{
					PDFArray point = (PDFArray)pageDict[306];
					return new BoundingBox(point[0].GetNumber(), point[1].GetNumber(), point[2].GetNumber(), point[3].GetNumber());
				}

				if (parentDict.ContainsKey(306))
				{
					PDFArray point = (PDFArray)parentDict[306];
					return new BoundingBox(point[0].GetNumber(), point[1].GetNumber(), point[2].GetNumber(), point[3].GetNumber());
				}

				if (pageDict.ContainsKey(166))
				{
					PDFArray point = (PDFArray)pageDict[166];
					return new BoundingBox(point[0].GetNumber(), point[1].GetNumber(), point[2].GetNumber(), point[3].GetNumber());
				}

				if (parentDict.ContainsKey(166))
				{
					PDFArray point = (PDFArray)parentDict[166];
					return new BoundingBox(point[0].GetNumber(), point[1].GetNumber(), point[2].GetNumber(), point[3].GetNumber());
				}

				if (pageDict.ContainsKey(305))
				{
					PDFArray point = (PDFArray)pageDict[305];
					return new BoundingBox(point[0].GetNumber(), point[1].GetNumber(), point[2].GetNumber(), point[3].GetNumber());
				}

				if (parentDict.ContainsKey(305))
				{
					PDFArray point = (PDFArray)parentDict[305];
					return new BoundingBox(point[0].GetNumber(), point[1].GetNumber(), point[2].GetNumber(), point[3].GetNumber());
				}

				throw new PDFInputException("Media box is absent");

			}
		}
	}
}
