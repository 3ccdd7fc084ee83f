/*
 * Wraps an image, read from a stream or a file path, that is decoded only when first needed. Every
 * size, format, image and save member calls EnsureLoaded, which reads the stream header to pick a
 * decoder. Signatures GDI+ handles go to Image.FromStream, and an EPS header goes to
 * MetafileLoader to extract an embedded preview. Anything else is tried as TIFF through the Tiff
 * library, after which the optional transform handler runs on the fresh image. ReleaseImage drops
 * the decoded image but keeps the stream, so the next access decodes again.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Dalronia.Drawing.Graphics;
using Dalronia.IO;
using n226D.n2999.n226F;

namespace Dalronia.Drawing.Graphics {
	internal class LazyImage : Dalronia.Drawing.Graphics.IImageSource, ILockable, IDisposable {
		/// <summary>
		/// Null until decoding succeeds and again after ReleaseImage; reading the field directly
		/// never triggers a load.
		/// </summary>
		internal Image image;
		/// <summary>
		/// Plain counter changed by AcquireLock and ReleaseLock without synchronisation or bounds
		/// checks.
		/// </summary>
		private int lockCount;
		private string baseUri;
		private Stream stream;

		public LazyImage(string baseUri, LazyImage.ImageTransformHandler transformHandler) {
			this.baseUri = baseUri;
			this.transformHandler = transformHandler;
		}

		public LazyImage(Stream stream, string baseUri, LazyImage.ImageTransformHandler transformHandler) {
			// Non-seekable streams are wrapped because detection reads the header and seeks back
			// to the start before decoding.
			if (stream.CanSeek) {
				this.stream = stream;
			} else {
				this.stream = new SeekableStreamWrapper(stream);
			}

			this.baseUri = baseUri;
			this.transformHandler = transformHandler;
		}

		/// <summary>
		/// Returns at once while image is set, so the transform handler runs only after a new
		/// decode; if decoding leaves image null, the next call tries again.
		/// </summary>
		private void EnsureLoaded() {
			if (image != null) {
				return;
			}

			if (stream != null) {
				// For stream sources the detected signature format, not the decoder's RawFormat,
				// becomes format.
				format = DetectFormat(stream);
				if (format != null) {
					image = Image.FromStream(stream);
				} else {
					LazyImage.MetafileLoader loader = GetMetafileLoader(stream);
					if (loader != null) {
						LazyImage.MetafileLoader.Load(loader, stream, ref image, ref format);
					} else {
						// Reached only when no known signature matched; a null bitmap leaves image
						// null and format unchanged.
						Bitmap bitmap = LoadTiff();
						image = bitmap;
						if (bitmap != null) {
							format = ImageFormat.Bmp;
						}
					}
				}
			} else {
				// Without a stream, baseUri is opened as a file path and the format comes from the
				// decoded image.
				image = Image.FromFile(baseUri);
				format = image.RawFormat;
			}

			if (transformHandler != null) {
				transformHandler(ref image);
			}
		}

		/// <summary>
		/// Copies the whole stream from its start into a MemoryStream in 1 KB chunks for the Tiff
		/// reader. It then handles 1-bit and 16-bit single-sample greyscale itself and sends
		/// everything else through the RGBA reader. Other greyscale variants return null.
		/// </summary>
		private Bitmap LoadTiff() {
			MemoryStream s = new MemoryStream();
			const int bufferSize = 1024;
			int read;
			byte[] buffer = new byte[bufferSize];
			stream.Seek(0, SeekOrigin.Begin);
			while ((read = stream.Read(buffer, 0, bufferSize)) > 0) {
				s.Write(buffer, 0, read);
			}

			s.Seek(0, SeekOrigin.Begin);
			using (Tiff tiff = Tiff.Open("in-memory", "r", s, new TiffStream())) {
				TiffDirectoryEntry[] field;
				Bitmap bitmap = null;
				field = tiff.GetField(TiffTags.IMAGEWIDTH);
				int width = field[0].ToInt();
				field = tiff.GetField(TiffTags.IMAGELENGTH);
				int height = field[0].ToInt();
				// Resolution stays at 96 dpi when the resolution tags are absent.
				int dpiX = 96;
				int dpiY = 96;
				field = tiff.GetField(TiffTags.XRESOLUTION);
				if (field != null) {
					dpiX = field[0].ToInt();
				}

				field = tiff.GetField(TiffTags.YRESOLUTION);
				if (field != null) {
					dpiY = field[0].ToInt();
				}

				if (tiff.GetField(TiffTags.BITSPERSAMPLE)[0].ToShort() == 1) {
					field = tiff.GetField(TiffTags.SAMPLESPERPIXEL);
					short samples = field[0].ToShort();
					if (samples != 1) {
						return null;
					}

					TiffDirectoryEntry[] photometricField = tiff.GetField(TiffTags.PHOTOMETRIC);
					Photometric photometric = (Photometric) photometricField[0].ToInt();
					if (photometric != Photometric.MINISWHITE && photometric != Photometric.MINISBLACK) {
						return null;
					}

					int scanlineSize = tiff.ScanlineSize();
					bitmap = new Bitmap(width, height, PixelFormat.Format1bppIndexed);
					bool minIsWhite = photometric == Photometric.MINISWHITE;
					ColorPalette colors = bitmap.Palette;
					// Index 0 is white for MINISWHITE and black for MINISBLACK, so the raw bits
					// can be copied unchanged.
					colors.Entries[0] = minIsWhite ? Color.White : Color.Black;
					colors.Entries[1] = minIsWhite ? Color.Black : Color.White;
					bitmap.Palette = colors;
					for (int y = 0; y < height; y++) {
						Rectangle rect = new Rectangle(0, y, width, 1);
						// Locking one row at a time lets each TIFF scanline be copied straight to
						// that row's Scan0.
						BitmapData bits = bitmap.LockBits(rect, ImageLockMode.WriteOnly, PixelFormat.Format1bppIndexed);
						byte[] scanline = new byte[scanlineSize];
						tiff.ReadScanline(scanline, y);
						Marshal.Copy(scanline, 0, bits.Scan0, scanline.Length);
						bitmap.UnlockBits(bits);
					}
				} else if (tiff.GetField(TiffTags.BITSPERSAMPLE)[0].ToShort() == 16) {
					field = tiff.GetField(TiffTags.SAMPLESPERPIXEL);
					short samples = field[0].ToShort();
					if (samples != 1) {
						return null;
					}

					field = tiff.GetField(TiffTags.PHOTOMETRIC);
					Photometric photometric = (Photometric) field[0].ToInt();
					if (photometric != Photometric.MINISWHITE && photometric != Photometric.MINISBLACK) {
						return null;
					}

					int scanlineSize = tiff.ScanlineSize();
					byte[] data = new byte[scanlineSize];
					bitmap = new Bitmap(width, height, PixelFormat.Format8bppIndexed);
					byte[] pixels = null;
					for (int row = 0; row < height; row++) {
						Rectangle rect = new Rectangle(0, row, width, 1);
						BitmapData bits = bitmap.LockBits(rect, ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
						if (pixels == null) {
							pixels = new byte[bits.Stride];
						} else {
							Array.Clear(pixels, 0, pixels.Length);
						}

						tiff.ReadScanline(data, row);
						// Samples are read low byte first and scaled to 8 bits with rounding:
						// 65535 / 257 + 0.5 gives 255, and 256 gives 1.
						for (int j = 0, k = 0; j < data.Length;) {
							int value = data[j++];
							value += data[j++] << 8;
							pixels[k++] = (byte) (value / 257.0 + 0.5);
						}

						Marshal.Copy(pixels, 0, bits.Scan0, pixels.Length);
						bitmap.UnlockBits(bits);
					}
				} else {
					int[] raster = new int[height * width];
					if (tiff.ReadRGBAImageOriented(width, height, raster)) {
						bitmap = new Bitmap(width, height, PixelFormat.Format32bppRgb);
						Rectangle bounds = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
						BitmapData bits = bitmap.LockBits(bounds, ImageLockMode.ReadWrite, PixelFormat.Format32bppRgb);
						byte[] pixels = new byte[bits.Stride * bits.Height];
						for (int y = 0; y < bitmap.Height; y++) {
							int source = y * bitmap.Width;
							// Rows are written bottom-up, so raster row 0 lands on the bitmap's
							// last row.
							int target = (bitmap.Height - y - 1) * bits.Stride;
							for (int x = 0; x < bitmap.Width; x++) {
								int pixel = raster[source++];
								// Each packed int is split in the order bits 16–23, 8–15, 0–7,
								// then 24–31, which is the byte order written per pixel.
								pixels[target++] = (byte) ((pixel >> 16) & 0xFF);
								pixels[target++] = (byte) ((pixel >> 8) & 0xFF);
								pixels[target++] = (byte) (pixel & 0xFF);
								pixels[target++] = (byte) ((pixel >> 24) & 0xFF);
							}
						}

						Marshal.Copy(pixels, 0, bits.Scan0, pixels.Length);
						bitmap.UnlockBits(bits);
					}
				}

				if (bitmap != null) {
					bitmap.SetResolution(dpiX, dpiY);
				}

				return bitmap;
			}
		}

		/// <summary>
		/// Compares only the first signature.Length bytes; callers size header with
		/// FileSignatures.MaxSignatureLength.
		/// </summary>
		private bool MatchesSignature(byte[] header, byte[] signature) {
			for (int i = 0; i < signature.Length; i ++) {
				if (header[i] != signature[i]) {
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Reads the header and rewinds, resetting the wrapper's buffer, so the decoder starts at
		/// byte 0. The first matching signature wins, and a stream shorter than the header leaves
		/// zeros in the unread bytes. A null input reports Png, and no match returns null.
		/// </summary>
		private ImageFormat DetectFormat(Stream input) {
			int length = FileSignatures.MaxSignatureLength;
			byte[] header = new byte[length];
			if (input == null) {
				return ImageFormat.Png;
			}

			input.Seek(0, SeekOrigin.Begin);
			input.Read(header, 0, length);
			input.Seek(0, SeekOrigin.Begin);
			if (input is SeekableStreamWrapper) {
				((SeekableStreamWrapper) input).ResetBuffer();
			}

			if (MatchesSignature(header, FileSignatures.JpegSignature)) {
				return ImageFormat.Jpeg;
			}

			if (MatchesSignature(header, FileSignatures.PngSignature)) {
				return ImageFormat.Png;
			}

			if (MatchesSignature(header, FileSignatures.BmpSignature)) {
				return ImageFormat.Bmp;
			}

			if (MatchesSignature(header, FileSignatures.Gif87Signature)) {
				return ImageFormat.Gif;
			}

			if (MatchesSignature(header, FileSignatures.Gif89Signature)) {
				return ImageFormat.Gif;
			}

			if (MatchesSignature(header, FileSignatures.TiffLittleEndianSignature)) {
				return ImageFormat.Tiff;
			}

			if (MatchesSignature(header, FileSignatures.TiffBigEndianSignature)) {
				return ImageFormat.Tiff;
			}

			if (MatchesSignature(header, FileSignatures.EmfSignature)) {
				return ImageFormat.Emf;
			}

			if (MatchesSignature(header, FileSignatures.WmfPlaceableSignature)) {
				return ImageFormat.Wmf;
			}

			if (MatchesSignature(header, FileSignatures.WmfHeaderSignature)) {
				return ImageFormat.Wmf;
			}

			return null;
		}

		private class MetafileLoader {
			/// <summary>
			/// Acts only when loader is the shared Instance. It reads a little-endian 4-byte offset
			/// at byte 20 and a length after it, then decodes that section with format Tiff; bytes
			/// 00 10 00 00 give offset 4096. If this fails or the offset is 0, it retries with the
			/// offset at byte 12 and format Wmf. Errors are swallowed, so image can stay null.
			/// </summary>
			internal static void Load(LazyImage.MetafileLoader loader, Stream input, ref Image image, ref ImageFormat format) {
				if (loader == Instance) {
					byte[] buffer = new byte[4];
					bool loaded = false;
					input.Seek(20, SeekOrigin.Begin);
					if (input.Read(buffer, 0, 4) == 4) {
						ulong offset = buffer[0] + 256ul * buffer[1] + 65536ul * buffer[2] + 16777216ul * buffer[3];
						if (offset != 0) {
							input.Read(buffer, 0, 4);
							ulong length = buffer[0] + 256ul * buffer[1] + 65536ul * buffer[2] + 16777216ul * buffer[3];
							try {
								input.Seek((long) offset, SeekOrigin.Begin);
								Stream preview = new MemoryStream();
								byte[] chunk = new byte[1024];
								ulong total = 0;
								int read;
								// Reads at most 1024 bytes at a time and stops after length bytes
								// or at end of stream, so a length past the end yields a shorter
								// section.
								while ((read = input.Read(chunk, 0, (int) Math.Min(1024ul, length - total))) > 0) {
									preview.Write(chunk, 0, read);
									total += (ulong) read;
									if (total == length) {
										break;
									}
								}

								preview.Position = 0;
								image = Image.FromStream(preview);
								format = ImageFormat.Tiff;
								loaded = true;
							} catch {
							}
						}
					}

					if (!loaded) {
						input.Seek(12, SeekOrigin.Begin);
						if (input.Read(buffer, 0, 4) == 4) {
							ulong offset = buffer[0] + 256ul * buffer[1] + 65536ul * buffer[2] + 16777216ul * buffer[3];
							if (offset != 0) {
								input.Read(buffer, 0, 4);
								ulong length = buffer[0] + 256ul * buffer[1] + 65536ul * buffer[2] + 16777216ul * buffer[3];
								try {
									input.Seek((long) offset, SeekOrigin.Begin);
									Stream preview = new MemoryStream();
									byte[] chunk = new byte[1024];
									ulong total = 0;
									int read;
									while ((read = input.Read(chunk, 0, (int) Math.Min(1024ul, length - total))) > 0) {
										preview.Write(chunk, 0, read);
										total += (ulong) read;
										if (total == length) {
											break;
										}
									}

									preview.Position = 0;
									image = Image.FromStream(preview);
									format = ImageFormat.Wmf;
								} catch {
								}
							}
						}
					}
				}
			}

			private static LazyImage.MetafileLoader instance = new LazyImage.MetafileLoader();
			public static LazyImage.MetafileLoader Instance {
				get {
					return instance;
				}
			}
		}

		/// <summary>
		/// Uses the same header read and rewind as DetectFormat, but only the EPS signature selects
		/// the loader.
		/// </summary>
		private LazyImage.MetafileLoader GetMetafileLoader(Stream input) {
			int length = FileSignatures.MaxSignatureLength;
			byte[] header = new byte[length];
			if (input == null) {
				return null;
			}

			input.Seek(0, SeekOrigin.Begin);
			input.Read(header, 0, length);
			input.Seek(0, SeekOrigin.Begin);
			if (input is SeekableStreamWrapper) {
				((SeekableStreamWrapper) input).ResetBuffer();
			}

			if (MatchesSignature(header, FileSignatures.EpsSignature)) {
				return LazyImage.MetafileLoader.Instance;
			}

			return null;
		}

		/// <summary>
		/// The stream is kept, so a later access decodes again.
		/// </summary>
		public void ReleaseImage() {
			if (image != null) {
				image.Dispose();
				image = null;
			}
		}

		public System.IO.Stream Stream {
			get {
				return stream;
			}
		}

		public double Width {
			get {
				EnsureLoaded();
				// Points use 72 per inch, so 300 pixels at 150 dpi gives 300 / (150 / 72) = 144.
				// When width times height in points exceeds 1e8, the longer side reports 4000
				// instead, so 20000 by 10000 pixels at 72 dpi give 4000 by 2000.
				if (((image.Width * image.HorizontalResolution / 72f) * (image.Height * image.VerticalResolution / 72f)) > 1e8f) {
					return (4000.0 * image.Width / Math.Max(image.Width, image.Height)) / (image.HorizontalResolution / 72f);
				} else {
					double horizontalResolution = image.HorizontalResolution;
					// A zero resolution is treated as 96 dpi in this branch.
					horizontalResolution = horizontalResolution == 0d ? 96d : horizontalResolution;
					return WidthPixels / (horizontalResolution / 72);
				}
			}
		}

		public double Height {
			get {
				EnsureLoaded();
				if (((image.Width * image.HorizontalResolution / 72f) * (image.Height * image.VerticalResolution / 72f)) > 1e8f) {
					return (4000.0 * image.Height / Math.Max(image.Width, image.Height)) / (image.VerticalResolution / 72f);
				} else {
					double verticalResolution = image.VerticalResolution;
					verticalResolution = verticalResolution == 0d ? 96d : verticalResolution;
					return HeightPixels / (verticalResolution / 72);
				}
			}
		}


		public double WidthPixels {
			get {
				EnsureLoaded();
				return image.Width;
			}
		}

		public double HeightPixels {
			get {
				EnsureLoaded();
				return image.Height;
			}
		}

		/// <summary>
		/// Reads image without EnsureLoaded, so a loading member must have run first; the scaled
		/// Bitmap replaces the reference.
		/// </summary>
		public void Resize(int width, int height) {
			image = new Bitmap(image, width, height);
		}

		public Image GetImage() {
			EnsureLoaded();
			return image;
		}

		/// <summary>
		/// Wmf holds only until the first load; reading Format triggers loading.
		/// </summary>
		private ImageFormat format = System.Drawing.Imaging.ImageFormat.Wmf;
		public ImageFormat Format {
			get {
				EnsureLoaded();
				return format;
			}
		}

		public string BaseURI {
			get {
				return baseUri;
			}
		}

		public void AcquireLock() {
			lockCount++;
		}

		public void ReleaseLock() {
			lockCount--;
		}

		public int LockCount {
			get {
				return lockCount;
			}
		}


		/// <summary>
		/// Passed by ref so the handler may replace the image with another instance.
		/// </summary>
		public delegate void ImageTransformHandler(ref Image image);

		private LazyImage.ImageTransformHandler transformHandler;
		/// <summary>
		/// Disposes only the decoded image; it neither closes the stream nor clears image.
		/// </summary>
		public void Dispose() {
			if (image != null) {
				image.Dispose();
			}
		}

		/// <summary>
		/// Encodes with Format, which for stream sources is the signature match or the format
		/// chosen by the fallback decoder.
		/// </summary>
		public void Save(Stream output) {
			EnsureLoaded();
			image.Save(output, Format);
		}
	}
}
