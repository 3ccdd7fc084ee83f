/*
 * Builds the drawing content of a tiled pattern or nested page, keeping one PdfContentWriter per
 * outline level (made by CreateLevel) that shares the given PostScriptResourceWriter.
 * GetContentStream joins every level's finished stream into one readable stream. When another
 * PatternContent is placed inside this one, its level texts are cached once and each is handed to
 * WriteExecForm on the matching level here, inside a save/restore pair.
 */
using ImageContext = Dalronia.Drawing.Document.Page2;
using GraphicsWriterBase = Dalronia.Drawing.Document.ContentWriter;
using PageLevel = Dalronia.Drawing.Document.OutlineLevel;
namespace Dalronia.Drawing.Document.PostScript
{
using Rectangle2 = Dalronia.Core.Rectangle2;
	using System.IO;
	using System.Collections;
	using System.Windows.Forms;
	using Dalronia.Core;
	using Dalronia.Fonts;
	using Dalronia.Drawing;
	using Dalronia.Drawing.Fonts;
	using Dalronia.Drawing.Colors;
	using Dalronia.Drawing.Document;
	using Dalronia.Drawing.Document.PDF;

	#region PatternContent
	internal class PatternContent : ImageContext
	{
		protected internal PostScriptResourceWriter resources;
		protected SortedList sortedEntries;

		#region PatternContent
		public PatternContent(PostScriptDocument document, Rectangle2 bounds, PostScriptResourceWriter writer) : base(document, bounds)
		{
			this.resources = writer;
			// Sets the default drawing target to the writer for a fresh outline level, created
			// through CreateLevel below.
			Writer = this[new PageLevel()];
		}
		#endregion

		#region GetContentStream
		public Stream GetContentStream()
		{
			Stream stream;

			// With several levels, each one is bracketed by q and Q (graphics state save and
			// restore), so state set in one level does not carry into the next.
			if (levels.Count > 1)
			{
				stream = new MemoryStream();

				byte[] buffer = new byte[2048];
				int l;
				Stream stream1;
				foreach (PdfContentWriter instr in levels.Values)
				{
					stream.WriteByte((byte)'q');
					stream.WriteByte((byte)'\n');

					stream1 = instr.FinishStream();

					while ((l = stream1.Read(buffer, 0, buffer.Length)) != 0)
						stream.Write(buffer, 0, l);


					stream.WriteByte((byte)'Q');
					stream.WriteByte((byte)'\n');
				}
			}
			else if (levels.Count == 1) 
				stream = ((PdfContentWriter)levels.GetValueList()[0]).FinishStream();
			else stream = new MemoryStream();

			// Rewinds the stream so callers such as WritePattern get all of it from the start.
			stream.Position = 0;
			return stream;
		}
		#endregion

		#region PrepareEntries
		public void PrepareEntries()
		{
			// Built only on the first call. Levels added or written after that are not seen by
			// later callers of Entries.
			if (sortedEntries == null)
			{
				sortedEntries = new SortedList();
				foreach (PdfContentWriter instr in levels.Values)
					sortedEntries[instr.Level] = instr.GetStreamText();
			}
		}
		#endregion

		public SortedList Entries
		{
			get { return sortedEntries; }
		}

		#region CreateEntry
		protected override GraphicsWriterBase CreateLevel(PageLevel level)
		{
			return new PdfContentWriter(this, level, resources);
		}
		#endregion

		#region MergeInto
		public override void AddPosition(ImageContext source, Rectangle2 position, PageLevel level)
		{
			base.AddPosition(source, position, level);
			PatternContent pattern = source as PatternContent;
			if (pattern != null)
			{
				pattern.PrepareEntries();
				foreach (DictionaryEntry de in pattern.Entries)
				{
					string name = de.Value as string;
					// Maps the source's level into this content relative to the target level, then
					// draws with that level's writer.
					PdfContentWriter info = (PdfContentWriter)this[ResolveLevel(this[(PageLevel)de.Key], level)];
					info.Begin();
					info.SaveState();
					info.WriteExecForm(name);
					info.RestoreState();
					info.End();
				}
			}
		}
		#endregion
	}
	#endregion
}
