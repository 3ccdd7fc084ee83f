/*
 * Converts one System.Drawing bitmap into another in horizontal bands of rows, so managed memory
 * holds only one band of data at a time. InitializeBuffers runs first on every public call: it
 * maps both bitmaps' formats onto PixelFormatBase objects, picks the band height and grows the
 * four reusable buffers. For each band, Process locks the source rows and copies the raw words
 * into m_Source. It then decodes them into m_SourcePixel, hands both pixel arrays to the
 * transform, encodes m_TargetPixel into m_Target and copies that into the locked output rows. Copy
 * moves raw words straight across when both formats match, and otherwise runs Process with a
 * format-converting stage.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using System.Runtime.InteropServices;
using Dalronia.Drawing.Pixels;


namespace BitmapConversion {
    internal class BitmapConverter {
        private const int blockHeight = 4096;
        private const int blockWidth = 4096;

        /// <summary>
        /// Looked up once, by name only, among Marshal's non-public static methods; GetMethod
        /// returns null when no such method exists, and the wrappers below invoke whatever was
        /// found.
        /// </summary>
        private static readonly MethodInfo m_InvokeCopyToManagedFromPtrToPixelArray =
            typeof(Marshal).GetMethod("CopyToManaged",
                BindingFlags.Static | BindingFlags.NonPublic);

        private static readonly MethodInfo m_InvokeCopyToManagedFromPixelArrayToPtr =
            typeof(Marshal).GetMethod("CopyToNative",
                BindingFlags.Static | BindingFlags.NonPublic);

        /// <summary>
        /// Raw 32-bit words of the current source band as copied from locked bitmap memory; kept
        /// between calls and reallocated only when a band needs more room.
        /// </summary>
        private uint[] m_Source;
        /// <summary>
        /// Decoded source pixels, one Pixel per image pixel of a band, row after row; every slot is
        /// pre-filled because ReadPixel writes into an existing Pixel instance.
        /// </summary>
        private Pixel[] m_SourcePixel;
        private PixelFormatBase m_SourcePixelFormat;

        /// <summary>
        /// Output-side counterparts: m_TargetPixel is what the transform receives as its target,
        /// and m_Target holds the encoded words copied into the output bitmap.
        /// </summary>
        private uint[] m_Target;
        private Pixel[] m_TargetPixel;
        private PixelFormatBase m_TargetPixelFormat;

        /// <summary>
        /// Rows per band, computed by InitializeBuffers from both images; never below 1.
        /// </summary>
        private int m_BlockHeight;


        /// <summary>
        /// Invoke is given a null target because the method is static, and the arguments are boxed
        /// into an object array; call sites pass aDataLength as a count of uint words.
        /// </summary>
        private static void CopyToManagedFromPtrToPixelArray(IntPtr aSrc, object aDest, int aStartIndex, int aDataLength) {
            m_InvokeCopyToManagedFromPtrToPixelArray.Invoke(null, new object[] { aSrc, aDest, aStartIndex, aDataLength } );
        }

        private static void CopyToManagedFromPixelArrayToPtr(object aSrc, int aStartIndex, IntPtr pDest, int aDataLength) {
            m_InvokeCopyToManagedFromPixelArrayToPtr.Invoke(null, new object[] { aSrc, aStartIndex, pDest, aDataLength });
        }

        /// <summary>
        /// Width and height come from the source image, and each band reuses the same rectangle on
        /// the output, so the output must be at least as large as the source or LockBits on that
        /// rectangle fails.
        /// </summary>
        public void Process(Bitmap aSourceImage, Bitmap aOutputImage, IPixelProcessor aTransform) {
            InitializeBuffers(aSourceImage, aOutputImage);

            // A 1×1 lock is taken only to read each bitmap's Stride, which is then reused for
            // every band.
            Rectangle bounds = new Rectangle(0, 0, 1, 1);
            BitmapData bmData = aSourceImage.LockBits(bounds, System.Drawing.Imaging.ImageLockMode.ReadOnly, aSourceImage.PixelFormat);
            int sourceStride = bmData.Stride;
            aSourceImage.UnlockBits(bmData);

            BitmapData bmDataOut = aOutputImage.LockBits(bounds, System.Drawing.Imaging.ImageLockMode.ReadOnly, aOutputImage.PixelFormat);
            int outputStride = bmDataOut.Stride;
            aOutputImage.UnlockBits(bmDataOut);

            int height = aSourceImage.Height;
            int width = aSourceImage.Width;
            int lenToBlock = m_BlockHeight;
            // Full bands plus one extra pass for the remainder; e.g. height 10 with 4-row bands
            // gives 2 full bands and a third pass of 2 rows.
            int numOfblock = height / m_BlockHeight;
            // Stride is in bytes, so dividing by 4 gives uint words per row: a 1000-pixel 32bpp
            // row with stride 4000 is 1000 words, and a 4-row band is 4000 words.
            int sourceBlockLen = sourceStride / 4;
            int targetBlockLen = outputStride / 4;
            int sourceLenToProcess = 0;
            int targetLenToProcess = 0;
            int pixelsToProcess = 0;

            for (int i = 0; i < numOfblock + 1; i++) {
                // Lengths are recomputed only on the first and last pass, since every full band in
                // between shares the first one's sizes.
                if (i == numOfblock || i == 0) {
                    // When the height is an exact multiple of the band height the last pass would
                    // have no rows, so the method returns; height 8 with 4-row bands returns at i
                    // = 2.
                    if (i * m_BlockHeight == height) return;
                    lenToBlock = Math.Min(m_BlockHeight, height - i * m_BlockHeight);
                    pixelsToProcess = width * lenToBlock;
                    sourceLenToProcess = sourceBlockLen * lenToBlock;
                    targetLenToProcess = targetBlockLen * lenToBlock;
                }

                Rectangle blockBounds = new Rectangle(0, i * m_BlockHeight, width, lenToBlock);
                bmData = aSourceImage.LockBits(blockBounds, System.Drawing.Imaging.ImageLockMode.ReadOnly, aSourceImage.PixelFormat);
                IntPtr src = bmData.Scan0;
                CopyToManagedFromPtrToPixelArray(src, m_Source, 0, sourceLenToProcess);
                aSourceImage.UnlockBits(bmData);

                // Decodes the band's words into width × lenToBlock Pixel objects starting at index
                // 0.
                m_SourcePixelFormat.ReadScanlines(m_Source, 0, m_SourcePixel, 0, width, lenToBlock, sourceStride);

                // With a null transform no processing step runs before encoding.
                if (aTransform != null) {
                    aTransform.Process(m_SourcePixel, 0, m_SourcePixelFormat, m_TargetPixel, 0, m_TargetPixelFormat, pixelsToProcess);
                }

                // Encodes the target pixels back into raw words laid out with the output stride,
                // ready to be copied into the locked output band.
                m_TargetPixelFormat.WriteScanlines(m_Target, 0, m_TargetPixel, 0, width, lenToBlock, outputStride);

                bmDataOut = aOutputImage.LockBits(blockBounds, System.Drawing.Imaging.ImageLockMode.WriteOnly, aOutputImage.PixelFormat, bmData);

                src = bmDataOut.Scan0;
                CopyToManagedFromPixelArrayToPtr(m_Target, 0, src, targetLenToProcess);

                aOutputImage.UnlockBits(bmDataOut);
            }
        }

        /// <summary>
        /// Uses the same band layout as Process, but for identical formats it skips decoding and
        /// moves raw words through m_Source.
        /// </summary>
        public void Copy(Bitmap aSourceImage, Bitmap aOutputImage) {
            InitializeBuffers(aSourceImage, aOutputImage);

            // The comparison is between System.Drawing format values, so any pair of different
            // formats takes the converting path.
            if (aSourceImage.PixelFormat == aOutputImage.PixelFormat) {
                // Count of full bands; the loop adds one pass for a partial last band.
                int nextBlock = aSourceImage.Height / m_BlockHeight;

                for (int block = 0; block < nextBlock + 1; block++) {
                    // Stops before locking an empty rectangle when the height divides evenly into
                    // bands.
                    if (block * m_BlockHeight == aSourceImage.Height) break;
                    // Locks the rows of one band and copies them whole, stride included,
                    // starting from its Scan0.
                    Rectangle blockBounds = new Rectangle(0, (block * m_BlockHeight), aSourceImage.Width,
                        Math.Min(m_BlockHeight, aSourceImage.Height - block * m_BlockHeight));
                    BitmapData bmData = aSourceImage.LockBits(blockBounds, System.Drawing.Imaging.ImageLockMode.ReadOnly, aSourceImage.PixelFormat);
                    IntPtr src = bmData.Scan0;
                    // Word count for a full band; e.g. stride 4000 and 4 rows gives 4000 words.
                    int lenToProcess = bmData.Stride / 4 * m_BlockHeight;

                    // Only the final pass can be short: with height 10 and 4-row bands, block 2 is
                    // clipped to min(4000, 1000 × 2) = 2000 words.
                    if (block == nextBlock) {
                        lenToProcess =
                            Math.Min(lenToProcess, bmData.Stride / 4 * (aSourceImage.Height - block * m_BlockHeight));
                    }

                    CopyToManagedFromPtrToPixelArray(src, m_Source, 0, lenToProcess);
                    aSourceImage.UnlockBits(bmData);

                    BitmapData bmDataOut =
                        aOutputImage.LockBits(blockBounds, System.Drawing.Imaging.ImageLockMode.WriteOnly,
                            aOutputImage.PixelFormat, bmData);

                    src = bmDataOut.Scan0;
                    // Writes the words back unchanged into the output band, relying on both
                    // bitmaps sharing a pixel format.
                    CopyToManagedFromPixelArrayToPtr(m_Source, 0, src, lenToProcess);
                    aOutputImage.UnlockBits(bmDataOut);
                }
            } else {
                // Different formats go through Process with a stage that converts between them.
                Process(aSourceImage, aOutputImage, new Dalronia.Drawing.Pixels.Processing.FormatConvertStage());
            }
        }

        /// <summary>
        /// Must run before any band is touched, because it sets the formats and band height that
        /// every later step reads. Converting a System.Drawing PixelFormat to PixelFormatBase
        /// throws NotImplementedException for any format outside the eight that conversion maps.
        /// </summary>
        private void InitializeBuffers(Bitmap aSourceImage, Bitmap aOutputImage) {
            m_SourcePixelFormat = aSourceImage.PixelFormat;
            m_TargetPixelFormat = aOutputImage.PixelFormat;

            // Band height is the smallest of 16384 ÷ bytes per row and 4096 ÷ width over both
            // images, raised to at least 1. E.g. width 1000 at 32bpp gives min(16384 ÷ 4000, 4096
            // ÷ 1000) = 4 rows, while width 5000 gives 0, raised to 1. A zero width would divide
            // by zero here.
            m_BlockHeight = Math.Max(
                1,
                Math.Min(
                Math.Min(16 * 1024 / (int)Math.Ceiling(m_SourcePixelFormat.BitsPerPixel * aSourceImage.Width / 8.0), 4096 / aSourceImage.Width),
                Math.Min(16 * 1024 / (int)Math.Ceiling(m_TargetPixelFormat.BitsPerPixel * aOutputImage.Width / 8.0), 4096 / aOutputImage.Width)
            ));

            int sourceStride = (int)Math.Ceiling(m_SourcePixelFormat.BitsPerPixel * aSourceImage.Width / 8.0);
            // Buffers only grow: an existing array is kept when it already holds a band's worth of
            // words, stride × rows ÷ 4.
            if (m_Source == null || sourceStride * m_BlockHeight / 4 > m_Source.Length) {
                // Allocates twice the needed size, stride × rows ÷ 2 words; e.g. 4000 × 4 ÷ 2 =
                // 8000 words where a band needs 4000.
                m_Source = new uint[sourceStride * m_BlockHeight / 2];
            }
            // Pixel arrays need width × rows entries per band and are likewise allocated at double
            // that size, with every slot given its own Pixel.
            if (m_SourcePixel == null || aSourceImage.Width * m_BlockHeight > m_SourcePixel.Length) {
                int length = aSourceImage.Width * m_BlockHeight * 2;
                m_SourcePixel = new Pixel[length];
                for (int p = 0; p < length; p++) {
                    m_SourcePixel[p] = new Pixel();
                }
            }

            int targetStride = (int)Math.Ceiling(m_TargetPixelFormat.BitsPerPixel * aOutputImage.Width / 8.0);
            if (m_Target == null || targetStride * m_BlockHeight / 4 > m_Target.Length) {
                m_Target = new uint[targetStride * m_BlockHeight / 2];
            }
            if (m_TargetPixel == null || aOutputImage.Width * m_BlockHeight > m_TargetPixel.Length) {
                int length = aOutputImage.Width * m_BlockHeight * 2;
                m_TargetPixel = new Pixel[length];
                for (int p = 0; p < length; p++) {
                    m_TargetPixel[p] = new Pixel();
                }
            }
        }
    }
}
