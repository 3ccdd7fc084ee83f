/*
 * Merges one parsed PDF document into another, and imports links, named destinations, outlines and
 * optional content from a parsed PDF into a render context. MergeDocuments clones the source's
 * page tree root into the target with one shared object-number map (poLink). It joins the two
 * roots, then AttachPDF merges destinations, outlines and form fields with that same map, and
 * progress goes to the caller's log. RebuildPageTree regroups a flat page list through
 * SplitIntoChunks into nested arrays, which PageTreeNode turns into a tree of nodes. Walks over
 * dictionaries linked through entries 175, 93 or 143 carry HashSet visited sets, so a repeated
 * dictionary ends the walk.
 */
using System;
using System.Collections.Generic;
using Dalronia.Collections;
using Dalronia.PDF.Input.CosLevel;
using Dalronia.PDF.PDFGenerator;
using Dalronia.Publisher.Rendering;
using Dalronia.Publisher.Rendering.Collections;
using Dalronia.Drawing.OptionalContent;
using Dalronia.Drawing;
using Dalronia.Drawing.Destinations;
using Dalronia.Drawing.Colors;
using Dalronia.Publisher.Paging;
using Tag=Dalronia.Drawing.Destinations.DrawingFactory;

namespace Dalronia.PDF.Input
{
	/// <summary>
	/// Class to read PDF document and create PDFDocument based on it.
	/// </summary>
	class PDFProcessor
	{
        /// <summary>
        /// Replaced by the caller's log in MergeDocuments, so the progress reported by AttachPDF
        /// goes to that log; until then it is a private instance.
        /// </summary>
        private Log log = new Log();


		public PDFProcessor()
		{}


        #region Merge PDF documents

        /// <summary>
        /// It will separate page tree into separate levels, based on
        /// every level can have maximum of 10 pages or next level.
        /// If there are more than 100 pages, then there will be the same result, yust
        /// it will add another level.
        /// </summary>
        /// <param name="poPages"></param>
        internal object[] SplitIntoChunks(object[] poPages)
        {
            int oTreeLevelLength = (int)(poPages.Length / 10) + 1;
            // An exact multiple of ten needs no extra chunk. With 20 items, 3 becomes 2 chunks of
            // 10.
            if (poPages.Length % 10 == 0) oTreeLevelLength--;
            // The first 'reminder' chunks take one extra item, which is what makes the sizes add
            // up to the input length.
            int reminder = poPages.Length % oTreeLevelLength;
            object[][] arrPages = new object[oTreeLevelLength][];
            // Walks the input in order across all chunks, so pages keep their order inside the
            // tree.
            int positionCounter = 0;

            for (int i = 0; i < oTreeLevelLength; i++)
            {
                int j = poPages.Length / oTreeLevelLength;
                if (i < reminder) j++;
                arrPages[i] = new object[j];

                int k = 0;
                while (k < j)
                {
                    arrPages[i][k] = poPages[positionCounter];
                    k++;
                    positionCounter++;
                }
            }

            // More than ten chunks adds another level by chunking the chunks. Example with 150
            // items: 16 chunks (six of 10 and ten of 9), then 16 gives 2 groups of 8 chunks.
            // Arrays of arrays later become inner nodes.
            if (oTreeLevelLength > 10) return SplitIntoChunks(arrPages);
            return arrPages;
        }

        internal void RebuildPageTree(PDFDocument poSourceDoc, Log log)
        {
            if (!poSourceDoc.mergePages)
                return;

            object[] pages = new object[poSourceDoc.Pages.Count];
            pages = poSourceDoc.Pages.ToArray();
            // Ten or fewer pages stay a flat array of PDFPageNode items and become one node with
            // the pages as direct kids.
            if (pages.Length > 10)
                pages = SplitIntoChunks(pages);
            poSourceDoc.mergePages = false;

            // The built root is registered through AddNew and stored as catalog entry 202,
            // replacing the previous tree root.
            poSourceDoc.Catalog[202] = poSourceDoc.AddNew(PageTreeNode(pages, null, poSourceDoc));
        }

        /// <summary>
        /// It will loop through part of tree that is matched by poPAge array. It will create subtree under
        /// this part of tree.
        /// </summary>
        /// <param name="poPAge"></param>
        /// <param name="poParent"></param>
        private PDFDict PageTreeNode(object[] poPAge, PDFDict poParent, PDFDocument poTarget)
        {
            // Builds one node per array level. PDFPageNode items become kids directly, and nested
            // object[] items (from SplitIntoChunks) become child nodes built recursively with oRet
            // as their parent. oCount sums leaf pages across all levels.
            int oCount = 0;
            PDFDict oRet = new PDFDict(poTarget);
            PDFArray oKids = new PDFArray(poTarget);
            for (int i = 0; i < poPAge.Length; i++)
            {
                if (poPAge[i] is PDFPageNode)
                {
                    oCount++;
                    oKids.Add(poTarget.AddNew((poPAge[i] as PDFPageNode).Dict));
                    (poPAge[i] as PDFPageNode)[205] = poTarget.AddNew(oRet);
                }
                else
                {
                    PDFDict oNode = PageTreeNode(poPAge[i] as object[], oRet, poTarget);
                    oCount += oNode[52].GetInteger();
                    oKids.Add(poTarget.AddNew(oNode));
                }
            }
            // Entry 259 gets the name found by XrefTable.Lookup(202).
            oRet[259] = new PDFName(poTarget.XrefTable.Lookup(202), poTarget);
            // Only the top call passes a null parent, so the root alone has no entry 205.
            if (poParent != null) oRet[205] = poTarget.AddNew(poParent);
            oRet[143] = oKids;
            oRet[52] = new PDFInteger(oCount, poTarget);
            return oRet;
        }

        /// <summary>
        /// It will add objects from source (poSourceDoc) to the PDF which declares this class (poTargetDoc).
        /// It will add all arrays and dictionaries which could connects objects inside documents (like
        /// Links in annotations connecting to destination) and will update those lists. Based on
        /// updating, the pdf generator will connect correct arrays and dictionaries for objects which
        /// declared the lists in the document which declares this class.
        /// </summary>
        /// <param name="poSourceDoc">Source document for data to be imported.</param>
        private void AttachPDF(PDFDocument poTargetDoc, PDFDocument poSourceDoc, TagMap<int, int> poLink)
        {
            // The three merges run in this order, each followed by a 0.2 progress step. With the
            // step in MergeDocuments, one merge reports 0.8 in all.
            MergeDestinations(poTargetDoc, poSourceDoc, poLink);
            log.UpdateReport(0.2);
            MergeOutlines(poTargetDoc, poSourceDoc, poLink);
            log.UpdateReport(0.2);
            MergeFormFields(poTargetDoc, poSourceDoc, poLink);
            log.UpdateReport(0.2);
        }

        private void MergePageLabels(PDFDocument poTargetDoc, PDFDocument poSourceDoc, TagMap<int, int> poLink)
        {
            // Fast path when both documents have entry 201. The source's first range must start at
            // page index 0, both boundary labels must have equal 229 values of "/D", their 199
            // entries must match, and the source's first start (240) must be absent or 1. The
            // source ranges are then appended with indices and start numbers shifted, so the
            // numbering continues across the join.
            if (poTargetDoc.Catalog.ContainsKey(201) && poSourceDoc.Catalog.ContainsKey(201))
            {
                PDFArray oFirst = poTargetDoc.Catalog[201].GetDict()[178].Resolve().GetArray();
                // Offset is the target's page count at the time of the call.
                int oPageCount = poTargetDoc.Pages.Count;
                PDFArray oSecond = poSourceDoc.Catalog[201].GetDict()[178].Resolve().GetArray();
                PDFDict oLastLabel = oFirst[oFirst.Count - 1].GetDict();
                PDFDict oFirstLabel = oSecond[1].GetDict();
                if (oSecond[0].GetInteger() == 0 && oLastLabel.ContainsKey(229) && oFirstLabel.ContainsKey(229)
                    && oLastLabel[229].GetString().Equals(oFirstLabel[229].GetString())
                    && oLastLabel[229].GetString().Equals("/D"))
                {
                    if (!oLastLabel.ContainsKey(199) && !oFirstLabel.ContainsKey(199)
                        || oLastLabel[199].GetString().Equals(oFirstLabel[199].GetString()))
                    {
                        if (!oFirstLabel.ContainsKey(240) || oFirstLabel[240].GetInteger() == 1)
                        {
                            for (int i = 0; i < oSecond.Count; i++)
                            {
                                oFirst.Add(new PDFInteger(oSecond[i].GetInteger() + oPageCount, poTargetDoc));
                                i++;
                                PDFDict oLabel = oSecond[i].Clone(poTargetDoc, poLink).GetDict();
                                int oStart;
                                if (oLabel.ContainsKey(240))
                                    oStart = oLabel[240].GetInteger();
                                else
                                    oStart = 1;
                                oLabel[240] = new PDFInteger(oStart + oPageCount, poTargetDoc);
                                oFirst.Add(oLabel);
                            }
                            // Skips the fallback below, so the source pairs are not appended a
                            // second time.
                            return;
                        }
                    }
                }
            }
            // Fallback: creates an empty container with an empty 178 array when the target has
            // none. It then appends the source pairs with shifted indices and labels cloned
            // unchanged.
            if (poSourceDoc.Catalog.ContainsKey(201))
            {
                if (!poTargetDoc.Catalog.ContainsKey(201))
                {
                    PDFDict oTreeNode = new PDFDict(poTargetDoc);
                    oTreeNode[178] = new PDFArray(poTargetDoc);
                    poTargetDoc.Catalog[201] = oTreeNode;
                }
                PDFArray oFirstArr = poTargetDoc.Catalog[201].GetDict()[178].Resolve().GetArray();
                // The offset here assumes the source pages are already counted in the target, so
                // it points at where they begin.
                int oPageIndex = poTargetDoc.Pages.Count - poSourceDoc.Pages.Count;
                PDFArray oSecondArr = poSourceDoc.Catalog[201].GetDict()[178].Resolve().GetArray();
                for (int i = 0; i < oSecondArr.Count; i++)
                {
                    oFirstArr.Add(new PDFInteger(oSecondArr[i].GetInteger() + oPageIndex, poTargetDoc));
                    i++;
                    oFirstArr.Add(oSecondArr[i].Clone(poTargetDoc, poLink));
                }
            }
        }

        internal void MergeDestinations(PDFDocument poTargetDoc, PDFDocument poSourceDoc, TagMap<int, int> poLinks)
        {
            if (poTargetDoc.Catalog.ContainsKey(174) && poTargetDoc.Catalog[174].GetDict().ContainsKey(70))
            {
                poTargetDoc.Catalog[174].GetDict()[70].GetDict().CloneIntToPDFInt("1_", 174, new int[] { 143 });
            }

            if (poSourceDoc.Catalog.ContainsKey(174))
            {
                // The target has no entry 174. The source's is cloned in whole only when it has
                // entry 70; otherwise nothing is copied.
                if (!poTargetDoc.Catalog.ContainsKey(174))
                {
                    if (poSourceDoc.Catalog[174].GetDict().ContainsKey(70))
                    {
                        poTargetDoc.Catalog[174] = poSourceDoc.Catalog[174].Clone(poTargetDoc, poLinks);
                        poTargetDoc.Catalog[174].GetDict()[70].GetDict().CloneIntToPDFInt("2_", 174, new int[] { 143 });
                    }
                }
                else
                {
                    PDFDict oFirst = poTargetDoc.Catalog[174].GetDict();
                    PDFDict oSecond = poSourceDoc.Catalog[174].GetDict();
                    // Each key the target lacks is cloned over as it is. For each shared key, both
                    // trees go under a new node whose 143 array has exactly two kids, target tree
                    // first.
                    foreach (KeyValuePair<int, PDFObject> oKey in oSecond)
                    {
                        if (oFirst.ContainsKey(oKey.Key))
                        {
                            PDFDict oNew = new PDFDict(poTargetDoc);
                            PDFArray oNew2 = new PDFArray(poTargetDoc);
                            PDFDict oTree1 = oFirst[oKey.Key].GetDict();
                            PDFDict oTree2 = (PDFDict)oSecond[oKey.Key].Resolve().Clone(poTargetDoc, poLinks);
                            oTree2.CloneIntToPDFInt("2_", 174, new int[] { 143 });
                            PDFArray oTopValueFirst = new PDFArray(poTargetDoc);
                            // Entry 153 of each tree is set to its first and last keys. An inner
                            // node takes them from its first and last kids' 153 arrays. A leaf
                            // uses its 174 array of key/value pairs, where Count-2 is the last
                            // key: [a, v1, b, v2] gives [a, b].
                            if (oTree1.ContainsKey(143))
                            {
                                PDFArray oTempValueFirst = oTree1[143].GetArray();
                                oTopValueFirst.Add(oTempValueFirst[0].GetDict()[153].GetArray()[0]);
                                oTopValueFirst.Add(oTempValueFirst[oTempValueFirst.Count - 1].
                                    GetDict()[153].GetArray()[1]);
                            }
                            else
                            {
                                PDFArray oTempValueFirst = oTree1[174].GetArray();
                                oTopValueFirst.Add(oTempValueFirst[0]);
                                oTopValueFirst.Add(oTempValueFirst[oTempValueFirst.Count - 2]);
                            }
                            oTree1[153] = oTopValueFirst;
                            PDFArray oTopValueSecond = new PDFArray(poTargetDoc);
                            if (oTree2.ContainsKey(143))
                            {
                                PDFArray oTempValueSecond = oTree2[143].GetArray();
                                oTopValueSecond.Add(oTempValueSecond[0].GetDict()[153].GetArray()[0]);
                                oTopValueSecond.Add(oTempValueSecond[oTempValueSecond.Count - 1].
                                    GetDict()[153].GetArray()[1]);
                            }
                            else
                            {
                                PDFArray oTempValueSecond = oTree2[174].GetArray();
                                oTopValueSecond.Add(oTempValueSecond[0]);
                                oTopValueSecond.Add(oTempValueSecond[oTempValueSecond.Count - 2]);
                            }
                            oTree2[153] = oTopValueSecond;
                            oNew2.Add(poTargetDoc.AddNew(oTree1), poTargetDoc.AddNew(oTree2));
                            oNew[143] = oNew2;
                            // The combined node replaces the target's entry under that key, so
                            // later lookups reach both subtrees.
                            oFirst[oKey.Key] = poTargetDoc.AddNew(oNew);
                        }
                        else
                        {
                            oFirst[oKey.Key] = oSecond[oKey.Key].Clone(poTargetDoc, poLinks);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// It will add Outlines objects from source (poSourceDoc) document to target (poTarget) document.
        /// </summary>
        /// <param name="poTarget"></param>
        /// <param name="poSourceDoc"></param>
        /// <param name="poLink"></param>
        internal void MergeOutlines(PDFDocument poTarget, PDFDocument poSourceDoc, TagMap<int, int> poLink)
        {
            PDFDict oOutlineFirst = null;
            PDFDict oOutlineSecond = null;

            // The target's outline root counts only if it has entry 93 or a nonzero 52; the 52
            // entry is read only when 93 is missing.
            if (poTarget.Catalog.ContainsKey(194) &&
                (poTarget.Catalog[194].GetDict().ContainsKey(93) || poTarget.Catalog[194].GetDict()[52].GetInteger() != 0))
            {
                oOutlineFirst = poTarget.Catalog[194].GetDict();
                oOutlineFirst.CloneIntToPDFInt("1_", 68, new int[] { 93, 175 });
            }
            if (poSourceDoc.Catalog.ContainsKey(194))
            {
                if (poSourceDoc.Catalog[194].GetDict().ContainsKey(93) || poSourceDoc.Catalog[194].GetDict()[52].GetInteger() != 0)
                {
                    oOutlineSecond = (PDFDict)poSourceDoc.Catalog[194].Resolve().Clone(poTarget, poLink);
                    oOutlineSecond.CloneIntToPDFInt("2_", 68, new int[] { 93, 175 });
                }
            }

            // With no usable source outline the target's stays as it is, and with no target
            // outline the source's cloned root is used alone.
            if (oOutlineSecond != null)
            {
                if (oOutlineFirst == null)
                {
                    poTarget.Catalog[194] = oOutlineSecond;
                }
                else
                {
                    // The new root takes entry 93 from the target root and entry 147 from the
                    // source root, so its child list runs from the target's first item to the
                    // source's last. The summed 52 count is written only when nonzero.
                    PDFDict oTop = new PDFDict(poTarget);
                    oTop[259] = new PDFName(poTarget.XrefTable.LookupName("/Outlines"), poTarget);
                    oTop[93] = oOutlineFirst[93];
                    oTop[147] = oOutlineSecond[147];
                    int oCount = 0;
                    oCount += oOutlineFirst.ContainsKey(52) ? oOutlineFirst[52].GetInteger() : 0;
                    oCount += oOutlineSecond.ContainsKey(52) ? oOutlineSecond[52].GetInteger() : 0;
                    if (oCount != 0)
                        oTop[52] = new PDFInteger(oCount, poTarget);

                    // Walks the target's top-level siblings through entry 175 and points each
                    // one's 205 at the new root. The visited set stops the walk at a repeated
                    // item.
                    PDFDict oText = oOutlineFirst[93].GetDict();
                    oText[205] = poTarget.AddNew(oTop);
                    oText.Remove(52);
                    HashSet<PDFDict> oVisited = new HashSet<PDFDict>();
                    oVisited.Add(oText);
                    while (oText.ContainsKey(175))
                    {
                        oText[205] = poTarget.AddNew(oTop);
                        PDFDict oNext = oText[175].GetDict();
                        if (!oVisited.Add(oNext)) break;
                        oText = oNext;
                    }

                    // Chains the lists by pointing the last target item's 175 at the source's
                    // first top-level item. The loop below goes on from there over the source's
                    // siblings and sets their 205 as well.
                    oText[175] = poTarget.AddNew(oOutlineSecond[93].Resolve());
                    oText[205] = poTarget.AddNew(oTop);
                    oText.Remove(52);
                    while (oText.ContainsKey(175))
                    {
                        oText[205] = poTarget.AddNew(oTop);
                        PDFDict oNext = (PDFDict)oText[175].Resolve();
                        if (!oVisited.Add(oNext)) break;
                        oText = oNext;
                    }
                    oText[205] = poTarget.AddNew(oTop);
                    // The merged root replaces catalog entry 194.
                    poTarget.Catalog[194] = poTarget.AddNew(oTop);
                }
            }
            return;
        }

        internal void MergeFormFields(PDFDocument poTarget, PDFDocument poSourceDoc, TagMap<int, int> poLink)
        {
            // Runs only when the source has entry 184. If the target lacks it, the source's entry
            // is cloned in whole.
            if (poSourceDoc.Catalog.ContainsKey(184))
            {
                if (poTarget.Catalog.ContainsKey(184))
                {
                    // Expects both documents to carry the 182 array and a 58 dictionary with a 191
                    // array. Source items are cloned and appended after the target's.
                    PDFArray oSecondRmI = poSourceDoc.Catalog[184].GetDict()[182].GetArray();
                    PDFArray oFirstRmI = poTarget.Catalog[184].GetDict()[182].GetArray();
                    foreach (PDFObject oItem in oSecondRmI)
                        oFirstRmI.Add(oItem.Clone(poTarget, poLink));

                    PDFArray oFirstPi = poTarget.Catalog[184].GetDict()[58].GetDict()[191].GetArray();
                    PDFArray oSecondPi = poSourceDoc.Catalog[184].GetDict()[58].GetDict()[191].GetArray();
                    foreach (PDFObject oItem in oSecondPi)
                        oFirstPi.Add(oItem.Clone(poTarget, poLink));

                    PDFDict oDefaults = poTarget.Catalog[184].GetDict()[58].GetDict();
                    // A missing list in the target is created and stored, so source items can be
                    // added to it.
                    if (!oDefaults.ContainsKey(186)) oDefaults[186] = new PDFArray(poTarget);
                    PDFArray oArrayFirst = oDefaults[186].GetArray();
                    oDefaults = poSourceDoc.Catalog[184].GetDict()[58].GetDict();
                    // A source without the list is read as an empty array, so nothing is appended.
                    PDFArray oArraySecond = oDefaults.ContainsKey(186) ? oDefaults[186].GetArray() : new PDFArray(poTarget);
                    foreach (PDFObject oItem in oArraySecond)
                        oArrayFirst.Add(oItem.Clone(poTarget, poLink));

                    oDefaults = poTarget.Catalog[184].GetDict()[58].GetDict();
                    if (!oDefaults.ContainsKey(185)) oDefaults[185] = new PDFArray(poTarget);
                    oArrayFirst = oDefaults[185].GetArray();
                    oDefaults = poSourceDoc.Catalog[184].GetDict()[58].GetDict();
                    oArraySecond = oDefaults.ContainsKey(185) ? oDefaults[185].GetArray() : new PDFArray(poTarget);
                    foreach (PDFObject oItem in oArraySecond)
                        oArrayFirst.Add(oItem.Clone(poTarget, poLink));
                }
                else
                    poTarget.Catalog[184] = poSourceDoc.Catalog[184].Clone(poTarget, poLink);
            }
        }


        #endregion Merge PDF Documents


        #region Create PDFDocument

        /// <summary>
        /// It will detect which Annotations have Link active type and add them as links
        /// to the render context.
        /// </summary>
        /// <param name="page"></param>
        /// <param name="context"></param>
        /// <param name="source"></param>
        internal void ConvertLinkAnnotations(PDFPageNode page,
                                                    IRenderContext context, PDFSourceDoc source)
        {
            // Only annotations in the page's entry 12 whose 245 name is "/Link" become links.
            if (page.ContainsKey(12))
            {
                foreach (PDFObject annot in (PDFArray)page[12].Resolve())
                {
                    PDFDict annotation = (PDFDict)annot.Resolve();
                    if (annotation[245].GetName() == "/Link")
                    {
                        IBoxGeometry poRect;
                        // Entry 217 supplies eight corner coordinates directly. Otherwise the four
                        // numbers of entry 223 are expanded to the corners (c0,c1), (c0,c3),
                        // (c2,c3), (c2,c1): [10,20,110,40] gives (10,20), (10,40), (110,40),
                        // (110,20).
                        if (annotation.ContainsKey(217))
                        {
                            PDFArray oQuadbox = (PDFArray)annotation[217].Resolve();
                            poRect = new QuadBounds(oQuadbox[0].GetNumber(), oQuadbox[1].GetNumber(), oQuadbox[2].GetNumber(), oQuadbox[3].GetNumber(),
                                oQuadbox[4].GetNumber(), oQuadbox[5].GetNumber(), oQuadbox[6].GetNumber(), oQuadbox[7].GetNumber());
                        }
                        else
                        {
                            PDFArray oCords = (PDFArray)annotation[223].Resolve();
                            poRect = new QuadBounds(oCords[0].GetNumber(), oCords[1].GetNumber(), oCords[0].GetNumber(), oCords[3].GetNumber(), oCords[2].GetNumber(),
                                oCords[3].GetNumber(), oCords[2].GetNumber(), oCords[1].GetNumber());
                        }
                        // Tag is the alias for DrawingFactory from the usings. It stays null
                        // unless one of the cases below builds an action.
                        Tag oDest = null;
                        // An action in entry 1 is used only if it has entry 264, whose string
                        // becomes a named-destination action. Entry 68 is checked only when entry
                        // 1 is absent.
                        if (annotation.ContainsKey(1))
                        {
                            PDFDict oAction = (PDFDict)annotation[1].Resolve();
                            if (oAction.ContainsKey(264))
                            {
                                oDest = new Dalronia.Drawing.Destinations.n34F8.NamedDestinationAction(new PlacementSet(), true,
                                    oAction[264].GetString(), null);
                            }
                        }
                        else if (annotation.ContainsKey(68))
                        {
                            // A string destination is resolved through the target's LinkCollection
                            // by name and source.
                            if (annotation[68].Type() == CosType.String)
                            {

                                oDest = new Dalronia.Drawing.Destinations.n34F8.GoToAction(
                                    context.Target.LinkCollection[annotation[68].GetString(), source],
                                    source);
                            }
                            // An array destination's contents are not read: each such link gets an
                            // XYZ destination on the target's first page with the fixed numbers
                            // shown.
                            if (annotation[68].Type() == CosType.Array)
                            {

                                oDest = new Dalronia.Drawing.Destinations.n34F8.GoToAction(new ExplicitDestination(
                                    ExplicitDestination.DestinationKind.XYZ, context.Target.Pages[0], 0d, 0d, 400d, 400d, 1d), source);
                            }
                        }
                        // Annotations that produced no action add no link element.
                        if (oDest != null)
                            context.Dest.PathElements.Add(new Link(poRect, null, oDest, null));
                    }
                }
            }
        }

        /// <summary>
        /// It will detect named destinations pointing to the page and register them for later resolution.
        /// </summary>
        /// <param name="pdfObject"></param>
        /// <param name="context"></param>
        /// <param name="sourceDoc"></param>
        internal void ResolveNamedDestinations(PDFObject pdfObject, IRenderContext context, PDFSourceDoc sourceDoc, PDFPageNode oPage, PageContext pageContext, PublishedPage publishedPage)
        {
            // Starts the recursive walk with a fresh visited set.
            ResolveNamedDestinations(pdfObject, context, sourceDoc, oPage, pageContext, publishedPage, new HashSet<PDFDict>());
        }

        private void ResolveNamedDestinations(PDFObject pdfObject, IRenderContext context, PDFSourceDoc sourceDoc, PDFPageNode oPage, PageContext pageContext, PublishedPage publishedPage, HashSet<PDFDict> visited)
        {
            // The visited set skips a node already handled, so shared or cyclic kids are walked
            // once.
            if (pdfObject == null) return;

            PDFDict catalog = (PDFDict)pdfObject.Resolve();
            if (!visited.Add(catalog)) return;
            // Nodes with a 143 array are inner nodes whose kids are walked. Any other node is read
            // as a leaf and must carry a 174 array.
            if (catalog.ContainsKey(143))
            {
                foreach (PDFObject value in (PDFArray)catalog[143])
                    ResolveNamedDestinations(value, context, sourceDoc, oPage, pageContext, publishedPage, visited);
            }
            else
            {
                PDFArray nums = (PDFArray)catalog[174];

                // The 174 array alternates names and values. Entries that are not strings are
                // skipped one at a time, and after a name the next entry is taken as its value.
                for (int i = 0; i < nums.Count; )
                {
                    if (nums[i].Type() != CosType.String)
                    {
                        i++;
                        continue;
                    }

                    string name = nums[i].GetString();

                    i++;
                    PDFObject value = nums[i];

                    // Only array destinations containing this page's dictionary are changed.
                    // Element 0 becomes a new dictionary carrying publishedPage as AttachedObject,
                    // and a PendingDestination with the resource found by name is queued in
                    // LinkCollection.
                    if (value is PDFArray && ((PDFArray)value).Contains(oPage.Dict))
                    {
                        PDFDict catalog2 = new PDFDict(oPage.Dict.Doc);
                        catalog2.AttachedObject = publishedPage;
                        ((PDFArray)value)[0] = oPage.Dict.Doc.AddNew(catalog2);

                        PendingDestination pending = new PendingDestination(value, (PageSet)sourceDoc, context.Target.resourceMap.Lookup(name));
                        context.Target.LinkCollection.Add(pending);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the settings found in the usage dictionary's subdictionaries onto the group.
        /// Entries that are absent leave the group's values as they were.
        /// </summary>
        private void SetOptionalContentSettings(PDFDict member, ref OptionalContentGroup dict)
        {
            if (member.ContainsKey(55))
            {
                dict.Creator = member[55].GetDict()[54].GetString();
                dict.ContentType = member[55].GetDict()[245].GetString();
            }
            if (member.ContainsKey(146))
            {
                dict.Language = member[146].GetDict()[145].GetString();
            }
            // Entries 85 and 269 both set Exportable; when both are present the later one, from
            // 269, is the value kept.
            if (member.ContainsKey(85))
            {
                dict.Exportable = member[85].GetDict()[86].GetString().Equals("/ON");
            }
            if (member.ContainsKey(269))
            {
                dict.Exportable = member[269].GetDict()[270].GetName().Equals("/ON");
            }
            if (member.ContainsKey(283))
            {
                PDFDict oZoom = member[283].GetDict();
                // Each zoom limit is set only if present and is narrowed to float.
                if (oZoom.ContainsKey(168))
                    dict.MinZoom = (float)oZoom[168].GetNumber();
                if (oZoom.ContainsKey(162))
                    dict.MaxZoom = (float)oZoom[162].GetNumber();
            }
            if (member.ContainsKey(212))
            {
                dict.Printable = member[212].GetDict()[213].GetString().Equals("/ON");
                if (member[212].GetDict().ContainsKey(245))
                {
                    dict.PrintSubtype = member[212].GetDict()[245].GetString();
                }
            }
            if (member.ContainsKey(266))
            {
                PDFDict oText = member[266].GetDict();
                // A type matching none of the three names leaves UserType unchanged.
                if (oText[259].Equals("/Ind"))
                    dict.UserType = NameKind.Ind;
                if (oText[259].Equals("/Org"))
                    dict.UserType = NameKind.Org;
                if (oText[259].Equals("/Ttl"))
                    dict.UserType = NameKind.Ttl;
                dict.User = oText[173].GetString();
            }
        }

        private void SearchForOtherOptionalContentDictionaries(PDFDict value, Document2 document, TagMap<PDFDict, OptionalContentGroup> optContentDictionaries)
        {
            // Caches one result per dictionary, so every later lookup of the same dictionary
            // returns the same group. A dictionary whose 259 name is not "/OCG" is cached as null,
            // and the result is also attached to the dictionary through AttachedObject.
            if (!(optContentDictionaries.ContainsKey(value)))
            {
                OptionalContentGroup dict = null;
                if (value[259].GetName().Equals("/OCG"))
                {
                    dict = new OptionalContentGroup(value[173].GetString(), null, document);
                    if (value.ContainsKey(141))
                    {
                        // An array intent gives ViewMode.All, and a name whose index is 269 gives
                        // ViewMode.View. Any other name leaves Intent unchanged.
                        if (value[141] is PDFArray)
                            dict.Intent = ViewMode.All;
                        if (value[141] is PDFName)
                        {
                            int oPDFNameID = ((PDFName)value[141]).NameEntry.Index;
                            if (oPDFNameID == 269)
                                dict.Intent = ViewMode.View;
                        }
                    }
                    if (value.ContainsKey(265))
                    {
                        SetOptionalContentSettings(value[265].GetDict(), ref dict);
                    }
                }
                optContentDictionaries[value] = dict;
                value.AttachedObject = dict;
            }
        }

        private OptionalContentGroup[] GetOCGsFromDictionary(PDFObject pdfObject, TagMap<PDFDict, OptionalContentGroup> optContnets, Document2 document)
        {
            // A single dictionary gives a one-element array. Anything else is read as an array
            // whose items are resolved and returned in order, with null entries for non-group
            // dictionaries.
            if (pdfObject.Type() == CosType.Dictionary)
            {
                SearchForOtherOptionalContentDictionaries(pdfObject.GetDict(), document, optContnets);
                return new OptionalContentGroup[] { optContnets[pdfObject.GetDict()] };
            }
            else
            {
                PDFArray pdfArray = pdfObject.GetArray();
                List<OptionalContentGroup> list = new List<OptionalContentGroup>();
                foreach (PDFObject item in pdfArray)
                {
                    SearchForOtherOptionalContentDictionaries(item.Resolve().GetDict(), document, optContnets);
                    list.Add(optContnets[item.Resolve().GetDict()]);
                }
                return list.ToArray();
            }
        }

        private void SetOptionalContentOrder(PDFArray arr, OCGroupNode oOCOrder, TagMap<PDFDict, OptionalContentGroup> oOCDict)
        {
            // References add the group cached for their dictionary, so the groups must already be
            // in the map. Nested arrays become child nodes labelled by their first string, or ""
            // if there is none. The label string itself is neither a reference nor an array and is
            // skipped on recursion.
            for (int i = 0; i < arr.Count; i++)
            {
                PDFObject oText = arr[i];
                if (oText.Type() == CosType.Reference)
                {
                    oOCOrder.Add(oOCDict[oText.Resolve().GetDict()]);
                }
                if (oText.Type() == CosType.Array)
                {
                    if (oText.GetArray()[0].Type() == CosType.String)
                    {
                        SetOptionalContentOrder(arr[i] as PDFArray, oOCOrder.GetOrAddChild(oText.GetArray()[0].GetString()), oOCDict);
                    }
                    else
                    {
                        SetOptionalContentOrder(arr[i] as PDFArray, oOCOrder.GetOrAddChild(""), oOCDict);
                    }
                }
            }
        }

        private bool isOptionalContentInDictionary(PDFDict dictionary, int[] pdfObjIndex)
        {
            // Returns true at the first listed key whose value resolves to a dictionary that the
            // type-1 check flags as a script action.
            for (int i = 0; i < pdfObjIndex.Length; i++)
            {
                if (dictionary.ContainsKey(pdfObjIndex[i]) && dictionary[pdfObjIndex[i]].Resolve() is PDFDict)
                {
                    PDFDict dict = dictionary[pdfObjIndex[i]].Resolve().GetDict();
                    if (checkForOptionContentInDict(dict, 1))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// pdfTypeOption picks which keys to check; codes other than 37, 200, 11 and 1 throw
        /// PDFInputException.
        /// </summary>
        private bool checkForOptionContentInDict(PDFDict oDict, int pdfTypeOption)
        {
            switch (pdfTypeOption)
            {
                case 37:
                    int[] oPageGroupTypes = { 286, 287, 288, 289, 290 };
                    foreach (int i in oPageGroupTypes)
                    {
                        if (oDict.ContainsKey(i)) return true;
                    }
                    break;
                // Code 200 checks three keys as actions. Code 11 checks ten keys as actions, then
                // returns true if any of four keys is merely present.
                case 200:
                    int[] oPageKeys = { 291, 292, 293 };
                    return isOptionalContentInDictionary(oDict, oPageKeys);
                case 11:
                    int[] oAnnotation = { 294, 295, 58, 296, 297, 298, 299, 300, 301, 302 };
                    if (isOptionalContentInDictionary(oDict, oAnnotation)) return true;
                    oAnnotation = new int[] { 293, 88, 267, 291 };
                    for (int i = 0; i < oAnnotation.Length; i++)
                    {
                        if (oDict.ContainsKey(oAnnotation[i])) return true;
                    }
                    break;
                case 1:// JavaScript
                    // Returns true when this action is JavaScript. Otherwise it walks the 175
                    // chain, and at the first chained JavaScript action it removes the
                    // predecessor's 175, cutting that action and all after it, then returns false.
                    // Calls with code 1 can therefore edit the chain.
                    if (oDict[229].GetName().Equals("/JavaScript")) return true;
                    HashSet<PDFDict> oVisited = new HashSet<PDFDict>();
                    oVisited.Add(oDict);
                    while (oDict.ContainsKey(175)) // /Next
                    {
                        PDFDict oNext = oDict[175].GetDict();
                        if (oNext[229].GetName().Equals("/JavaScript"))
                        {
                            oDict.Remove(175);
                            break;
                        }
                        if (!oVisited.Add(oNext)) break;
                        oDict = oNext;
                    }
                    break;
                default:
                    throw new PDFInputException("Wrong dictionary type");
            }
            return false;
        }

        private void RemoveJavaScriptFromOutlines(PDFDict outlines)
        {
            RemoveJavaScriptFromOutlines(outlines, new HashSet<PDFDict>());
        }

        private void RemoveJavaScriptFromOutlines(PDFDict outlines, HashSet<PDFDict> visited)
        {
            // Walks siblings through 175 and children through 93 with one shared visited set, so
            // each outline item is handled once. A flagged action in entry 1 is removed, and the
            // check may also trim chained actions.
            for (PDFDict item = outlines; item != null && visited.Add(item); item = item.ContainsKey(175) ? item[175].GetDict() : null)
            {
                if (item.ContainsKey(93)) RemoveJavaScriptFromOutlines(item[93].GetDict(), visited);
                if (item.ContainsKey(1) && checkForOptionContentInDict(item[1].GetDict(), 1))
                {
                    item.Remove(1);
                }
            }
        }

        internal void StripDocumentScripts(PDFDocument doc)
        {
            // The catalog's 284 is checked with code 37 and each page's 284 with code 200.
            // Annotations have entry 1 checked as an action and entry 284 with code 11.
            if (doc.Catalog.ContainsKey(284) && checkForOptionContentInDict(doc.Catalog[284].Resolve().GetDict(), 37))
            {
                doc.Catalog.Remove(284);
            }
            foreach (PDFPageNode page in doc.Pages)
            {
                if (page.ContainsKey(284) && checkForOptionContentInDict(page[284].GetDict(), 200))
                {
                    page.Remove(284);
                }
                if (page.ContainsKey(12))
                {
                    PDFArray annots = page[12].GetArray();
                    foreach (PDFObject annotation in annots)
                    {
                        if (annotation.Resolve().GetDict().ContainsKey(1) && checkForOptionContentInDict(annotation.Resolve().GetDict()[1].GetDict(), 1))
                        {
                            annotation.Resolve().GetDict().Remove(1);
                        }
                        if (annotation.Resolve().GetDict().ContainsKey(284) && checkForOptionContentInDict(annotation.Resolve().GetDict()[284].GetDict(), 11))
                        {
                            annotation.Resolve().GetDict().Remove(284);
                        }
                    }
                }
            }
            // Catalog entry 285 is checked only when it resolves to a dictionary, then outlines
            // are handed to RemoveJavaScriptFromOutlines.
            if (doc.Catalog.ContainsKey(285) && doc.Catalog[285].Resolve() is PDFDict
                && checkForOptionContentInDict(doc.Catalog[285].Resolve().GetDict(), 1))
            {
                doc.Catalog.Remove(285);
            }
            if (doc.Catalog.ContainsKey(194))
            {
                RemoveJavaScriptFromOutlines(doc.Catalog[194].Resolve().GetDict());
            }
        }

        internal void AssignLinkOwner(StyleCollection collections, StateTrackingCanvas owner, PDFDict page)
        {
            // Only OutlineItem members of the collection are walked; other content nodes are
            // ignored.
            foreach (ContentNode oAnnot in (IEnumerable<ContentNode>)collections)
            {
                if (oAnnot is OutlineItem)
                    AssignLinkOwner(((OutlineItem)oAnnot).OutlineDict, owner, page);
            }
        }

        private void AssignLinkOwner(PDFDict dictionary, StateTrackingCanvas owner, PDFDict page)
        {
            AssignLinkOwner(dictionary, owner, page, new HashSet<PDFDict>());
        }

        private void AssignLinkOwner(PDFDict dictionary, StateTrackingCanvas owner, PDFDict page, HashSet<PDFDict> visited)
        {
            // Walks siblings and, through entry 93, children with one visited set. Where an item's
            // array destination in entry 68 contains the page dictionary, element 0 becomes a new
            // dictionary carrying owner as AttachedObject, the same substitution
            // ResolveNamedDestinations makes.
            for (PDFDict item = dictionary; item != null && visited.Add(item); item = item.ContainsKey(175) ? item[175].GetDict() : null)
            {
                if (item.ContainsKey(68) && item[68].Resolve() is PDFArray)
                {
                    PDFArray oText = item[68].Resolve() as PDFArray;
                    if (oText.Contains(page))
                    {
                        PDFDict catalog = new PDFDict(item.Doc);
                        catalog.AttachedObject = owner;
                        oText[0] = item.Doc.AddNew(catalog);
                    }
                }
                if (item.ContainsKey(93))
                {
                    AssignLinkOwner(item[93].GetDict(), owner, page, visited);
                }
            }
        }

        internal void CollectOutlineItems(PDFDocument doc, IRenderContext context, PDFSourceDoc source)
        {
            // Expects catalog entry 194. Only the top-level items reachable through 93 and then
            // 175 are added, one OutlineItem each in order. Children stay reachable through
            // OutlineDict.
            PDFDict oTopOFDict = doc.Catalog[194].Resolve().GetDict();
            if (oTopOFDict.ContainsKey(93))
            {
                PDFDict oOFDict = oTopOFDict[93].GetDict();
                HashSet<PDFDict> oVisited = new HashSet<PDFDict>();
                while (oVisited.Add(oOFDict))
                {
                    context.Target.Styles.Items.Add(new OutlineItem(oOFDict, context.Target));

                    if (!oOFDict.ContainsKey(175)) break;
                    oOFDict = oOFDict[175].GetDict();
                }
            }
        }

        internal void ImportOptionalContent(PDFObject properties, IRenderContext context, PDFSourceDoc sourceDoc, PDFPageNode oPage, PageContext pageContext)
        {
            // One cache per call, so each group dictionary maps to a single group instance across
            // the groups list, the state lists, the radio groups and the order tree.
            TagMap<PDFDict, OptionalContentGroup> oOCDict = new TagMap<PDFDict, OptionalContentGroup>();
            PDFDict oText = properties.Resolve() as PDFDict;

            // Entry 182 is read as an array, so GetOCGsFromDictionary takes its array branch and
            // every group is added to Groups.
            PDFArray groups = oText[182].GetArray();
            foreach (OptionalContentGroup oGroup in GetOCGsFromDictionary(groups, oOCDict, context.Target))
                context.Target.OptionalContent.Groups.Add(oGroup);

            // The rest reads the default configuration dictionary in entry 58.
            oText = oText[58].Resolve().GetDict();

            if (oText.ContainsKey(173))
                context.Target.OptionalContent.Default.Name = oText[173].GetString();

            if (oText.ContainsKey(54))
                context.Target.OptionalContent.Default.Creator = oText[54].GetString();

            if (oText.ContainsKey(18))
            {
                // Only "/ON" and "/OFF" change Visible; any other name leaves it unchanged.
                if (oText[18].GetName().Equals("/ON"))
                    context.Target.OptionalContent.Default.Visible = true;

                if (oText[18].GetName().Equals("/OFF"))
                    context.Target.OptionalContent.Default.Visible = false;
            }
            // A group already in Enabled is not added again. Since 186 is read before 185, a group
            // listed in both stays enabled.
            if (oText.ContainsKey(186))
            {
                OptionalContentGroup[] arr = GetOCGsFromDictionary(oText[186].Resolve(), oOCDict, context.Target);
                foreach (OptionalContentGroup oGroup in arr)
                {
                    if (!(context.Target.OptionalContent.Default.Enabled.ContainsKey(oGroup)))
                        context.Target.OptionalContent.Default.Enabled.Add(oGroup, true);
                }
            }
            if (oText.ContainsKey(185))
            {
                OptionalContentGroup[] arr = GetOCGsFromDictionary(oText[185].Resolve(), oOCDict, context.Target);
                foreach (OptionalContentGroup oGroup in arr)
                {
                    if (!(context.Target.OptionalContent.Default.Enabled.ContainsKey(oGroup)))
                        context.Target.OptionalContent.Default.Enabled.Add(oGroup, false);
                }
            }
            if (oText.ContainsKey(156))
            {
                OptionalContentGroup[] arr = GetOCGsFromDictionary(oText[156].Resolve(), oOCDict, context.Target);
                foreach (OptionalContentGroup oGroup in arr)
                {
                    if (!(context.Target.OptionalContent.Default.Locked.ContainsKey(oGroup)))
                        context.Target.OptionalContent.Default.Locked.Add(oGroup);
                }
            }
            if (oText.ContainsKey(221))
            {
                // Each inner array of entry 221 becomes one membership holding its groups, added
                // to RadioButtonGroups.
                foreach (PDFObject oitem in oText[221].GetArray())
                {
                    OptionalContentMembership state = new OptionalContentMembership(null);
                    foreach (OptionalContentGroup oGroup in GetOCGsFromDictionary(oitem.GetArray(), oOCDict, context.Target))
                    {
                        state.Items.Add(oGroup);
                    }
                    context.Target.OptionalContent.Default.RadioButtonGroups.Add(state);
                }
            }
            if (oText.ContainsKey(191))
            {
                SetOptionalContentOrder(oText[191].GetArray(), context.Target.OptionalContent.Default.Order, oOCDict);
            }
        }



        internal PDFDocument MergeDocuments(PDFDocument target, PDFDocument source, Log log)
        {
            // Later progress steps in AttachPDF go to this log.
            this.log = log;
            TagMap<int, int> poLink = new TagMap<int, int>();

            PDFDict newRoot = new PDFDict(target);
            PDFDict pKids1Dic = target.Catalog[202].GetDict();
            // The source's page tree root is cloned into the target with the same poLink map that
            // AttachPDF uses.
            PDFDict pKids2Dic = source.Catalog[202].Clone(target, poLink).GetDict();
            // An empty side is dropped, and the other root is used as it is. Otherwise both roots
            // become kids of a new node with a summed count: 3 and 5 pages give a root with two
            // kids and count 8.
            if (pKids1Dic[52].GetInteger() == 0)
                newRoot = pKids2Dic;
            else if (pKids2Dic[52].GetInteger() == 0)
                newRoot = pKids1Dic;
            else
            {
                pKids1Dic[205] = target.AddNew(newRoot);
                pKids2Dic[205] = target.AddNew(newRoot);
                newRoot[259] = new PDFName(target.XrefTable.LookupName("/Pages"), target);
                newRoot[52] = new PDFInteger(pKids1Dic[52].GetInteger() + pKids2Dic[52].GetInteger(), target);
                PDFArray oArray = new PDFArray(target);
                oArray.Add(target.AddNew(pKids1Dic), target.AddNew(pKids2Dic));
                newRoot[143] = oArray;
            }
            // The chosen root replaces catalog entry 202.
            target.Catalog[202] = target.AddNew(newRoot);
            log.UpdateReport(0.2);

            AttachPDF(target, source, poLink);
            // The target is changed in place and returned as the result.
            target.DoTrailorDictOnClose();
            return target;
        }

        #endregion

        /// <summary>
        /// Carries a raw outline dictionary inside the style collection. The dictionary constructor
        /// passes an empty title, normal style, no color, pages or action, and closed state.
        /// </summary>
        internal class OutlineItem : ContentNode
        {
            /// <summary>
            /// Set by the dictionary constructor and read by AssignLinkOwner to walk the outline
            /// from this item.
            /// </summary>
            public PDFDict OutlineDict;

            public OutlineItem(string title, FontStyle2 fontStyle, ColorValue color, PageSet pages, DrawingFactory action, bool open, Document2 document)
                : base(title, fontStyle, color, pages, action, open, document)
            {
            }

            internal OutlineItem(PDFDict outlineDict, Document2 document)
                : base("", FontStyle2.Normal, null, null, null, false, document)
            {
                this.OutlineDict = outlineDict;
            }
        }

        /// <summary>
        /// A deferred action that keeps the raw destination object it was made from.
        /// ResolveNamedDestinations queues it with the destination array as Target.
        /// </summary>
        internal class PendingDestination : DeferredAction
        {
            public PDFObject Target;

            /// <summary>
            /// Leaves Target null.
            /// </summary>
            public PendingDestination(PageSet pages, Tag action)
                : base(pages, action)
            {
            }

            public PendingDestination(PDFObject target, PageSet pages, Tag action)
                : base(pages, action)
            {
                this.Target = target;
            }
        }
    }
}
