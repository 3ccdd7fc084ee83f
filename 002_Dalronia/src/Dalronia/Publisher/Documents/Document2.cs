/*
 * Holds one document's pages, forms, styles, colours, annotations, optional content and resources,
 * and drives its processing. Append sends input through the ResourceManager inside a logged task.
 * ResolveAllFonts makes text spans that share a character map share one Font object. Layout and
 * Render run each page's step in collection order. The collections are built with this instance as
 * their owner, and Dispose releases pages, forms and resources once.
 */
using System;
using System.Collections.Generic;
using Dalronia.Collections;
using Dalronia.Publisher.Collections;
using Dalronia.Configuration;
using Dalronia.Fonts;
using Dalronia.Text;
namespace Dalronia.Publisher.Documents {
	using FormCollection = Dalronia.Publisher.Rendering.Collections.FormCollection;
	using StyleCollection = Dalronia.Publisher.Rendering.Collections.StyleCollection;




internal class Document2 : IDisposable
{
	private readonly ColorTable colors;
	private readonly PageCollection pages;
	internal int pendingCount;
	private readonly FormCollection forms;
	private readonly StyleCollection styles;
	internal int styleCount;
	private readonly AnnotationCollection annotations;
	private readonly ReferenceCountRegistry blocks;
	private readonly OptionalContentCollection optionalContent;
	internal NameTable cache;
	internal n2259.RenderOptions lastOutput;
	internal ResourceManager resources;
	internal DocumentSettings settings;
	private bool disposed;
	private readonly ResourceList metadata = new ResourceList();

	public Document2(PublishContext2 context, DocumentSettings documentSettings)
	{
		settings = documentSettings;
		pages = new PageCollection(this);
		forms = new FormCollection(this);
		colors = new ColorTable();
		styles = new StyleCollection(this);
		annotations = new AnnotationCollection(this);
		cache = new NameTable(100, true) { n2496 = true };
		blocks = new ReferenceCountRegistry(this);
		resources = new ResourceManager(this, context);
		optionalContent = new OptionalContentCollection(this, new Set<Dalronia.Drawing.OptionalContent.n2C9B>());
	}


	/// <summary>
	/// Returns a new style on each call, with both colour slots set to this document's black and
	/// both transforms set to identity.
	/// </summary>
	internal DefaultStyle CreateDefaultStyle() => new DefaultStyle()
	{
	n2291 = { color = colors.Black },
		n2295 = { color = colors.Black, n0541 = 1d, n2329 = 10d },
		n3C6B = Drawing.AffineTransform.Identity,
		n3C6C = Drawing.AffineTransform.Identity,
		n3C6D = Drawing.Graphics.n2383.n33CF(),
		n3C6E = Drawing.Graphics.n2383.n33CF()
	};

	public DocumentContext ActiveContext { get; set; }



	private void ResolveFonts(TextDrawing fragment)
	{
		FontCharMap font_id;
		Font font;
		Font cached;
		TextContent text = fragment.Text;
		foreach(TextSpan pos in text.n3C73)
		{
			font = pos.n140F.Font;
			font_id = font.CharMap;
			// TryGetValue fills a separate local on a hit; on a miss the span keeps its own
			// font, which becomes the shared one for that map.
			if(fontCache.TryGetValue(font_id, out cached))
				pos.n140F.Font = cached;
			else
				fontCache[font_id] = font;
		}
	}
	/// <summary>
	/// Walks the element tree depth first: nested groups recurse, and items that match none of the
	/// three kinds are skipped.
	/// </summary>
	private void ResolveFonts(ElementGroup group)
	{
		foreach(IDocumentElement item in group.Items)
		{
			if(item is ElementGroup)
				ResolveFonts((ElementGroup)item);
			else if(item is TextDrawing)
				ResolveFonts((TextDrawing)item);
			else if(item is ContentElement)
				ResolveFonts((item as ContentElement).n2270.n2314);
		}
	}
	private void ResolveFonts(Form2 form)
	{
		foreach(FormEntry item in form.n226D)
			ResolveFonts((item.n2E18));
	}

	/// <summary>
	/// fontCache lives on the instance, so fonts recorded while walking pages are reused for forms
	/// and for any later call.
	/// </summary>
	public void ResolveAllFonts()
	{
		// The cast selects the Form2 overload, which walks the page's entries.
		foreach(Page2 page in Pages)
			ResolveFonts((Form2)page);
		foreach(Form2 form in Forms)
			ResolveFonts(form);
	}

	public void Layout()
	{
		foreach(Page2 page in Pages) page.n2433();
	}

	/// <summary>
	/// Keyed by character map; the first Font recorded for a map is kept and replaces the fonts of
	/// every later span with that map.
	/// </summary>
	Dictionary<FontCharMap, Font> fontCache = new Dictionary<FontCharMap, Font>();

	public void Render()
	{
		foreach(Page2 page in Pages) page.n3C75();
	}

	/// <summary>
	/// Weights the task at 1. On failure the task is marked failed and the exception is rethrown
	/// unchanged, so EndTask runs only on success.
	/// </summary>
	public n2259.RenderOptions Append(Dalronia.IO.InputFile xmlStream, Log log, RenderOptions appearanceProvider)
	{
		int login = log.BeginTask("Formatting", 1d);
		n2259.RenderOptions result;
		try
		{
			FormattingContext state = new FormattingContext(appearanceProvider, this, log);
			result = resources.Append(xmlStream, state, log, appearanceProvider);
		}
		catch(Exception ex)
		{
			log.FailTask(ex, login);
			throw;
		}
		log.EndTask(login);
		return result;
	}

	/// <summary>
	/// Like the other overload, but the format name goes into both the task label and the
	/// ResourceManager call, and the caller picks the progress weight.
	/// </summary>
	public n2259.RenderOptions Append(
		Dalronia.IO.InputFile xmlStream,
		String format,
		Log log,
		double percentage,
		RenderOptions appearanceProvider)
	{
		FormattingContext state = new FormattingContext(appearanceProvider, this, log);
		n2259.RenderOptions result;
		int login = log.BeginTask("Formatting " + format, percentage);
		try
		{
			result = resources.Append(xmlStream, format, state, log, appearanceProvider);
		}
		catch(Exception ex)
		{
			log.FailTask(ex, login);
			throw;
		}
		log.EndTask(login);
		return result;
	}

	public ReferenceCountRegistry Blocks { get { return blocks; } }
	public ColorTable Colors { get { return colors; } }
	public PageCollection Pages { get { return pages; } }
	public FormCollection Forms { get { return forms; } }
	public StyleCollection Styles { get { return styles; } }

	public DocumentSettings Settings { get { return settings; } }

	/// <summary>
	/// The disposed flag makes repeat calls do nothing; pages are released before forms, and
	/// resources last.
	/// </summary>
	public void Dispose()
	{
		if(disposed) return;
		disposed = true;
		foreach(Page2 item in Pages)
			item.Dispose();
		foreach(Form2 item in Forms)
			item.Dispose();
		resources.Dispose();
	}

	public AnnotationCollection Annotations { get { return annotations; } }

	public ResourceManager Resources { get { return resources; } }
	public ResourceList Metadata => metadata;

	public OptionalContentCollection OptionalContent { get { return optionalContent; } }

}
}
