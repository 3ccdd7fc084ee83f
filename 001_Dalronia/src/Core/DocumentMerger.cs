using System;
using System.IO;
using System.Collections;
namespace Dalronia.Core
{
	
	/// <summary>
	/// This class provides functions for combing another PDF document
	/// into a new document using the DOM model. The general procedure 
	/// is to create an instance, then issue multiple
	/// InsertPages functions, then finally do a Save. The new
	/// document is stored in memory until a Save is done.
	/// </summary>
	internal class DocumentMerger
	{
		/// <summary>
		/// m_doc is the combined document; every page, outline, label and layer ends up here until
		/// Save writes it out.
		/// </summary>
		private Document m_doc = null;
		private int m_count = 0;
		private string m_sourceName = null;
		public  string InsertedDocTitle = null;
		/// <summary>
		/// Maps source references to their counterparts in the combined document. MapObject reads
		/// it during every clone.
		/// </summary>
		private Hashtable m_objMap = null;
		/// <summary>
		/// Maps a destination name to its explicit destination array, taken from the current
		/// source's name tree.
		/// </summary>
		private Hashtable m_dests = null;
		/// <summary>
		/// Holds the link annotations and outline items of the current source whose destinations
		/// FixBrokenLinks rewrites.
		/// </summary>
		private ArrayList m_annots = null;

		/// <summary>
		/// Creates a new document, which holds the combined pages.
		/// </summary>
		public DocumentMerger()
		{
			m_doc = PdfObjectFactory.n04CD("", n02D5.Create);
			m_count = 0;
			m_objMap = new Hashtable();
			m_dests = new Hashtable();
			m_annots = new ArrayList();
		}


		/// <summary>
		/// Insert source PDF file at end of combined document.
		/// </summary>
		/// <param name="sourceName">The source PDF file name.</param>
		public void Append(string sourceName)
		{
			// Using the current page count as offset places the new pages after all existing ones.
			InsertPages(sourceName, m_doc.n0072.Count);
		}


		/// <summary>
		/// Insert content of source PDF file as a stream at end of combined document.
		/// </summary>
		/// <param name="sourceStream">The source PDF file content stream.</param>
		public void Append(System.IO.Stream sourceStream)
		{
			InsertPages(sourceStream, m_doc.n0072.Count);
		}


		/// <summary>
		/// Insert a source PDF document at end of combined PDF document.
		/// </summary>
		/// <param name="source">The source PDF document.</param>
		public void Append(Document source)
		{
			InsertPages(source, m_doc.n0072.Count);
		}


		/// <summary>
		/// Insert source PDF file into combined document.
		/// </summary>
		/// <param name="sourceName">The source PDF file name.</param>
		/// <param name="offset">Index pointing where this stream will be inserted in the combined document.</param>
		public void InsertPages(string sourceName, int offset)
		{
			Document source = PdfObjectFactory.n04CD(sourceName);
			// A source that cannot be opened is skipped without error and adds no pages.
			if (source == null || source.n0377 == null)
				return;

			// The source name becomes the outline title and layer order label for this source.
			// InsertPages(Document) resets it afterwards.
			m_sourceName = sourceName;

			InsertPages(source, offset);

			// The source is closed only after InsertPages has cloned everything it needs. A
			// Document passed in directly is not closed here.
			source.Close();

		}


		/// <summary>
		/// Insert source PDF file as a stream into combined document.
		/// </summary>
		/// <param name="sourceStream">The source PDF file stream.</param>
		/// <param name="offset">Index pointing where this stream will be inserted in the combined document.</param>
		public void InsertPages(System.IO.Stream sourceStream, int offset)
		{
			Document source = PdfObjectFactory.n04CD(sourceStream);
			if (source == null || source.n0377 == null)
				return;

			// A stream has no name, so the outline title falls back to a numbered default.
			m_sourceName = "";


			InsertPages(source, offset);

			source.Close();

		}


		/// <summary>
		/// Auxiliary function. Remaps object references to the document. It is
		/// used as the mapping callback when objects are cloned into the combined document.
		/// </summary>
		/// <param name="doc">Owner document.</param>
		/// <param name="obj">Object being process.</param>
		/// <returns>Returns NULL to create new object, otherwise existing object is return.</returns>
		public PdfBaseObject MapObject(Document doc, PdfBaseObject obj)
		{
			// Only references registered in m_objMap are redirected. Returning null for anything
			// else makes the clone create a new object. This is how references to source pages
			// come to point at the inserted pages instead of copying them again.
			PdfFontReference	refObj = obj as PdfFontReference;
			if (refObj == null)
				return null;

			if (!m_objMap.ContainsKey(refObj))
				return null;

			return (PdfBaseObject) m_objMap[refObj];
		}


		/// <summary>
		/// Inserts source PDF document into combined document.
		/// </summary>
		/// <param name="source">The source PDF document.</param>
		/// <param name="offset">Index pointing where this document will be inserted in the combined document.</param>
		public void InsertPages(Document source, int offset)
		{
			if (source == null || source.n0377 == null)
				return;

			// Used for bookmarks.
			m_count++;

			// Cleared per source so mappings from one file never apply to another.
			m_objMap.Clear(); // These values should not span file boundaries.

			// Always fresh.
			m_dests.Clear(); // This value should not span file boundaries.
			m_annots.Clear(); // These values should not span file boundaries.

			// Link annotations are collected only when the source defines named destinations.
			bool haveDests = false;

			// Collect the named destinations.
			PdfBaseObject namesObj = source.n0377["Names", true];
			if (namesObj != null && namesObj.n0297 == PdfObjectType.n02CE)
			{
				namesObj = (namesObj as PdfDictionary)["Dests", true];
				if (namesObj != null && namesObj.n0297 == PdfObjectType.n02CE)
				{
					CollectNamedDestinations(namesObj as PdfDictionary);
					haveDests = m_dests.Count > 0;
				}
			}

			// Pre-clone pages to make sure that all the inherited attributes are available.
			PdfDictionary pageDict;

			Page targetPage;
			// First pass: create an empty target page for each source page and record the mapping.
			// The second pass's clones then resolve page references in links and destinations to
			// the new pages.
			foreach (Page sourcePage in source.n0072)
			{
				if (sourcePage == null || sourcePage.n0318 == null || sourcePage.n02A5 == null)
					throw new PdfException("Invalid source page " + sourcePage.n05A8 + "\n");

				pageDict = sourcePage.n0318;
				if (pageDict != null)
				{
					// This changes the source document itself. Without it, the clone would follow
					// Parent up into the source page tree and copy every page.
					pageDict.Remove("Parent"); // To avoid circularity when cloning.

					// We want a clone just inside the target document (deref all the inherited values).
					targetPage = m_doc.n0072.Insert(offset);
					if (targetPage == null || targetPage.n0318 == null || targetPage.n02A5 == null)
						throw new PdfException("Cannot insert page " + sourcePage.n05A8 + "\n");

					// Keeps source order. Offset 2 with three pages fills positions 2, 3 and 4.
					offset++;

					// Map the reference to this newly cloned page.
					m_objMap[sourcePage.n02A5] = targetPage.n02A5;
				}
			}

			// Now that we have cloned all the pages, clone the rest of document (pass all the main objects, include the pages).
			PdfDictionary	targetDict;
			foreach (Page sourcePage in source.n0072)
			{
				// sourceDict holds the dictionary of the target page created in the first pass.
				PdfFontReference	refObj = (PdfFontReference) m_objMap[sourcePage.n02A5];
				if (refObj == null || refObj.n02A4 == null || refObj.n0297 != PdfObjectType.n02CE)
					throw new PdfException("Cannot insert page " + sourcePage.n05A8 + "\n");
				PdfDictionary			sourceDict = (PdfDictionary) refObj.n02A4;

				pageDict = sourcePage.n0318;

				targetDict = (PdfDictionary) m_doc.n0369(pageDict, new Document.n3F7E(MapObject));
				if (targetDict == null)
					throw new PdfException("Cannot insert page " + sourcePage.n05A8 + "\n");

				// Parent is read before clearing so the page stays attached to the combined page
				// tree.
				PdfBaseObject parentObj = sourceDict["Parent", false];
				if (parentObj == null)
					throw new PdfException("Cannot insert page " + sourcePage.n05A8 + "\n");

				// Wipe out source dictionary keys and port target dictionary keys into source.
				sourceDict.Clear();

				sourceDict["Parent"] = parentObj;

				// The entries move into the dictionary the mapped reference points to, so every
				// reference recorded in the first pass stays valid.
				foreach (PdfName keyName in targetDict.Keys)
					sourceDict[keyName] = targetDict[keyName, false];

				// The clone is emptied so its entries belong only to the page dictionary.
				targetDict.Clear();

				if (haveDests)
				{
					// Collect the link annotations so their named destinations can be fixed later.
					PdfBaseObject annotsObj = sourceDict["Annots", true];
					// Links are taken from the target page, so later rewrites change the combined
					// document.
					if (annotsObj != null && annotsObj.n0297 == PdfObjectType.n0298)
					{
						PdfArray annotsArr = (PdfArray) annotsObj;
						for (int i=0;i<annotsArr.Count;i++)
						{
							PdfBaseObject nextObj = annotsArr[i];
							if (nextObj != null && nextObj.n0297 == PdfObjectType.n02CE)
							{
								PdfDictionary annotDict = (PdfDictionary) nextObj;
								nextObj = annotDict["Subtype", true];
								if (nextObj != null && nextObj.n0297 == PdfObjectType.n02C2 && (nextObj as PdfName).Value == "Link")
								{
									m_annots.Add(annotDict);
								}
							}
						}
					}
				}

			}

			// Order matters. Outlines and links are handled after all pages are mapped.
			// FixBrokenLinks runs last because ProcessOutlines adds outline items to m_annots.
			ProcessOutlines(ref source);  // Do outlines.

			ProcessLabels(ref source); // Labels.

			ProcessLayers(ref source); // Layers.

			// Gotta deal with the viewer preferences (these aren't inherited).
			if (m_doc.n0377["PageMode"] == null)
			{
				// Only the first source that has a PageMode sets it; later sources never override
				// it.
				PdfBaseObject pageMode = source.n0377["PageMode"];
				if (pageMode != null)
					m_doc.n0377["PageMode"] = m_doc.n0369(pageMode, new Document.n3F7E(MapObject));
			}

			FixBrokenLinks(); // fix broken links

			// Both are reset per source, so a title set by the caller applies to the next insert
			// only.
			m_sourceName = "";
			InsertedDocTitle = "";
		}


		/// <summary>
		/// Save the combined document to a file.
		/// </summary>
		/// <param name="targetName">File where combined document will be saved.</param>
		public void Save(string targetName)
		{
			m_doc.n0081(targetName);
			m_doc.Close();

			// A fresh empty document makes the merger reusable. m_count restarts, so default
			// titles number from 1 again.
			m_doc = PdfObjectFactory.n04CD("", n02D5.Create);
			m_count = 0;
		}


		/// <summary>
		/// Rather than save to file, saves combined document to a stream.
		/// </summary>
		/// <param name="targetName">Stream where combined document will be saved.</param>
		public void Save(System.IO.Stream targetName)
		{
			m_doc.n0081(targetName);
			m_doc.Close();

			// Same reset as the file overload.
			m_doc = PdfObjectFactory.n04CD("", n02D5.Create);
			m_count = 0;
		}


		/// <summary>
		/// Process the layers from source file.
		/// </summary>
		/// <param name="source">The source PDF document.</param>
		private void ProcessLayers(ref Document source)
		{
			// The layers of the first source that has them are cloned whole. Later sources get
			// their layers, configurations and default-configuration arrays appended.
			PdfDictionary	sConfig = source.n0377["OCProperties", true] as PdfDictionary;
			if (sConfig == null)
				return;

			PdfDictionary	tConfig = m_doc.n0377["OCProperties", true] as PdfDictionary;

			if (tConfig == null)
			{
				tConfig = m_doc.n0369(sConfig, new Document.n3F7E(MapObject)) as PdfDictionary;

				if (tConfig != null)
					m_doc.n0377["OCProperties"] = m_doc.n0334.n0335(tConfig);

				// Now gotta insert something to the order to associate the layers with this file.
				tConfig = tConfig["D", true] as PdfDictionary;
				if (tConfig == null)
					return;

				PdfArray 	order = tConfig["Order", true] as PdfArray;
				if (order == null)
					return;

				// If Order does not start with a string, the source name is prepended as its
				// label.
				PdfBaseObject	obj = order[0, true];
				if (obj == null || obj.n0297 != PdfObjectType.n02BD)
					order.Insert(0, PdfObjectFactory.n0358(m_sourceName));
				return;

			}

			// Deal with OCGs list.
			PdfArray srcOCGs = sConfig["OCGs", true] as PdfArray;
			if (srcOCGs == null)
				return;
			
			PdfArray targOCGs = tConfig["OCGs", true] as PdfArray;
			if (targOCGs == null)
			{
				targOCGs = PdfObjectFactory.n033D();
				tConfig["OCGs"] = targOCGs;
			}

			// We don't recreate everything, we just map references to old.
			for (int i=0;i<srcOCGs.Count;i++)
			{
				// Only indirect OCGs are mapped. Recording them in m_objMap makes the later clones
				// of the ON/OFF lists and Order reuse the same target OCG instead of copying it
				// again.
				PdfFontReference	srcOCG = srcOCGs[i, false] as PdfFontReference;
				if (srcOCG != null)
				{
					PdfFontReference tarOCG = m_doc.n0369(srcOCG, new Document.n3F7E(MapObject)) as PdfFontReference;
					if (tarOCG != null)
					{
						m_objMap[srcOCG] = tarOCG;
						targOCGs.Add(tarOCG);
					}
				}
			}

			// Don't know anything about this dictionaries.
			srcOCGs = sConfig["Configs", true] as PdfArray; // PDF 1.5.
			if (srcOCGs != null && srcOCGs.Count > 0)
			{
				targOCGs = tConfig["Configs", true] as PdfArray;
				if (targOCGs == null)
				{
					targOCGs = PdfObjectFactory.n033D();
					tConfig["Configs"] = targOCGs;
				}

				for (int i=0;i<srcOCGs.Count;i++)
				{
					PdfBaseObject srcOCG = srcOCGs[i, false];
					if (srcOCG != null)
						targOCGs.Add(m_doc.n0369(srcOCG, new Document.n3F7E(MapObject)));
				}

			}


			// Default viewing configuration.
			sConfig = sConfig["D", true] as PdfDictionary;
			if (sConfig == null)
				return;

			PdfDictionary	dConfig = tConfig["D", true] as PdfDictionary;
			if (dConfig == null)
			{
				dConfig = PdfObjectFactory.n0333();
				tConfig["D"] = m_doc.n0334.n0335(dConfig);
			}

			tConfig = dConfig;
			// Each listed array is appended to its counterpart, which is created when the target
			// lacks it.
			string [] list = new string [] { "ON", "OFF", "AS", "RBGroups", "Locked" };  // PDF 1.5.

			for (int j=0;j<list.Length;j++)
			{
				targOCGs = sConfig[list[j], true] as PdfArray;
				if (targOCGs != null)
				{
					PdfArray	tmpList = tConfig[list[j], true] as PdfArray;
					if (tmpList == null)
					{
						tmpList = PdfObjectFactory.n033D();
						tConfig[list[j]] = tmpList;
					}

					CopyLayers(targOCGs, tmpList);
				}
			}

			// The order doesn't get loaded, so gotta add something to associate this file 
			// with this layer (cause it won't be visible in acrobats gui anyways).
			targOCGs = sConfig["Order", true] as PdfArray;
			if (targOCGs == null)
				return;

			// This prepends the label to the source's own Order array before cloning.
			PdfString	sName = targOCGs[0, true] as PdfString;
			if (sName == null)
				targOCGs.Insert(0, PdfObjectFactory.n0358(m_sourceName));

			PdfBaseObject	newOrder = m_doc.n0369(targOCGs, new Document.n3F7E(MapObject));

			// Check that the order consists of arrays of strings (otherwise they'll do weird stuff).
			PdfArray	targOrder = tConfig["Order", true] as PdfArray;
			if (targOrder == null || targOrder.Count == 0)
			{
				tConfig["Order"] = newOrder;
				return;
			}

			// If the target order is already grouped, this source is added as another group.
			// Otherwise the old order and the new one are wrapped together: [a b] becomes [[a b]
			// [name ...]], so every later source takes the grouped path.
			PdfBaseObject	first = targOrder[0, true];
			if (first.n0297 == PdfObjectType.n0298)
			{
				targOrder.Add(newOrder);
				return;
			}

			PdfArray	group = PdfObjectFactory.n033D();
			group.Add(targOrder);
			group.Add(newOrder);
			tConfig["Order"] = group;

		}


		/// <summary>
		/// Process the list of layers.
		/// </summary>
		/// <param name="layers">The source layers.</param>
		/// <param name="newLayers">The target layers.</param>
		private void CopyLayers(PdfArray layers, PdfArray newLayers)
		{
			if (layers == null || newLayers == null || layers.Count == 0)
				return;

			for (int i=0;i<layers.Count;i++)
			{
				PdfBaseObject srcOCG = layers[i, false];
				if (srcOCG != null)
					newLayers.Add(m_doc.n0369(srcOCG, new Document.n3F7E(MapObject)));
			}

		}


		/// <summary>
		/// Process the labels.
		/// </summary>
		/// <param name="source">The source PDF document.</param>
		private void ProcessLabels(ref Document source)
		{
			// Counts the combined pages not from this source. With 10 pages after inserting 4,
			// this gives 6, so a source label at page 0 is stored for index 6.
			int targCount = m_doc.n0072.Count - source.n0072.Count;

			// Ugly but workable method to get the labels (if the combined document doesn't
			// have labels but the new one does, then we add a label at the beginning of doc.
			PdfDictionary	sRoot = source.n0377["PageLabels", true] as PdfDictionary;
			PdfDictionary	cRoot = m_doc.n0377["PageLabels", true] as PdfDictionary;

			if (sRoot == null && cRoot == null)
				return;

			PdfArray	sNums = null, cNums = null;
			if (cRoot == null)
			{
				cRoot = PdfObjectFactory.n0333();
				m_doc.n0377["PageLabels"] = m_doc.n0334.n0335(cRoot);
				cNums = PdfObjectFactory.n033D();
				cRoot["Nums"] = cNums;

				// Earlier pages get a decimal label from index 0 so they keep plain numbering once
				// later labels exist.
				if (targCount != 0)
				{
					PdfDictionary	label2 = PdfObjectFactory.n0333();
					cNums.Add(PdfObjectFactory.n033B(0));
					cNums.Add(label2);
					label2["S"] = PdfObjectFactory.n0336("D"); // Decimal numerals.
				}
			}

			// A source without labels starts its own decimal range, so its pages are numbered from
			// 1 again.
			if (sRoot == null)
			{
				sNums = PdfObjectFactory.n033D();

				PdfDictionary	label = PdfObjectFactory.n0333();
				sNums.Add(PdfObjectFactory.n033B(0));
				sNums.Add(label);
				label["S"] = PdfObjectFactory.n0336("D"); // Decimal numerals.
			}


			if (sNums == null)
				sNums = sRoot["Nums", true] as PdfArray;

			if (cNums == null)
				cNums = cRoot["Nums", true] as PdfArray;

			if (sNums == null || cNums == null)
				return;

			// Go through the list of labels and clone over each one with a style.
			for (int part=0;part<sNums.Count;part++)
			{
				PdfBaseObject	pageNoObj = sNums[part, true];
				PdfBaseObject	styleObj = sNums[++part, true];
				if (pageNoObj != null && pageNoObj.n0297 == PdfObjectType.n02B4 && styleObj != null && styleObj.n0297 == PdfObjectType.n02CE)
				{
					// Page numbers may need to be shifted due to pages being spread out
					// after being inserted.
					int pageNo = (pageNoObj as PdfInteger).n02AF;

					cNums.Add(PdfObjectFactory.n033B(pageNo + targCount));
					cNums.Add(m_doc.n0369(styleObj, new Document.n3F7E(MapObject)));
				}
			}

		}


		/// <summary>
		/// Process the outlines.
		/// </summary>
		/// <param name="source">The source PDF document.</param>
		private void ProcessOutlines(ref Document source)
		{
			PdfBaseObject	sOutlines = source.n0377["Outlines", false];

			PdfFontReference	ref_sOutlines = sOutlines as PdfFontReference;
			// Only an outline root held by reference is copied.
			if (ref_sOutlines != null && ref_sOutlines.n0297 == PdfObjectType.n02CE)
			{
				PdfDictionary	pOutlines = m_doc.n0377["Outlines", true] as PdfDictionary;

				// The first source with outlines provides the combined root as a whole clone.
				if (pOutlines == null)
				{
					m_doc.n0377["Outlines"] = m_doc.n0369(sOutlines, new Document.n3F7E(MapObject));
					CollectOutlineItems(m_doc.n0377["Outlines", true] as PdfDictionary);
				}
				else
				{
					// Clone a refHandle and get the dictionary object it points to.  
					PdfFontReference	cOutlines = (PdfFontReference) m_doc.n0369(sOutlines, new Document.n3F7E(MapObject));
					// Otherwise the source root becomes a single item appended under the combined
					// root.
					PdfDictionary	sOutline = (PdfDictionary) cOutlines.n02A4;

					PdfInteger	ref_sCount = sOutline["Count", true] as PdfInteger;
					PdfInteger	ref_pCount = pOutlines["Count", true] as PdfInteger;

					if (ref_sCount == null || ref_pCount == null)
						throw new PdfException("Invalid outlines\n");

					int sCount = ref_sCount.n02AF;
					int pCount = ref_pCount.n02AF;

					// This is hard to explain - because descendent counts are signed ints.
					if (pCount >= 0)
						pCount++;
					else
						pCount--;

					// Count is positive for an open item and negative for a closed one. Adding one
					// child grows its magnitude: 5 becomes 6, and -5 becomes -6.
					pOutlines["Count"] = PdfObjectFactory.n033B(pCount);

					// Stored negated so the inserted item shows closed: 12 becomes -12.
					if (sCount > 0)
						sOutline["Count"] = PdfObjectFactory.n033B(-sCount);

					// Now sew the new outline into the combined document.
					PdfDictionary pLast = pOutlines["Last", true] as PdfDictionary;

					// A root with a Count but no Last is rejected.
					if (pLast == null)
						throw new PdfException("Invalid outlines\n");
					
					pOutlines["Last"] = cOutlines;
					pLast["Next"] = cOutlines;

					// Prev and Parent point to the existing items through references.
					sOutline["Prev"] = pLast.n02A5;
					sOutline["Parent"] = pOutlines.n02A5;

					// Gotta put some kind of descriptive text here.
					if (InsertedDocTitle.Length == 0)
					{
						// Title precedence is the caller's InsertedDocTitle, then the source file
						// name, then a numbered default. For example, the third insert from a
						// stream gets Inserted Doc3.
						if (m_sourceName.Length == 0)
							m_sourceName = "Inserted Doc" + m_count.ToString();
						InsertedDocTitle = m_sourceName;
					}

					sOutline["Title"] = PdfObjectFactory.n0358(InsertedDocTitle);

					CollectOutlineItems(sOutline); // Outline items may link to named destinations too.

				} // else

			} // if

		}


		/// <summary>
		/// Fixes broken links
		/// </summary>
		private void FixBrokenLinks()
		{
			// We got to fix the broken links because named destination don't properly transfer.
			for (int i=0;i<m_annots.Count;i++)
			{
				PdfDictionary	annDict = m_annots[i] as PdfDictionary;
				if (annDict != null)
				{
					string	key = "Dest";
					// When the item has an action dictionary, its D entry is read instead of Dest.
					PdfBaseObject	actionDict = annDict["A", true];
					if (actionDict != null && actionDict.n0297 == PdfObjectType.n02CE)
					{
						annDict = (PdfDictionary) actionDict;
						key = "D";

					}

					PdfBaseObject	refObj = annDict[key, true];
					if (refObj != null)
					{
						string	destKey = "";

						// Only names and strings are looked up; explicit array destinations are
						// left as they are.
						if (refObj.n0297 == PdfObjectType.n02C2)
							destKey = (refObj as PdfName).Value;
						else if (refObj.n0297 == PdfObjectType.n02BD)
							destKey = (refObj as PdfString).Value;
						else
							continue;

						if (destKey.Length != 0)
						{
							PdfArray	oldDest = m_dests[destKey] as PdfArray;
							// Names absent from this source's name tree leave the link unchanged.
							if (oldDest != null)
							{
								// Now map the refncences in new document to the page.
								PdfArray newDest = PdfObjectFactory.n033D();

								PdfFontReference	refObj0 = oldDest[0, false] as PdfFontReference;
								// The first element must be a page reference mapped in the first
								// pass; the remaining elements are cloned.
								if (refObj0 != null && refObj0.n0297 == PdfObjectType.n02CE)
								{
									PdfFontReference	newRef = m_objMap[refObj0] as PdfFontReference;
									if (newRef != null)
									{
										newDest[0] = newRef;

										// Use the rest of the array as is.
										for (int parts=1;parts<oldDest.Count;parts++)
											newDest[parts] = m_doc.n0369(oldDest[parts, false], new Document.n3F7E(MapObject));

										// Redo the link.
										annDict[key] = newDest;
									}
								}
							}
						}
					}

				}
			}
		}


		/// <summary>
		/// Collects the outline items so that their destinations get fixed too.
		/// </summary>
		/// <param name="node">The outline node.</param>
		private void CollectOutlineItems(PdfDictionary node)
		{
			if (node == null)
				return;

			// The outline root is listed too. An item with no Dest and no action is skipped by
			// FixBrokenLinks.
			m_annots.Add(node); // In second pass, get the referenced things.
			PdfDictionary	firstNode = node["First", true] as PdfDictionary;
			if (firstNode != null)
				CollectOutlineItems(firstNode);

			// The recursion follows Next, so its depth grows with the number of siblings at each
			// level.
			PdfDictionary	nextNode = node["Next", true] as PdfDictionary;
			if (nextNode != null)
				CollectOutlineItems(nextNode);
		}


		/// <summary>
		/// Process the names tree of the destinations.
		/// </summary>
		/// <param name="node">The source NAME dictionary node.</param>
		private void CollectNamedDestinations(PdfDictionary node)
		{
			if (node == null)
				return;

			// Leaf nodes hold Names as flat key-value pairs; intermediate nodes hold Kids.
			PdfBaseObject kidsObj = node["Names", true];
			if (kidsObj != null && kidsObj.n0297 == PdfObjectType.n0298)
			{
				PdfArray kidsArray = (PdfArray) kidsObj;

				for (int i=0;i<kidsArray.Count;i++)
				{
					// Intermediate arrays means we iterate two steps.
					PdfBaseObject	strObj = kidsArray[i, true];
					PdfBaseObject	orgObj = kidsArray[++i, true];

					if (strObj != null && orgObj != null)
					{
						string			key = "";

						if (strObj.n0297 == PdfObjectType.n02BD)
							key = (strObj as PdfString).Value;
						else if (strObj.n0297 == PdfObjectType.n02C2)
							key = (strObj as PdfName).Value;
						else
							continue;

						// Destinations can have an array or dictionary inside.
						PdfArray			parray = null;
						// A value may be the destination array itself or a dictionary holding it
						// under D. Anything else is ignored.
						if (orgObj.n0297 == PdfObjectType.n0298)
							parray = (PdfArray) orgObj;
						else if (orgObj.n0297 == PdfObjectType.n02CE)
						{
							PdfDictionary		dict = (PdfDictionary) orgObj;
							PdfBaseObject 		dictRef = dict["D", true];
							if (dictRef != null && dictRef.n0297 == PdfObjectType.n0298)
								parray = (PdfArray) dictRef;
						}

						// If the key is found, store the array.
						if (key.Length != 0 && parray != null)
						{
							// A later duplicate key overwrites the earlier destination.
							m_dests[key] = parray;
						}
					}
				}
			}
			
			kidsObj = node["Kids", true];
			if (kidsObj == null || kidsObj.n0297 != PdfObjectType.n0298)
				return;

			PdfArray array = (PdfArray) kidsObj;

			for (int i=0;i<array.Count;i++)
			{
				kidsObj = array[i, true];
				if (kidsObj != null && kidsObj.n0297 == PdfObjectType.n02CE)
					CollectNamedDestinations((PdfDictionary) kidsObj);
			}
		}



	} // class
} // namespace
