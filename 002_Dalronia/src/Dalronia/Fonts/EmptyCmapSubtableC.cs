/*
 * This is a placeholder for a trimmed-array cmap subtable. Load only maps code 0 to glyph 0, code
 * lookup is reported as unsupported, and Save loads and then throws NotSupportedException.
 */
using System;
using System.IO;

namespace Dalronia.Fonts
{
	internal class EmptyCmapSubtableC: CmapSubtable
	{
		public EmptyCmapSubtableC( Stream stream, int platformId, int encodingId, int Offset ) : base(stream, platformId, encodingId, Offset) {}

		public override void Load()
		{
			if (isLoaded)
				return;
			Add(0, 0);
			isLoaded = true;
		}

		public override CmapFormat Format
		{
			get { return CmapFormat.TrimmedArray; }
		}

		public override void Save(Stream output)
		{
			Load();		
			throw new NotSupportedException();
		}

		public override bool SupportsCodeLookup
		{
			get { return false; }
		}
	}
}
