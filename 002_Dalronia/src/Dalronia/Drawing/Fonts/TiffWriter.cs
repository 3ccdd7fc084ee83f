namespace Dalronia.Drawing.Fonts
{
    using System.IO;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Runtime.InteropServices;
    using Dalronia.Publisher;
    using Dalronia.Publisher.Rendering;
    using Dalronia.Publisher.Configuration;
    using Dalronia.Configuration;
    using Document2 = Dalronia.Publisher.Rendering.Document2;

	/// <summary>
	/// Writes every page of the document into one multi-frame TIFF: call RenderToStream first, then
	/// ApplySource once per page, then Reset to flush. Save runs that sequence for the whole
	/// document.
	/// </summary>
	internal class TiffWriter : GdiPageRenderer, IRenderer
	{
		//GDI+ encoding's parameters for writing multiframed images
		private ImageCodecInfo[] encoders;
		private ImageCodecInfo encoderInfo;

		//parameters for multiframed images
		//1. SAVE_FLAG-parameter
		private System.Drawing.Imaging.Encoder saveFlagsEncoder = System.Drawing.Imaging.Encoder.SaveFlag;
		private EncoderParameter saveFlagEncoderParameter;

		//2. Compression-parameter
		private System.Drawing.Imaging.Encoder compressionEncoder = System.Drawing.Imaging.Encoder.Compression;
		private EncoderParameter compressionEncoderParameter;

		/// <summary>
		/// Two slots: compression in slot 0, save flag in slot 1. Only slot 1 is swapped between
		/// calls, so the compression stays the same for every frame.
		/// </summary>
		private EncoderParameters encoderParameters = new EncoderParameters(2);

		private EncoderValue compression;

		public TiffWriter(Document2 document) : base(document)
		{
			// Any settings object that is not TiffOutputSettings falls back to no compression.
			TiffOutputSettings p = document.settings[Dalronia.Configuration.PageSetting.Quality] as TiffOutputSettings;
			if (p != null)
			{
				compression = p.Compression;
			}
			else
			{
				// default compression is none
				compression = EncoderValue.CompressionNone;
			}
		}
		
		#region IRenderer
		
	    private Bitmap resultImage = null;
	    
		/// <summary>
		/// Only prepares the encoder and its parameters; no page is written here. If no encoder
		/// reports "image/tiff", encoderInfo stays null and the first Save receives a null encoder.
		/// </summary>
		public void RenderToStream(Stream outputStream, Log log, double progress)
		{
			//get the list of all available image encoders
			encoders = ImageCodecInfo.GetImageEncoders();

			//find the correct encoder
			encoderInfo = null;
			foreach (ImageCodecInfo ici in encoders)
			{
				if (ici.MimeType == "image/tiff")
				{
					encoderInfo = ici;
					break;
				}
			}

			// SAVE_FLAG 'MULTIFRAME'

			//1. save flag-parameter
			saveFlagEncoderParameter = new EncoderParameter(saveFlagsEncoder, (long)EncoderValue.MultiFrame);
			//2. compression-parameter
			compressionEncoderParameter = new EncoderParameter(compressionEncoder, (long)compression);

			//combine both of the save:
			encoderParameters.Param[0] = compressionEncoderParameter;
			//we have to start with saveflag 'MULTIFRAME' set in order to save all pages in one file!
			encoderParameters.Param[1] = saveFlagEncoderParameter;
			
		}

		/// <summary>
		/// The first page creates resultImage and opens the file with MultiFrame. Every later page
		/// is appended to that same image with FrameDimensionPage, so resultImage must stay alive
		/// until Reset.
		/// </summary>
		public void ApplySource(PublishedPage tabPage)
		{
			if (resultImage == null)
			{
				//CCITT4 compression needs a 1bpp image.
				//We have to convert 32bpp Bitmap to indexed-1bpp Bitmap manually.

				resultImage = CreateBitmap(tabPage, ImageFormat.Tiff);

				if(compression == EncoderValue.CompressionCCITT4)
				{
					// The 32bpp bitmap is replaced by a new 1bpp one, and the original is never
					// disposed here.
					resultImage = ToMonochrome(resultImage);
				}

				// first operation always MULTIFRAME!
				resultImage.Save(OutputStream, encoderInfo, encoderParameters);
			}
            else
			{
				//Dispose old parameters
				saveFlagEncoderParameter.Dispose();

				// normal frame writing
				saveFlagEncoderParameter = new EncoderParameter(saveFlagsEncoder, (long)EncoderValue.FrameDimensionPage);
				// The old parameter is disposed before the new one is put into slot 1, so slot 1
				// must always be reassigned before the next save.
				encoderParameters.Param[1] = saveFlagEncoderParameter;

				using (Bitmap f = CreateBitmap(tabPage, ImageFormat.Tiff))
				{
					// CCITT4 compression needs a 1bpp image.
					if (compression == EncoderValue.CompressionCCITT4)
					{
						// The monochrome copy passed to SaveAdd is never disposed; only f is
						// released by the using block.
						resultImage.SaveAdd(ToMonochrome(f), encoderParameters);
					}
                    else
					{
						resultImage.SaveAdd(f, encoderParameters);
					}
				}
			}
		}

        //Call it last to "finish" writing to TIFF container
		public void Reset()
		{
			//Dispose old parameters
			saveFlagEncoderParameter.Dispose();
			
			//we want our encoder to know that we are done
			//Save changes to file
			saveFlagEncoderParameter = new EncoderParameter(saveFlagsEncoder, (long)EncoderValue.Flush);
			encoderParameters.Param[1] = saveFlagEncoderParameter;
			// Flush closes the multi-frame container. Without it the later frames may not be
			// written completely. With no page there is no image to flush.
			if (resultImage != null)
				resultImage.SaveAdd(encoderParameters);

			//finally close the thing!
			compressionEncoderParameter.Dispose();
			saveFlagEncoderParameter.Dispose();
			encoderParameters.Dispose();
			// After this the writer cannot be reused: resultImage and the parameter sets are
			// already disposed.
			if (resultImage != null)
				resultImage.Dispose();
		}

        //Method to write all the pages
		public void Save(Stream outputStream, Log log, double progress)
		{
			OutputStream = outputStream;
			
			int laststatus = log.BeginTask("Saving", progress);
			try
			{
				RenderToStream(outputStream, log, progress);

				// An empty page list gives an infinite step size that is never used, and
				// resultImage stays null, which Reset allows.
				double increase = 1.0 / Document.Pages.Count;	
				foreach (PublishedPage page in Document.Pages)
				{
					ApplySource(page);
					log.AdvanceProgress(increase);
				}
				
				Reset();
			}
			catch (System.OutOfMemoryException)
			{
				// This is not heartbreaking, passup the stack so the caller can fallback
				throw;
			}
			catch (System.Exception e)
			{
				log.FailTask(e, laststatus);
				throw;
			}
			// Exit is reached only on success; both catch blocks rethrow.
			log.EndTask(laststatus);
		}

		/// <summary>
		/// Thresholds each pixel on the sum of the first three bytes (blue, green, red) in each 4-byte pixel.
		/// Sums above 500 (out of 765) become set bits. For example, 200+180+150=530 gives a set
		/// bit.
		/// </summary>
		public Bitmap ToMonochrome(Bitmap full)
		{
			Bitmap toBilevel = null;

			// Lock the main image
			//Format24bppRgb lack of information about A-component of color
			//so we explicitly use Format32bppArgb
			if( full.PixelFormat != PixelFormat.Format32bppArgb)
			{
				    toBilevel = new Bitmap(full.Width, full.Height, PixelFormat.Format32bppArgb);
				    toBilevel.SetResolution(full.HorizontalResolution, full.VerticalResolution);
				    using (Graphics g = Graphics.FromImage(toBilevel))
				    {
				        g.DrawImageUnscaled(full, 0, 0);
				    }
			}
			else
			{
				// Original already 32-bits
				toBilevel = full;
			}

			//Decode
			BitmapData dataImage = toBilevel.LockBits(new Rectangle(0, 0, toBilevel.Width, toBilevel.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			// Stride can include padding, so the buffer size is stride times height, not width
			// times 4.
			int sizeImage =  dataImage.Stride * dataImage.Height;
			byte[] pixelsImage = new byte[sizeImage];
			Marshal.Copy(dataImage.Scan0, pixelsImage, 0, sizeImage);
			toBilevel.UnlockBits(dataImage);

			Bitmap result = new Bitmap(toBilevel.Width, toBilevel.Height, PixelFormat.Format1bppIndexed);
		    result.SetResolution(toBilevel.HorizontalResolution, toBilevel.VerticalResolution);
			BitmapData dataResult = result.LockBits(new Rectangle(0, 0, result.Width, result.Height),
				ImageLockMode.WriteOnly, PixelFormat.Format1bppIndexed);
			sizeImage = dataResult.Stride * dataResult.Height;
			byte[] result24 = new byte[sizeImage];

			// Convert to B/W style
			int position_source = 0;
			int position_result = 0;
			int tmpColor = 0;
			byte buffer = 0;
			// Packs 8 pixels per byte, most significant bit first. 128 marks the start of a fresh
			// byte.
			int bit = 128;
			int height = toBilevel.Height;
			int width = toBilevel.Width;
			int thresh = 500;
			for (int y = 0; y < height; y++) 
			{
				position_source = y * dataImage.Stride;  
				position_result = y * dataResult.Stride;
				buffer = 0;
				bit = 128;
				for (int x = 0; x < width; x++) 
				{					
					tmpColor = pixelsImage[position_source] + pixelsImage[position_source + 1] + pixelsImage[position_source + 2];

					if (tmpColor > thresh) 
					{
						buffer += (byte)bit;
					}
					if (bit == 1) 
					{ 
						result24[position_result] = buffer; 
						position_result++; 
						buffer = 0; 
						bit = 128; 
					}
					else 
					{
						bit >>= 1;
					}
					position_source += 4;
				}
				// Writes out a partly filled last byte when the width is not a multiple of 8. For
				// example, a width of 10 leaves 2 bits in the second byte.
				if(bit != 128)
				{
					result24[position_result] = buffer;
				}
			}
	        
			// Unlock bits
			Marshal.Copy(result24, 0, dataResult.Scan0, sizeImage); 
			result.UnlockBits(dataResult);

			// return buffer image			
			return result;
		}


		public bool IsBusy
		{
			get
			{
				return false;
			}
		}

		#endregion
	}
}
