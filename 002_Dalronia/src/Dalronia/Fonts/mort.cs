/*
 * Two tables are kept as opaque bytes. Each constructor reads stream.Length bytes from the current
 * position into a RawData, and Save hands that to RawData.Save, ignoring the stamp; both report
 * Version 0.
 */
using System;
using System.IO;

namespace Dalronia.Fonts
{
	internal class GlyphDataTable : IFontWriter
	{

		RawData blob;

		public GlyphDataTable(Stream stream)
		{
			// The length is cast to int, so the whole stream must fit in one array.
			int nLength = (int)stream.Length;
			byte[] aBytes = new byte[nLength];
			stream.Read(aBytes, 0, nLength);
			blob = new RawData(aBytes);
		}

		[CffMember]
		public RawData Blob
		{
			get
			{
				return blob;
			}
		}

		public void Save(Stream stream, IFontStamp stamp)
		{
			blob.Save(stream);
		}

		public double Version
		{
			get
			{
				return 0;
			}
		}
	}

	internal class ProgramTable : IFontWriter
	{

		RawData program;

		public ProgramTable(Stream stream)
		{
			int nLength = (int)stream.Length;
			byte[] aBytes = new byte[nLength];
			stream.Read(aBytes, 0, nLength);
			program = new RawData(aBytes);
		}

		[CffMember]
		public RawData Program
		{ get { return program; } }

		public void Save(Stream stream, IFontStamp stamp)
		{
			program.Save(stream);
		}

		public double Version
		{
			get
			{
				return 0;
			}
		}

	}

}
