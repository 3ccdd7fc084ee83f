using System;

namespace Dalronia.Fonts
{
	/// <summary>
	/// A font's embedding licence: the fsType flags of its OS/2 table (or the FSType entry of a
	/// CFF font). 0x0002 forbids embedding, 0x0200 allows only bitmaps to be embedded, 0x0100
	/// forbids subsetting; 0 is an installable font that may be embedded and subset.
	/// </summary>
	public sealed class FontEmbeddingPermissions : IComparable<FontEmbeddingPermissions>
	{
		private const short RestrictedLicense = 0x0002;
		private const short NoSubsettingFlag = 0x0100;
		private const short BitmapEmbeddingOnly = 0x0200;

		private readonly short flags;

		public FontEmbeddingPermissions()
			: this((short)0)
		{
		}

		public FontEmbeddingPermissions(short flags)
		{
			this.flags = flags;
		}

		public FontEmbeddingPermissions(bool embeddingAllowed, bool subsettingAllowed)
			: this((short)((embeddingAllowed ? 0 : RestrictedLicense) | (subsettingAllowed ? 0 : NoSubsettingFlag)))
		{
		}

		/// <summary>The fsType value, as written back to an OS/2 table.</summary>
		public short EmbeddingFlags
		{
			get { return flags; }
		}

		/// <summary>True unless the licence is restricted or allows bitmaps only.</summary>
		public bool EmbeddingAllowed
		{
			get { return (flags & (RestrictedLicense | BitmapEmbeddingOnly)) == 0; }
		}

		public bool NoSubsetting
		{
			get { return (flags & NoSubsettingFlag) != 0; }
		}

		public int CompareTo(FontEmbeddingPermissions other)
		{
			return other == null ? 1 : flags.CompareTo(other.flags);
		}
	}
}
