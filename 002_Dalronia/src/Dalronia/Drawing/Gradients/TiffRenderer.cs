/*
 * Writes every page of a publishing document into one multi-page TIFF on a stream. Save drives the
 * sequence: it sets the output stream, calls Initialize to pick the TIFF encoder and a MultiFrame
 * save flag, hands each page to WritePage, then calls Finish. The first page's bitmap becomes the
 * image that later pages are appended to as frames, so saveFlag and encoderParams are rewritten
 * between calls and this order must hold.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

using Dalronia.Publisher.Rendering;

namespace Dalronia.Drawing.Gradients {
	public class	TiffRenderer : GdiPageRenderer, IDocumentWriter {
		private ImageCodecInfo[]		encoders;
		private ImageCodecInfo			tiffCodec;
		private Encoder					saveEncoder;
		private EncoderParameters		encoderParams;
		private EncoderParameter		saveFlag;
		private Bitmap					image;
	
		public TiffRenderer( PublishingContext document ) : base(document) {
		}

		public void Initialize(Stream stream, Log log, double weight){
			encoders = ImageCodecInfo.GetImageEncoders();

			tiffCodec = null;

			foreach ( ImageCodecInfo ice in encoders ) {
				if ( ice.MimeType == "image/tiff" ) {
					tiffCodec = ice;
					break;
				}
			}

			saveEncoder = Encoder.SaveFlag;
			encoderParams = new EncoderParameters(1);
			saveFlag = new EncoderParameter(saveEncoder,(long)EncoderValue.MultiFrame);
			encoderParams.Param[0] = saveFlag;
		}

		public	void	WritePage(Page page){
			if(this.image == null){
				// The first page opens the output with the MultiFrame flag; every later call takes
				// the append path below.
				image = RenderBitmap(page, ImageFormat.Tiff);
				image.Save( OutputStream, tiffCodec, encoderParams );
				return;
			}
			
			saveFlag.Dispose();
			// Later pages switch the flag to FrameDimensionPage so SaveAdd adds a new page frame
			// to the first image.
			saveFlag = new EncoderParameter(saveEncoder,(long)EncoderValue.FrameDimensionPage);
			encoderParams.Param[0] = saveFlag;

			using(Bitmap Page =  RenderBitmap(page, ImageFormat.Tiff)){
				image.SaveAdd( Page, encoderParams );
			}
		}

		public	void	Finish(){
			saveFlag.Dispose();
			// Flush closes the multi-frame output; with no pages, image is null and nothing is
			// written.
			saveFlag = new EncoderParameter(saveEncoder, (long)EncoderValue.Flush);
			encoderParams.Param[0] = saveFlag;
			if ( image != null )
				image.SaveAdd( encoderParams );

			saveFlag.Dispose();
			encoderParams.Dispose();
			if ( image != null )
				image.Dispose();
		}

		public void	Save(Stream stream, Log log, double weight) {
			OutputStream = stream;
			int taskId = log.BeginTask("Saving", weight);
			
			try {
				Initialize(stream, log, weight);

				// Each page advances progress by an equal share, e.g. 4 pages give 0.25 each.
				double step = 1.0 / Document.Pages.Count;
				
				foreach (Page page in Document.Pages) {
					WritePage(page);
					log.AdvanceProgress(step);
				}

				Finish();
			}
			catch (Exception e) {
				log.FailTask(e, taskId);
				throw;
			}

			log.EndTask(taskId);
		}

		public	bool	IsBusy {
			get{
				return false;
			}
		}
	}
}
