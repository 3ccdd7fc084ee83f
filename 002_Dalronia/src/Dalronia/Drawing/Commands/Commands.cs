/*
 * Wraps metafile drawing records as command objects that apply state to a shared WmfParser when
 * Execute is called. Each command keeps the parser it was built with and reads the parser's
 * Canvas, UnitsPerInch, ToPoints and Font members only at execution time, so those must be ready
 * by then. The colour commands turn an index into a colour through DrawingHelpers.CreateColor and
 * set either the fill or the stroke colour. The text command decodes a byte face name when it is
 * constructed and replaces the parser's current font when it runs.
 */
using System;
namespace Dalronia.Drawing.Commands
{
	public class Selectable
	{
		/// <summary>
		/// Does nothing by default, so a command type that does not override it is a no-op when
		/// run.
		/// </summary>
		public virtual void Execute()
		{
		}
	}
}
namespace Dalronia.Drawing.Commands
{
	public class SelectCommand : Selectable
	{
		private WmfParser parser;
		public int Channel;
		public int Index;
		public int Flags;
		public SelectCommand(int channel, int index, int flags, WmfParser parser)
		{
			this.Channel = channel;
			this.Index = index;
			this.Flags = flags;
			this.parser = parser;
		}
		public override void Execute()
		{
			// Index becomes the canvas fill colour; a null parser makes this throw when the
			// command runs.
			parser.Canvas.SetFillColor(Dalronia.Drawing.Metafiles.Utils.DrawingHelpers.CreateColor(Index));
		}
	}
	public class PositionCommand : Selectable
	{
		public int Channel;
		public int Index;
		public int FontSize;
		private WmfParser parser;
		/// <summary>
		/// fontSize comes before index in the parameter list, so a caller that passes them the
		/// other way round swaps pen width and colour.
		/// </summary>
		public PositionCommand(int channel, int fontSize, int index, WmfParser parser)
		{
			this.Channel = channel;
			this.Index = index;
			this.FontSize = fontSize;
			this.parser = parser;
		}
		public override void Execute()
		{
			// The pen width is converted from metafile units to points before the colour
			// becomes the stroke colour.
			parser.Canvas.SetLineWidth(Dalronia.Drawing.Metafiles.Utils.DrawingHelpers.ToPoints(FontSize, parser.UnitsPerInch));
			parser.Canvas.SetStrokeColor(Dalronia.Drawing.Metafiles.Utils.DrawingHelpers.CreateColor(Index));
		}
	}
	public class DrawTextCommand : Selectable
	{
		private int height;
		private int width;
		private int escapement;
		private int orientation;
		private int weight;
		private bool italic;
		private bool underline;
		private bool strikeOut;
		private int charSet;
		private int outPrecision;
		private int clipPrecision;
		private int quality;
		private int pitchAndFamily;
		private string faceName;
		private WmfParser parser;
		public DrawTextCommand(int height, int width, int escapement, int orientation, int weight, bool italic, bool underline, bool strikeOut, int charSet, int outPrecision, int clipPrecision, int quality, int pitchAndFamily, byte[] faceName, WmfParser parser)
		{
			this.height = height;
			this.width = width;
			this.escapement = escapement;
			this.orientation = orientation;
			this.weight = weight;
			this.italic = italic;
			this.underline = underline;
			this.strikeOut = strikeOut;
			this.charSet = charSet;
			this.outPrecision = outPrecision;
			this.clipPrecision = clipPrecision;
			this.quality = quality;
			this.pitchAndFamily = pitchAndFamily;
			// Each byte maps to the char with the same numeric value through Convert.ToChar, so no
			// text encoding is applied.
			char[] array = Array.ConvertAll<byte, char>(faceName, new Converter<byte, char>(ByteToChar));
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			for (int i = 0; i < array.Length; i++)
			{
				// The name ends at the first NUL: the bytes 'A', 'r', NUL, 'x' give "Ar". With no
				// NUL the whole array is used, and an empty array gives an empty name.
				if (array[i] == '\0')
				{
					break;
				}
				stringBuilder.Append(array[i]);
			}
			this.faceName = stringBuilder.ToString();
			this.parser = parser;
		}
		private char ByteToChar(byte value)
		{
			return Convert.ToChar(value);
		}
		public override void Execute()
		{
			new Dalronia.Fonts.FontStack(this.faceName);
			// Underline, strike-out, escapement and charset are not passed on.
			Dalronia.Fonts.FontSpec font = new Dalronia.Fonts.FontSpec(new Dalronia.Fonts.FontStack(this.faceName), this.weight, this.italic ? Dalronia.Fonts.FontStyle.Italic : Dalronia.Fonts.FontStyle.Normal, this.parser.ToPoints(this.width), Dalronia.Fonts.FontWidth.Normal, Dalronia.Fonts.FontQuality.Normal, false);
			// The text size is ToPoints of the height minus 40 units, so a height of 240 passes
			// 200 to ToPoints. The converted width goes into the FontSpec, and the new TextFormat
			// replaces whatever font the parser held.
			this.parser.Font = new Dalronia.Text.TextFormat(font, this.parser.ToPoints(this.height - 40));
		}
	}
}
