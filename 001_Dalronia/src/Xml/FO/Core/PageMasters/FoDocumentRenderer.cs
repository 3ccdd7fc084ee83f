/*
 * Parses an XSL-FO source and lays it out into pages, all from within the constructor. Format
 * reads the master set and declarations, then walks the root's children. For each page-sequence,
 * StartPageSequence closes the previous sequence and picks a page-master cursor, and NewPage is
 * called repeatedly to build a page, pair flow assignments with regions and fill them through
 * FillRegion. Each finished page goes into the page list and is either processed at once or queued
 * as unresolved; queued pages are retried at the end, leftovers are deferred to the document, and
 * the bookmark outline is built. Page counters, the master cursor, the flow map and the item lists
 * are shared state that these steps read and advance in this order.
 */
using FlowName = Dalronia.Xml.PropertyName;
using ValueContext = Dalronia.Xml.IContext;
using IPageMasterReference = Dalronia.Xml.FO.Core.PageMasters.IStepSource;
using LayoutConfig = Dalronia.Xml.FO.Formatting.FoOptions;
using MasterReference = Dalronia.Xml.INamedAttribute;
using FoTextAttribute = Dalronia.Xml.IStringAttribute;
using SourceInfo = Dalronia.Xml.FO.ErrorLocation;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using Area = Dalronia.Xml.FO.Flow.Iterators.AlignmentContext;
  using System;
  using System.Collections;
  using Dalronia.Core;
  using Dalronia.Drawing;
  using Dalronia.Drawing.Document;
  using Dalronia.Drawing.Document.Faces;
  using Dalronia.Drawing.Document.PDF;
  using Dalronia.Xml.FO.Attributes;
  using Dalronia.Xml.FO.Borders;
  using Dalronia.Xml.FO.Core.Formatting.Backgrounds;
  using Dalronia.Xml.FO.Flow.Iterators;
  using Dalronia.Xml.FO.Formatting;
  using Dalronia.Xml.FO.Formatting.Elements;
  using Dalronia.Xml.FO.Layout.Columns;
  using Dalronia.Xml.FO.Layout.Markers;
  using Page = Dalronia.Xml.FO.Layout.Columns.Page;
  using Region = Dalronia.Xml.FO.Layout.Columns.Region;
  using XmlName = Dalronia.Xml.ElementTree.Name;
  using XmlString = Dalronia.Xml.ElementTree.String;
  namespace Dalronia.Xml.FO.Core.PageMasters
  {
    internal class FoDocumentRenderer: IDocumentNode
    {

      #region Members

      private DocumentContext ownerDocument;
      private Source source;
      /// <summary>
      /// Every page flushed by StartPageSequence or NewPage is appended here, whether it was
      /// processed at once or queued as unresolved; exposed as Items.
      /// </summary>
      private ArrayList pages = new ArrayList();
      private string name;
      private Bookmark outline;
      private Hashtable properties = new Hashtable();
      /// <summary>
      /// Document metadata filled by ReadDeclarations under the keys title, author, subject,
      /// keywords, custom and producer; exposed as Attributes.
      /// </summary>
      private Hashtable attributes = new Hashtable();
      /// <summary>
      /// Each entry is an object[3] of name, source and description, added by ReadDeclarations only
      /// when a source is present.
      /// </summary>
      private ArrayList attachments = new ArrayList();
      internal AreaRenderer renderer;
      private PageSequence masterSet;
      private ElementContext root;
      /// <summary>
      /// Page-sequence seen most recently by ProcessRootChild; after the walk it is the last one,
      /// which Format uses to record last-page data.
      /// </summary>
      private FoElement lastPageSequence;
      /// <summary>
      /// Pages created in the current sequence; NewPage increments it before choosing a master, so
      /// IsFirstPage holds while it equals 1.
      /// </summary>
      private int pagesInSequence;
      private FlowMap flowMap;
      private FlowMap previousFlowMap;
      private FoElement currentSequence;
      private ICollection flowAssignments;
      private IPageMasterCursor masterCursor;
      /// <summary>
      /// Cursor saved by NewPage before it advances masterCursor; RestoreMasterCursor reinstates
      /// it, and StartPageSequence clears it for each new sequence.
      /// </summary>
      private IPageMasterCursor previousMasterCursor;
      /// <summary>
      /// Created lazily by ReadDeclarations and keyed by the z-index level as a double; stays null
      /// when no assignment is declared.
      /// </summary>
      private Hashtable zIndexLayers;
      private double progressStep;
      internal Page currentPage;
      /// <summary>
      /// Pages whose first TryLayout failed; Format retries them once all sequences are laid out.
      /// </summary>
      private ArrayList unresolvedPages = new ArrayList();
      /// <summary>
      /// Set when NewPage falls back to the default master; the next NewPage call reports a warning
      /// and clears it.
      /// </summary>
      private bool defaultMasterUsed;
      /// <summary>
      /// Consecutive pages on which no content flow was placed; reset at each page-sequence and
      /// whenever a page receives content.
      /// </summary>
      private int blankPageCount;
      public MarkerState CurrentFlow;
      private int mediaUsage;
      private LayoutConfig config;
      /// <summary>
      /// Items collected from the regions of each flushed page; at each new page-sequence they move
      /// into carriedItems and a fresh list is started.
      /// </summary>
      private ItemList pendingItems = new ItemList();
      private ItemList carriedItems = new ItemList();
      /// <summary>
      /// Page number shown in the sequence; initial-page-number handling can overwrite it, while
      /// absolutePageNumber is only ever incremented.
      /// </summary>
      private int pageNumber;
      private int absolutePageNumber;
      /// <summary>
      /// Maps each absolute page number to its formatted page number string, recorded by NewPage.
      /// </summary>
      private Hashtable pageNumberStrings = new Hashtable();
      public readonly Info PageInfo = new Info();

      #endregion

      #region Public Constructors

      /// <summary>
      /// Builds a ContentFormatter over the given output and lets it process the source before
      /// formatting; when parsing yields no ElementContext root, nothing is formatted.
      /// </summary>
      public FoDocumentRenderer(Source input, DocumentContext document, PageOutput output)
      {
        ownerDocument = document;
        source = input;
        config = document.Config.GetChild("fo") as LayoutConfig;
        renderer = new ContentFormatter(output, this, null, null);
        name = "FO";
  
        // The parser reads from a fresh reader on the source and resolves fonts through the fo
        // configuration.
        FoFactory parser = new FoFactory(input.CreateReader(), config.Fonts);
        parser.CurrentSource = input;
        ElementContext rootElement = parser.Parse(document.Tracker) as ElementContext;
        if (rootElement != null)
        {
          (renderer as ContentFormatter).ProcessSource(input);
          Format(rootElement, null);
        }
   
      }

      /// <summary>
      /// Works like the other constructor, but lays out through the supplied renderer and does not
      /// call ProcessSource on it.
      /// </summary>
      public FoDocumentRenderer(Source input, DocumentContext document, AreaRenderer formatter)
      {
        ownerDocument = document;
        source = input;
        config = document.Config.GetChild("fo") as LayoutConfig;
        renderer = formatter;
        name = "FO";
        
       
        FoFactory parser = new FoFactory(input.CreateReader(), config.Fonts);
        parser.CurrentSource = input;
        ElementContext rootElement = parser.Parse(document.Tracker) as ElementContext;
        if (rootElement != null)
        {
          Format(rootElement, null);
        }

      }

      #endregion

      #region Private Methods

      /// <summary>
      /// Drives the whole layout, passing box through to every page-master call. The order matters:
      /// page counters, the flow map and the master cursor are advanced by the sequence pass before
      /// last-page data and unresolved pages are handled.
      /// </summary>
      private void Format(ElementContext child, FlowBox box)
      {
        root = child;
  
        Progress.StartStage("Formatting FO", 1d);
        // AdvanceProgress adds this share on each call, splitting the one-unit stage by the root's
        // Index.
        progressStep = 1d / child.Index;  
        masterSet = child[0, XslFoSchema.LayoutMasterSetElement] as PageSequence;
  
        // Without a layout-master-set, a PageSequence is built on the root itself so later master
        // lookups still have a set to query; a warning records the fallback.
        if (masterSet == null)
        {
          Progress.Warnings.Add(new Warning("Fo:layout-master-set is not specifed. Using default layout.", "FO", SourceInfo.Create(child)));
          masterSet = new PageSequence(XslFoSchema.LayoutMasterSetElement, child, child, child);
        }
  
        mediaUsage = child[XslFoSchema.MediaUsageAttribute].Type;
        // Declarations are read before any page is made, so z-index layers, colour profiles and
        // metadata are available during layout.
        ReadDeclarations();
  
        if (child.Contents != null)
        {
          // Each assignment overwrites the registry entry, so the value left is the one found
          // under the final root child, or null when that child contains no page-sequence.
          foreach (FoElement rootChild in child.Contents)
          {
            Factory.FlowObjectRegistry["#LastPage"] = FindLastPageSequence(rootChild);
          }
  
          // Processed in document order; each page-sequence closes the previous one before its own
          // pages are made.
          foreach (FoElement rootChild in child.Contents)
          {
            ProcessRootChild(rootChild, box);
          }
        }
  
        // The last sequence's data is recorded while its final page is still pending.
        // currentSequence is swapped because PageNumberString formats with the current sequence's
        // settings, and it is then put back.
        if (lastPageSequence != null)
        {
          PageInfo["#LastPage", 2] = lastPageSequence;
          FoElement tempParent = currentSequence;
          currentSequence = lastPageSequence;
          PageInfo["#LastPage", 1] = PageNumberString;
          PageInfo.Close(AbsolutePageNumber, currentSequence, PageNumberString);
          currentSequence = tempParent;
        }
  
        // A null sequence flushes the last page and clears the sequence state.
        StartPageSequence(null, box);
  
        Progress.StartStage("Processing unresolved pages.");
        // Each retried page advances progress by an equal share of this stage.
        double incStep = 1d / unresolvedPages.Count;
  
        ArrayList doLater = new ArrayList();
        foreach (Page page in unresolvedPages)
        {
          // currentPage is set so that layout callbacks made during the retry see the page being
          // retried.
          currentPage = page;
          // The second layout attempt passes true; pages that now succeed are rendered directly,
          // and the rest are handed to the document as deferred.
          if (page.TryLayout(this, true))
          {
            page.RenderPage(renderer, new Point2D(0, 0));
          }
          else
          {
            doLater.Add(page);
          }
          Progress.Advance(incStep);
        }
  
        Document.AddDeferred(doLater); 
  
        BuildOutline();
  
        Progress.EndStage();
        Progress.EndStage();
  
      }

      /// <summary>
      /// Reads fo:declarations from the root: document-properties metadata into attributes, colour
      /// profiles into the factory's shared data, attachments into the attachments list, and
      /// z-index-to-layer assignments into zIndexLayers. Each part is optional and is skipped when
      /// its attribute is missing or not of the expected type.
      /// </summary>
      private void ReadDeclarations()
      {
        FoElement elem = root[0, XslFoSchema.DeclarationsElement];
        if (elem != null)
        {
          FoElement documentProperties = elem[0, XslFoSchema.DocumentPropertiesElement];
  
          if (documentProperties != null)
          {
            FoElement temp;
            XmlString propertyValue;
  
            // Each metadata entry is set only when its element exists and its value is a string.
            if ((temp = documentProperties[0, XslFoSchema.DocumentTitleElement]) != null)
            {
              if ((propertyValue = temp[XslFoSchema.Value] as XmlString) != null)
              {
                attributes["title"] = propertyValue.Value;
              }
            }
  
            if ((temp = documentProperties[0, XslFoSchema.AuthorElement]) != null)
            {
              if ((propertyValue = temp[XslFoSchema.Value] as XmlString) != null)
              {
                attributes["author"] = propertyValue.Value;
              }
            }
  
            if ((temp = documentProperties[0, XslFoSchema.SubjectElement]) != null)
            {
              if ((propertyValue = temp[XslFoSchema.Value] as XmlString) != null)
              {
                attributes["subject"] = propertyValue.Value;
              }
            }
  
            if ((temp = documentProperties[0, XslFoSchema.KeywordsElement]) != null)
            {
              if ((propertyValue = temp[XslFoSchema.Value] as XmlString) != null)
              {
                attributes["keywords"] = propertyValue.Value;
              }
            }
  
            Hashtable custom = new Hashtable();
  
            if (documentProperties.Contents != null)
            {
              foreach (FoElement custChild in documentProperties.Contents)
              {
                if (custChild.Name == XslFoSchema.CustomElement)
                {
                  propertyValue = custChild[XslFoSchema.Value] as XmlString;
                  XmlString n = custChild[XslFoSchema.Name] as XmlString;
                  // The first custom entry for a name wins; later duplicates are ignored because
                  // the slot is already filled.
                  if (n != null && propertyValue != null && custom[n.Value] == null)
                  {
                    custom[n.Value] = propertyValue.Value;
                  }
                }
              }
            }
  
            // The custom table is stored only when it holds at least one entry.
            if (custom.Keys.Count > 0)
            {
              attributes["custom"] = custom;
            }
  
            // Set whenever document-properties is present, regardless of the other entries.
            attributes["producer"] = "Dalronia XML2PDF library";
  
          }
  
          if (elem.Contents != null)
          {
            foreach (FoElement declsChild in elem.Contents)
            {
              // A colour profile is registered under its name only when both a name and a source
              // are given; a later profile with the same name replaces the earlier one.
              if (declsChild.Name == XslFoSchema.ColorProfileElement)
              {
                XmlName subset = declsChild[XslFoSchema.ColorProfileNameAttribute] as XmlName;
  
                if (subset != null)
                {
                  UrlSourceAttribute source = declsChild[XslFoSchema.SrcAttribute] as UrlSourceAttribute;
  
                  if (source != null)
                  {
                    Factory.SharedData[subset.ToString()] = source.Source;
                  }
                }
              }
            }
          }
  
          int iEnd, y;
          FoElement attachment;
          object[] future;
          UrlSourceAttribute attachmentSource;
          XmlString text;
  
          // Slots hold name, source and description in that order; name and description may stay
          // null, but an attachment without a source is dropped.
          for (iEnd = elem.Count(XslFoSchema.AttachmentElement), y = 0; y < iEnd; y++)
          {
            attachment = elem[y, XslFoSchema.AttachmentElement];                
            future = new object[3];
  
            if ((attachmentSource = attachment[XslFoSchema.SrcAttribute] as UrlSourceAttribute) != null)
            {
              future[1] = attachmentSource.Source;
  
              if ((text = attachment[XslFoSchema.Name] as XmlString) != null)
              {
                future[0] = text.Value;
              }
  
              if ((text = attachment[XslFoSchema.DescriptionAttribute] as XmlString) != null)
              {
                future[2] = text.Value;
              }
  
              attachments.Add(future);
            }
          }
  
          int tail;
          FoElement child;
          IAttributeValue pagew;
          double pageW;
  
          // Each assignment with a string level name and a z-index is stored under that z-index
          // converted to a length; for example, two assignments both at z-index 2 leave only the
          // later one.
          for (tail = elem.Count(XslFoSchema.ZIndexToLayerAssignmentElement), y = 0; y < tail; y++)
          {
            child = elem[y, XslFoSchema.ZIndexToLayerAssignmentElement];
  
            if (child[XslFoSchema.LevelNameAttribute] is XmlString)
            {
              pagew = child[XslFoSchema.ZIndexLevelAttribute];
              if (pagew != null)
              {
                pageW = pagew.ToLength((ValueContext)null, 0d).Value;
                if (zIndexLayers == null)
                {
                  zIndexLayers = new Hashtable();
                }
                zIndexLayers[pageW] = child;
              }
            }
          }
        }
      }

      /// <summary>
      /// Recursively flattens page-sequence wrappers; any other root child is ignored here.
      /// </summary>
      private void ProcessRootChild(FoElement rootChild, FlowBox box)
      {
        if (rootChild.Name == XslFoSchema.PageSequenceWrapperElement)
        {
          if (rootChild.Contents != null)
          {
            foreach (FoElement child in rootChild.Contents)
            {
              ProcessRootChild(child, box);
            }
          }
        }
        else if (rootChild.Name == XslFoSchema.PageSequenceElement)
        {
          lastPageSequence = rootChild;
  
          StartPageSequence(rootChild, box);
  
          blankPageCount = 0;
          // At least one page is made per sequence, each call passing the flow map's satisfaction
          // check as the forced flag. Pages keep coming while content remains, and stop once more
          // than 10 blank pages occur in a row.
          do
          {
            NewPage(box, flowMap.IsSatisfied(this, flowAssignments), false);
          }
          while (flowMap.HasContent(this) && blankPageCount <= 10);
        }
  
      }

      /// <summary>
      /// Closes the current sequence and opens the next. The ending sequence's force-page-count
      /// code may add one padding page, then the new sequence's initial-page-number code adjusts
      /// pageNumber, then the pending page is flushed and the new flow map, flow assignments and
      /// master cursor are set up. Called with null after the last sequence, it only flushes.
      /// </summary>
      private void StartPageSequence(FoElement sequence, FlowBox box)
      {
        // Set by force-page-count code 1; it makes the initial-page-number handling below add a
        // real page instead of only bumping the counter.
        bool odd = false;
        if (currentSequence != null)
        {
          IAttributeValue pgBk = currentSequence[XslFoSchema.ForcePageCountAttribute];
          switch (pgBk.Type)
          {
            case 1:
              odd = true;
              break;
            // Codes 3 and 2 pad by the parity of pagesInSequence, codes 5 and 4 by the parity of
            // pageNumber. For example, code 3 with 3 pages forces a fourth, since the forced
            // NewPage increments pagesInSequence.
            case 3:
              if (pagesInSequence % 2 != 0)
              {
                ForcePage(box, true);
              }
              break;
            case 2:
              if (pagesInSequence % 2 == 0)
              {
                ForcePage(box, true);
              }
              break;
            case 5:
              if (pageNumber % 2 == 0)
              {
                ForcePage(box, true);
              }
              break;
            case 4:
              if (pageNumber % 2 != 0)
              {
                ForcePage(box, true);
              }
              break;
          }
        }
  
        if (sequence != null)
        {
          IAttributeValue pngNr = sequence[XslFoSchema.InitialPageNumberAttribute];
          int nr;
  
          switch (pngNr.Type)
          {
            // Codes 2 and 3 shift the number so the sequence's first page gets the required
            // parity, because NewPage increments pageNumber before making the page. With code 2
            // and pageNumber 4, the counter becomes 5 and the first page is 6; with code 3 and
            // pageNumber 5, it becomes 6 and the first page is 7.
            case 2:
              if (pageNumber % 2 == 0)
              {
                if (odd)
                {
                  ForcePage(box, true);
                }
                else
                {
                  pageNumber++;
                }
              }
              break;
            case 3:
              if (pageNumber % 2 != 0)
              {
                if (odd)
                {
                  ForcePage(box, true);
                }
                else
                {
                  pageNumber++;
                }
              }
              break;
            // Code 1 keeps counting on from the previous sequence.
            case 1:
              break;
            default:
              // The stored value is one less than the requested number because NewPage increments
              // before use. For example, 5 gives nr 4 and a first page numbered 5, while 0 or a
              // negative value clamps to a first page of 1.
              nr = Math.Max((int)pngNr.ToLength((ValueContext)null, 0d).Value, 1) - 1;
  
              // When padding is required and the parity would change, a real page is added before
              // the counter is overwritten.
              if (odd && (nr % 2 == 0) != (pageNumber % 2 == 0))
              {
                ForcePage(box, true);
              }
              pageNumber = nr;
              break;
          }
  
            // Reinstates the ending sequence's cursor before its last page is flushed.
            RestoreMasterCursor(box);
  
            if (currentPage != null)
            {
            foreach (Region twin in currentPage.RegionSet.Children)
            {
              // Items from every region on the page are appended to pendingItems before the page
              // is stored, so they can be carried into the following pages.
              pendingItems.AddRange(twin.Layout.Items, true);
            }
  
            pages.Add(currentPage);
            // First layout attempt, passing false; a page that can't be laid out yet is kept for
            // the retry in Format.
            if (currentPage.TryLayout(this, false))
            {
              currentPage.Process(renderer, new Point2D(0, 0));
            }
            else
            {
              unresolvedPages.Add(currentPage);
            }
  
            currentPage = null;
          }
  
          // Items pending from the previous sequence move to carriedItems so the new sequence's
          // flows receive them, and pendingItems starts empty.
          if (pendingItems.Count > 0)
          {
            carriedItems.AddRange(pendingItems, false);
            pendingItems = new ItemList();
          }
  
          currentSequence = sequence;
          pagesInSequence = 0;
          flowMap = new FlowMap(sequence, Progress);
          MasterReference flowMapRef = sequence[XslFoSchema.FlowMapReferenceAttribute] as MasterReference;
  
          // A flow-map reference takes its mappings from the named master in the master set;
          // otherwise the implicit flow map supplies them.
          if (flowMapRef != null)
          {
            flowAssignments = this.MasterSet.GetSimpleMaster(flowMapRef.Name).GetMappings(sequence);
          }
          else
          {
            flowAssignments = FlowMapElement.ImplicitFlowMap.GetMappings(sequence);
          }
  
          // Clearing the saved cursor makes the first RestoreMasterCursor in this sequence select
          // a fresh master.
          previousMasterCursor = null;
          SelectPageMaster();
  
        }
        else
        {
          // Final flush after all sequences; the state is then cleared, so a later NewPage only
          // flushes and makes no page.
          RestoreMasterCursor(box);
  
          if (currentPage != null)
          {
            foreach (Region twin in currentPage.RegionSet.Children)
            {
              pendingItems.AddRange(twin.Layout.Items, true);
            }
  
            pages.Add(currentPage);
            if (currentPage.TryLayout(this, false))
            {
              currentPage.Process(renderer, new Point2D(0, 0));
            }
            else
            {
              unresolvedPages.Add(currentPage);
            }
  
            currentPage = null;
          }
  
          currentSequence = null;
          flowMap = null;
          flowAssignments = null;
          masterCursor = null;
        }
      }

      /// <summary>
      /// Flushes the current page, then, when a sequence is open, numbers and creates the next page
      /// from the master cursor and fills its regions from the flow assignments. Returns whether
      /// the flow map still has content; with no open sequence it only flushes and returns true.
      /// </summary>
      private bool NewPage(FlowBox box, bool forced, bool eos)
      {
        if (currentPage != null)
        {
          foreach (Region twin in currentPage.RegionSet.Children)
          {
            pendingItems.AddRange(twin.Layout.Items, true);
          }
  
          pages.Add(currentPage);
          if (currentPage.TryLayout(this, false))
          {
            currentPage.Process(renderer, new Point2D(0, 0));
          }
          else
          {
            unresolvedPages.Add(currentPage);
          }
  
          currentPage = null;
        }
  
  
        // Reports, once, the default-master fallback taken by the previous call.
        if (defaultMasterUsed)
        {
          Progress.Warnings.Add(
            new Warning("Can't evaluate page-master for page - default master is used.", "FO",
              SourceInfo.Create((AlignmentContext)currentPage)));
          defaultMasterUsed = false;
        }
  
        IEnumerator enumr1;
        IEnumerator enumr2;
        bool skip;
        PageLayout page;
        RegionPlacement region;
        ArrayList ignoreds;
  
        MarkerState flow;
        FlowName temp;
  
        if (currentSequence != null)
        {
          skip = true;
          // Counters advance before MoveNext so that IsFirstPage and IsOddPage describe the page
          // being made; for example, the first page of a sequence sees pagesInSequence 1.
          pageNumber++;
          absolutePageNumber++;
          // PageNumberString reads the already incremented pageNumber, so each absolute number
          // maps to its own page's string.
          pageNumberStrings[absolutePageNumber] = PageNumberString;
          pagesInSequence++;
          // Saved so RestoreMasterCursor can return to this cursor at the next sequence boundary.
          previousMasterCursor = masterCursor;
          isLastPage = eos;
          // When the cursor yields no master, the default master lays out the page and
          // defaultMasterUsed is set.
          if (!masterCursor.MoveNext(forced, IsFirstPage, IsOddPage, eos))
          {
            defaultMasterUsed = true;
            page = masterSet.DefaultMaster.CreateLayout(mediaUsage, box, config, currentSequence);
          }
          else
          {
            page = masterCursor.Current(mediaUsage, box, config, currentSequence);
          }
  
          ignoreds = new ArrayList();
          // Flows are reset on every page before they are paired with regions.
          flowMap.ResetFlows(this);
          previousFlowMap = flowMap;
          currentPage = new Page(page.PageBounds, page.ContentArea, currentSequence, this, page);
          // The regions and flows of each assignment are walked together. A region name is used
          // only if the page layout has such a region, and the loop ends when no region remains. A
          // flow that completes in its region is reset and the next flow name is taken for the
          // same region; when the region takes no more or no flow remains, the region goes to
          // ignoreds and the next region name is tried with the same flow.
          foreach (FlowAssignment twin in flowAssignments)
          {
            region = null;
            enumr1 = twin.RegionNames.GetEnumerator();
            flow = null;
            enumr2 = twin.FlowNames.GetEnumerator();
  
            while (true)
            {
              while (region == null && enumr1.MoveNext())
              {
                temp = enumr1.Current as FlowName;
                region = page.GetRegion(temp);
              }
  
              if (region == null)
              {
                break;
              }
  
              while (flow == null && enumr2.MoveNext())
              {
                temp = enumr2.Current as FlowName;
                flow = flowMap[temp];
              }
  
              // A page counts as non-blank once any content flow is paired with one of its
              // regions.
              if (flow is MarkerState.ContentMarkerState)
              {
                skip = false;
              }
  
              if (FillRegion(flow, region))
              {
                flow.Reset();
                flow = null;
              }
              else
              {
                if (region != null)
                {
                  ignoreds.Add(region);
                }
                region = null;
              }
            }
          }
  
          // Regions placed in ignoreds are still added to the page layout.
          page.AddRegions(ignoreds);
          ProcessIgnoredRegions(ignoreds);
  
          if (skip)
          {
            blankPageCount++;
            // Once 10 blank pages occur in a row, an error is added and the sequence stops
            // producing further pages.
            if (blankPageCount > 10)
            {
              Progress.Warnings.Add(new Error("Invalid flow assignment (10 blank pages were generated)", "FO"));
            }
          }
          else
          {
            blankPageCount = 0;
          }
  
          return flowMap.HasContent(this);
        }
  
        return true;
      }

      /// <summary>
      /// Formats one flow into one region of the current page. Returns false for a null or stopped
      /// flow, when the flow has no position after taking carried and pending items, or when
      /// formatting does not complete; returns true only on Completed.
      /// </summary>
      private bool FillRegion(MarkerState flow, RegionPlacement region)
      {
        if (flow != null && !flow.ShouldStop(this))
        {
          flow.ApplyContent(CurrentPage, CarriedItems, PendingItems);
  
          if (flow.Position == null)
          {
            return false;
          }
  
          // Published in the public CurrentFlow field while the region is formatted.
          CurrentFlow = flow;
          NamedRegionSet bounds = currentPage.RegionSet as NamedRegionSet;
          Region bndsRgn = bounds.regions[region.Name.Name] as Region;
          // Regions are created per page on first use and stored by name, so a second fill of the
          // same region name on this page reuses the same Region.
          if (bndsRgn == null)
          {
            bndsRgn = new Region(bounds, region.Area, region.Source, this, region.Name);
            bounds.regions.Add(region.Name.Name, bndsRgn);
          }
  
          ContentCursor pos = flow.Position;
          // The cursor is passed by reference and written back, so the flow resumes where this
          // region left off in the next region or on the next page.
          BreakFlag result = bndsRgn.Format(null, ref pos);
          flow.Position = pos;
  
          if (result.Type == FormatResultType.Completed)
          {
            return true;
          }
        }
  
        return false;
      }

      private void ProcessIgnoredRegions(ArrayList ignoredList)
      {
      }

      /// <summary>
      /// Makes a page with the forced flag set, passing eos through.
      /// </summary>
      private void ForcePage(FlowBox box, bool eos)
      {
        NewPage(box, true, eos);
      }

      /// <summary>
      /// Chooses the master cursor for currentSequence: master-reference first, master-name as a
      /// fallback with a warning, and the default master when neither is given or the name isn't
      /// found in the master set.
      /// </summary>
      private void SelectPageMaster()
      {
        MasterReference masterRef = currentSequence[XslFoSchema.MasterReferenceAttribute] as MasterReference;
        if (masterRef == null || masterRef.ToString().Length == 0)
        {
          masterRef = currentSequence[XslFoSchema.MasterNameAttribute] as MasterReference;
  
          if (masterRef == null || masterRef.ToString().Length == 0)
          {
            Progress.Warnings.Add(new Warning("Master-reference required.", "FO", SourceInfo.Create(currentSequence)));
            masterCursor = MasterSet.DefaultMaster.CreateCursor();
            masterRef = null;
          }
          else
          {
            Progress.Warnings.Add(new Warning("Master-name is used instead of master-reference.", "FO",
              SourceInfo.Create(currentSequence)));
          }
        }
  
        if (masterRef != null)
        {
          IPageMasterReference par = this.MasterSet.GetPageMasterReference(masterRef.Name);
  
          if (par == null)
          {
            Progress.Warnings.Add(new Warning("Master-reference .", "FO", SourceInfo.Create(currentSequence)));
            par = masterSet.DefaultMaster;
          }
  
          masterCursor = par.CreateCursor();
        }
      }

      /// <summary>
      /// Reinstates the cursor saved by the last NewPage and clears defaultMasterUsed; with no
      /// saved cursor a master is selected anew. Does nothing outside a sequence, and returns true
      /// on every path.
      /// </summary>
      private bool RestoreMasterCursor(FlowBox box)
      {
        if (currentSequence == null)
        {
          return true;
        }
  
        defaultMasterUsed = false;
        masterCursor = previousMasterCursor;
        if (masterCursor == null)
        {
          SelectPageMaster();
        }
        return true;
      }

      /// <summary>
      /// Builds the outline only once and only when a bookmark-tree is present; top-level children
      /// other than fo:bookmark are skipped.
      /// </summary>
      private void BuildOutline()
      {
        IXmlElement documentElement = root[0, XslFoSchema.BookmarkTreeElement];
  
        if (documentElement != null && outline == null)
        {
          outline = new Bookmark();
          foreach (FoElement item in documentElement.Contents)
          {
            if (item.Name == XslFoSchema.BookmarkElement)
            {
              AddBookmark(item, outline);
            }
          }
  
          // For a PDF writer, the document's PageMode is set to Outlines.
          if (ownerDocument as PdfDocumentWriter != null)
          {
            (ownerDocument as PdfDocumentWriter).PageMode = PdfSpacing.Outlines;
          }
        }
      }

      /// <summary>
      /// Appends a bookmark for element under parent and recurses into nested bookmarks; a bookmark
      /// without a title element is skipped together with its children.
      /// </summary>
      private void AddBookmark(FoElement element, Bookmark parent)
      {
        FoTextAttribute commandAttr = element[XslFoSchema.InternalDestinationAttribute] as FoTextAttribute;
        FoTextAttribute pageNrAttr = element[XslFoSchema.ExternalDestinationAttribute] as FoTextAttribute;

        FoElement title = element[0, XslFoSchema.BookmarkTitleElement];

        if (title != null)
        {
          // Only a first content child that is a TextElement supplies the title text; otherwise
          // the title is empty.
          TextElement t = title.Contents != null && title.Contents.Count > 0 ? title.Contents[0] as TextElement : null;

          string ti = t != null ? t.Text : "";
          FontAttributeSet att = title[XslFoSchema.Font] as FontAttributeSet;

          Bookmark.Style st = Bookmark.Style.Normal;
          if (att != null)
          {
            // Type code 31 on UnitsPerEm sets bold and type code 27 on Style adds italic, so both
            // styles can combine.
            if (att.UnitsPerEm != null && att.UnitsPerEm.Type == 31)
            {
              st = Bookmark.Style.Bold;
            }

            if (att.Style != null && att.Style.Type == 27)
            {
              st |= Bookmark.Style.Italic;
            }
          }
          Bookmark node = new Bookmark(ti, st);

          IAttributeValue ita = element[XslFoSchema.StartingStateAttribute];
          // Code 2 opens the node, code 1 closes it, and any other code leaves the Bookmark
          // default.
          switch (ita.Type)
          {
            case 2:
              node.IsOpen = true;
              break;
            case 1:
              node.IsOpen = false;
              break;
          }

          // The internal destination wins when both are given; an empty value counts as absent.
          if (commandAttr != null && commandAttr.Value.Length > 0)
          {
            node.Target = renderer.Output.CreateIdElement(null, commandAttr.Value);
          }
          else if (pageNrAttr != null && pageNrAttr.Value.Length > 0)
          {
            node.Target = renderer.Output.CreateUriElement(null, pageNrAttr.Value);
          }
          parent.Items.Add(node);

          foreach (FoElement child in element.Contents)
          {
            if (child.Name == XslFoSchema.BookmarkElement)
            {
              AddBookmark(child, node);
            }
          }
        }
      }

      /// <summary>
      /// Returns the element itself for a page-sequence, the last page-sequence found by a
      /// recursive search within a wrapper, and null otherwise.
      /// </summary>
      private static FoElement FindLastPageSequence(FoElement rootChild)
      {
        if (rootChild.Name == XslFoSchema.PageSequenceElement)
        {
          return rootChild;
        }
        
        FoElement ret = null;
        if (rootChild.Name == XslFoSchema.PageSequenceWrapperElement && rootChild.Contents != null)
        {
          FoElement temp;
          foreach (FoElement child in rootChild.Contents)
          {
            temp = FindLastPageSequence(child);
            if (temp != null)
            {
              ret = temp;
            }
          }
        }

        return ret;
      }

      #endregion

      #region Properties

      public FontProvider Resources
      {
        get
        {
          return ownerDocument.Resources;
        }
      }

      public PageSequence MasterSet
      {
        get
        {
          return masterSet;
        }
      }

      /// <summary>
      /// Returns the layer declared for exactly this z-index value, or null when none was declared.
      /// </summary>
      public FoElement GetLayer(double zIndex)
      {
        if (zIndexLayers == null)
        {
          return null;
        }
        else
        {
          return zIndexLayers[zIndex] as FoElement;
        }
      }

      public void AdvanceProgress()
      {
        Progress.Advance(progressStep);
      }

      public FoFactory Factory
      {
        get
        {
          return root.factory;
        }
      }

      public ItemList PendingItems
      {
        get
        {
          return pendingItems;
        }
      }

      public ItemList CarriedItems
      {
        get
        {
          return carriedItems;
        }
      }

      public Page CurrentPage
      {
        get
        {
          return currentPage;
        }
      }

      public LayoutConfig Config
      {
        get
        {
          return config;
        }
      }

      public bool IsOddPage
      {
        get
        {
          return pageNumber % 2 != 0;
        }
      }

  #region Additional members

      public bool IsEvenPage
      {
        get
        {
          return pageNumber % 2 == 0;
        }
      }

      public bool IsFirstPage
      {
        get
        {
          return pagesInSequence == 1;
        }
      }

      // Whether the page being built ends its sequence (NewPage's eos, the last-page test of
      // the page masters' MoveNext).
      private bool isLastPage;
      public bool IsLastPage
      {
        get
        {
          return isLastPage;
        }
      }

      /// <summary>
      /// Returns null for an absolute number that no page has been given.
      /// </summary>
      public string GetPageNumberString(int pageNr)
      {
        return pageNumberStrings[pageNr] as string;
      }

      public int PageNumber
      {
        get
        {
          return pageNumber;
        }
      }

  #endregion

      /// <summary>
      /// Formatted afresh on each read with the current sequence's settings, so the result changes
      /// when currentSequence is swapped.
      /// </summary>
      public string PageNumberString
      {
        get
        {
          NumberFormatter c = new NumberFormatter(currentSequence, config);
          return c.GetString(pageNumber);
        }
      }

      public int AbsolutePageNumber
      {
        get
        {
          return absolutePageNumber;
        }
      }

  #endregion

      #region Document interface Members

      public ProgressTracker Progress
      {
        get
        {
          return ownerDocument.Tracker;
        }
      }

      public DocumentContext Document
      {
        get
        {
          return ownerDocument;
        }
      }

      public Source Source
      {
        get
        {
          return source;
        }
      }

      public string Name
      {
        get
        {
          return name;
        }
        set
        {
          name = value;
        }
      }

      /// <summary>
      /// Returns the page list itself, not a copy.
      /// </summary>
      public IList Items
      {
        get
        {
          return pages;
        }
      }

      public IDictionary Properties
      {
        get
        {
          return properties;
        }
      }

  #region Additional members

      public Hashtable Attributes
      {
        get
        {
          return attributes;
        }
      }

      /// <summary>
      /// Entries are object[3] arrays holding attachment name, source and description.
      /// </summary>
      public ArrayList Children
      {
        get
        {
          return attachments;
        }
      }

      /// <summary>
      /// Null until BuildOutline finds a bookmark-tree.
      /// </summary>
      public Bookmark Context
      {
        get
        {
          return outline;
        }
      }

  #endregion

      #endregion
    }
  }
