/*
 * Walks an AltDocument's resource tables, pages, placed documents and settings-derived lists,
 * calling a virtual hook for each item found. Subclasses implement WriteContent and override the
 * empty hooks to emit output; the base class only does the traversal and the grouping.
 * VisitResources fixes the order: resource tables, then pages, then patterns, then bookmarks,
 * attachments and metadata. Recorded content reaches this class through double dispatch, since
 * each IAltGraphicsSink's Process calls back the Visit method for its own type.
 */
namespace Dalronia.Drawing.Document.AltXml
{
	using System;
	using System.IO;
	using System.Security;
	using System.Collections;
	using System.Drawing.Imaging;

	using Dalronia.Drawing.Colors;
	using Dalronia.Drawing.Fonts;
	using Dalronia.Drawing.Document.AltXml.Resources;

	using Dalronia.Drawing.Document.AltXml.Graphics;

	internal abstract class ResourceVisitor
	{  
		protected AltDocument context;

		public ResourceVisitor(AltDocument context)
		{
			this.context = context;
		}

		public abstract void WriteContent(Stream stream);

		/// <summary>
		/// Resources come first, then pages, so an override of a later step can rely on every
		/// earlier hook having run.
		/// </summary>
		protected virtual void VisitResources()
		{  
			VisitColorResources();
			VisitPages();
			VisitPatterns();


			// An outline with no items is skipped, so VisitItems is only called with a non-empty
			// outline.
			Bookmark outline = context.Settings.BuildBookmarks(context);
			if (outline.Items.Count > 0)
				VisitItems(outline);


			IList globalLinks = context.Settings.MergeAttachments(context);
			if ((globalLinks != null) && (globalLinks.Count > 0))
				VisitList(globalLinks);


			IDictionary forms = context.Settings.MergeMetadata(context);			
			if (forms != null)
				VisitDictionary(forms);
		}

		protected virtual void VisitPatterns()
		{  
			foreach (IDocumentNode node in context.PlacedDocs)
			{
				foreach (NamedAnchor anchor in node.Properties.Values)
				{
					PageLocation[] locations = 
						context.Settings.MergeAnchors(anchor);

					if (locations.Length > 0)
						VisitPatternParts(locations);
				}
			}
		}

		protected virtual void VisitPatternParts(PageLocation[] arr)
		{   
		}

		protected virtual void VisitItems(Bookmark outline)
		{  
		}

		protected virtual void VisitList(IList globalLinks)
		{  
		}

		protected virtual void VisitDictionary(IDictionary forms)
		{
		}

		/// <summary>
		/// Each table is visited only when it has entries, so a subclass sees no hook call at all
		/// for a resource kind the document does not use.
		/// </summary>
		protected virtual void VisitColorResources()
		{   
			// Fonts
			if (context.resources.resourceKeyEntries.Count > 0)
				VisitFonts();

			// Images
			if (context.resources.imageEntries.Count > 0)
				VisitImages();

			// Color spaces
			if (context.resources.colorSpaceEntries.Count > 0)
				VisitColorSpaces();

			// XObjects
			if (context.resources.levelEntries.Count > 0)
				VisitXObjects();

			// Graphics states
			if (context.resources.pictureEntries.Count > 0)
				VisitGraphicsStates();

			// Optional content groups
			if (context.resources.documentObjectEntries.Count > 0)
				VisitGroupIndex(new Hashtable());
		}

		protected virtual void VisitFonts()
		{  
			foreach (DictionaryEntry pair in context.resources.resourceKeyEntries)
				VisitFont((IFont)(pair.Key),
					(ResourceKeyEntry)(pair.Value));
		}

		protected virtual void VisitFont(IFont font, ResourceKeyEntry objfont)
		{
		}

		protected virtual void VisitImages()
		{  
			foreach (DictionaryEntry pair in context.resources.imageEntries)
				VisitImage((System.Drawing.Image)(pair.Key),
					(ImageEntry)(pair.Value));
		}

		protected virtual void VisitImage(System.Drawing.Image im, ImageEntry im1)
		{
		}

		protected virtual void VisitColorSpaces()
		{  
			IDictionary resultICC = new Hashtable();

			foreach (DictionaryEntry pair in context.resources.colorSpaceEntries)
			{
				string name = ((IColor)pair.Key).ColorSpace.Name;
				// Colors whose space name matches none of the cases, or whose name is null, get no
				// hook call.
				if (name != null)
					switch (name)
					{
						case "GradientCS":
							VisitGradientColorSpace((GradientFill)pair.Key, (ColorSpaceEntry)pair.Value);
							break;
						case "PatternCS":
							VisitPatternColorSpace((PatternColor)pair.Key, (ColorSpaceEntry)pair.Value);
							break;
						case "ICCBased":
							VisitIccColorSpace((IccColor)pair.Key, (ColorSpaceEntry)pair.Value, resultICC);
							break;
						case "Spot":
							VisitSpotColorSpace((SeparationColor)pair.Key, (ColorSpaceEntry)pair.Value);
							break;
					}
			}


			// The ICC hook may add entries to resultICC; the table hook then runs once for the
			// whole collection. The base ICC hook adds nothing.
			if (resultICC.Count > 0)
				VisitColorSpaceTable(resultICC);
		}

		// Colorspace Table

		protected virtual void VisitGradientColorSpace(GradientFill key, ColorSpaceEntry value)
		{
		}
		protected virtual void VisitPatternColorSpace(PatternColor key, ColorSpaceEntry value)
		{
		}
		protected virtual void VisitIccColorSpace(IccColor colorSpace, ColorSpaceEntry result, IDictionary resultICC)
		{
		}
		protected virtual void VisitSpotColorSpace(SeparationColor colorSpace, ColorSpaceEntry result)
		{
		}
		protected virtual void VisitColorSpaceTable(IDictionary resultICC)
		{
		}

		protected virtual void VisitXObjects()
		{
			// Referenced entries are copied first and level entries second, so on a shared key the
			// value from levelEntries wins.
			OrderedTable dict = new OrderedTable();

			foreach (DictionaryEntry pair in context.resources.referenced) 
				dict[pair.Key] = pair.Value;


			foreach (DictionaryEntry d in context.resources.levelEntries) 
				dict[d.Key] = d.Value;


			foreach (DictionaryEntry d1 in dict)
			{  
				if (d1.Key is AltLayer)
				{  
					// The value is passed through "as", so a value that is not an ImageEntry
					// reaches the hook as null.
					VisitXObjectEntry((AltLayer)(d1.Key),
						d1.Value as ImageEntry);
				}
				else
				{  
					VisitObjectEntry((AltGraphicsRecorder)(d1.Key),
						d1.Value as ImageEntry);
				}
			}
		}

		protected virtual void VisitXObjectEntry(AltLayer key, ImageEntry result)
		{  
			// A layer's recorded entries are visited the same way as a page's.
			VisitEntries(key.LevelValues);
		}

		protected virtual void VisitObjectEntry(AltGraphicsRecorder key, ImageEntry result)
		{   
		}

		protected virtual void VisitGraphicsStates()
		{  
			foreach (DictionaryEntry pair in context.resources.pictureEntries)
				VisitGraphicsState((Dalronia.Drawing.Images.ImagePlacement)(pair.Key), 
					(PictureEntry)(pair.Value));
		}


		protected virtual void VisitGraphicsState(Dalronia.Drawing.Images.ImagePlacement key,  PictureEntry result)
		{
		}


		/// <summary>
		/// Inverts the group-to-set relation into the dictionary passed in, one list of groups per
		/// set. For example, group A in sets S1 and S2 and group B in S1 give S1 mapped to [A, B]
		/// and S2 to [A]. VisitColorResources passes a fresh table, so the map is visible only to
		/// overrides.
		/// </summary>
		protected virtual void VisitGroupIndex(IDictionary resourceClear)
		{  
			foreach (DictionaryEntry pair in context.resources.documentObjectEntries)
			{   
				Dalronia.Drawing.Document.Content.OptionalContentGroup rExtGState = (Dalronia.Drawing.Document.Content.OptionalContentGroup)pair.Key;

				if (rExtGState.Groups != null)
					foreach (Dalronia.Drawing.Document.Content.OptionalContentGroupSet g1 in rExtGState.Groups)
					{  
						ArrayList extgss = resourceClear[g1] as ArrayList;
						// The first group seen for a set creates that set's list.
						if (extgss == null)
							resourceClear[g1] = extgss = new ArrayList();
						extgss.Add(rExtGState);
					}


				VisitGroup(rExtGState, (DocumentObjectEntry)(pair.Value));
			}
		}

		protected virtual void VisitGroup(Dalronia.Drawing.Document.Content.OptionalContentGroup key,
			DocumentObjectEntry result)
		{
		}


		protected virtual void VisitPages()
		{   
			foreach (AltPage page in context.Pages)
				VisitPage(page);
		}

		/// <summary>
		/// The page's own graphics entries are visited before its sorted destinations.
		/// </summary>
		protected virtual void VisitPage(AltPage page)
		{
			VisitEntries(page.LevelValues);

			ArrayList pageItems = page.CollectDestinations();

			// Sorts the list CollectDestinations returns in place, so the items must be comparable with each
			// other.
			pageItems.Sort();

			if(pageItems.Count > 0)
				VisitPageItems(page, pageItems);
		}

		protected virtual void VisitPageItems(AltPage page, 
			IList pageItems)
		{
		}

		protected virtual void VisitEntries(IList entries)
		{
			foreach (AltGraphicsRecorder entry in entries)
				VisitEntry(entry);
		}
    
		protected virtual void VisitEntry(AltGraphicsRecorder entry)
		{
			// A group with no flags is unwrapped and its items processed directly. Otherwise the
			// group goes through VisitGroupItems, which a subclass can override to handle the
			// group as a whole.
			if (entry.currentGroup.flags == 0)
			{
				foreach (IAltGraphicsSink item in entry.currentGroup.items)
					item.Process(this);
			}
			else
				VisitGroupItems(entry.currentGroup);
		}

		/// <summary>
		/// Dispatches each item through its Process, which may call back into this method for
		/// nested groups.
		/// </summary>
		protected internal virtual void VisitGroupItems(ShapeGroup group)
		{  
			foreach (IAltGraphicsSink item in group.items)
				item.Process(this);
		}

		protected internal virtual void VisitPath(PathShape path)
		{  
		}

		protected internal virtual void VisitShape(TextShape path)
		{
		}

		protected internal virtual void VisitImageElement(ImageElement image)
		{
		}
	}
}
