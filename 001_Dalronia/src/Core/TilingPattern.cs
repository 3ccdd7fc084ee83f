/*
 * Exposes a tiling pattern's dictionary entries as typed properties, along with its content
 * stream. PaintType, TilingType, XStep and YStep read and change the existing entry objects in
 * place. Each entry must therefore already exist with the matching type, or the cast fails.
 */
namespace Dalronia.Core
{
	using System.IO;
	using Dalronia.n0001;
	
	internal class TilingPattern : n0E13
	{
		public TilingPattern(PdfDirectObject directObject) : base(directObject) { }

		public Pair PaintType
		{
			get
			{
				return (Pair)((PdfInteger)n0318["PaintType"]).Value;
			}
			set
			{
				((PdfInteger)n0318["PaintType"]).Value = (int)value;
			}
		}

		public Tier TilingType
		{
			get
			{
				return (Tier)((PdfInteger)n0318["TilingType"]).Value;
			}
			set
			{
				((PdfInteger)n0318["TilingType"]).Value = (int)value;
			}
		}
		private ArrayRectangle boundingBox;
		public Dalronia.n0001.Bounds BoundingBox
		{
			get => boundingBox ?? (boundingBox = new ArrayRectangle(n0318, "BBox", new double[] { 0, 0, 0, 0 }));
			// The setter copies the value into the cached rectangle through n0026 instead of
			// replacing it.
			set => BoundingBox.n0026(value);
		}

		public double XStep
		{
			get
			{
				return ((PdfReal)n0318["XStep"]).Value;
			}
			set
			{
				((PdfReal)n0318["XStep"]).Value = value;
			}
		}

		public double YStep
		{
			get
			{
				return ((PdfReal)n0318["YStep"]).Value;
			}
			set
			{
				((PdfReal)n0318["YStep"]).Value = value;
			}
		}

		private n3DBD resources;
		public override n3DBD Resources
		{
			get
			{
				// Built from the Resources entry on first access and then cached. If the entry is
				// not a dictionary, the cast throws.
				if (resources == null)
					resources = new n3DBD((PdfDictionary)n0318["Resources"], n0318, null);
				return resources;
			}
		}

		/// <summary>
		/// Both reading and replacing the content go through n0760, which is cast to PdfStream.
		/// </summary>
		private Stream GetContentStream() => ((PdfStream)n0760).n031E();
		public void SetContentStream(Stream stream) => ((PdfStream)n0760).n036B(stream);
	}
}
