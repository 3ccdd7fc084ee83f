/*
 * Holds byte arrays named after image and metafile formats as static readonly fields, two each for
 * GIF, TIFF and WMF and one for each other format; the arrays run from two to six bytes, so
 * MaxSignatureLength of eight is at least as long as every array here.
 */
namespace Dalronia.Drawing.Graphics 
{
	internal static class FileSignatures
	{
		public static readonly int MaxSignatureLength = 8;

		public static readonly byte[] BmpSignature = { 66, 77 };

		public static readonly byte[] PngSignature = { 137, 80, 78, 71, 13, 10};
		
		public static readonly byte[] Gif87Signature = { 71, 73, 70, 56, 55, 97 };
		public static readonly byte[] Gif89Signature = { 71, 73, 70, 56, 57, 97 };
		
		public static readonly byte[] TiffLittleEndianSignature = { 73, 73, 42 };
		public static readonly byte[] TiffBigEndianSignature = { 77, 77, 0, 42 };
		
		public static readonly byte[] JpegSignature = { 255, 216, 255 };

		public static readonly byte[] EmfSignature = { 1, 0, 0, 0 };
		public static readonly byte[] WmfPlaceableSignature = { 215, 205, 198, 154 };
		public static readonly byte[] WmfHeaderSignature = { 1, 0, 9, 0, 0, 3 };
		public static readonly byte[] EpsSignature = { 197, 208, 211, 198 };
	}
}
