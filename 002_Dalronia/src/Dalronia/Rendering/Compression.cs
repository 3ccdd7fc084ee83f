/*
 * Holds small enums and one interface across the rendering and zip namespaces: a quality level, a
 * compression level, an accumulator contract, zip method codes and header flag bits.
 */
using System;

namespace Dalronia.Rendering
{
	internal enum RenderQuality
	{
		Default = 0,
		Low = 1,
		Medium = 2,
		High = 3
	}
}

namespace Dalronia.Zip.Compression
{
	internal enum CompressionLevel
	{
		Default = 0,
		Fastest = 1,
		Best = 2
	}
}

namespace Dalronia.Zip.Checksums
{
	internal interface ICompressor
	{
		long Value { get; }

		void Reset();

		void Update(int value);

		void Update(byte[] buffer);

		void Update(byte[] buffer, int offset, int count);
	}
}

namespace Dalronia.Zip.Archive
{
	internal enum CompressionOption
	{
		Stored = 0,
		NoCompression = 8,
		Deflate64 = 9,
		Implode = 11,
		Aes = 99
	}

	/// <summary>
	/// Method (6) spans bits 2 and 4, a two-bit field rather than one flag, so test it with a mask.
	/// </summary>
	[Flags]
	internal enum ZipFlags
	{
		Encrypted = 1,
		Method = 6,
		Descriptor = 8,
		EnhancedDeflate = 16,
		Patched = 32,
		StrongEncryption = 64,
		EnhancedCompression = 4096,
		HeaderMasked = 8192
	}
}
