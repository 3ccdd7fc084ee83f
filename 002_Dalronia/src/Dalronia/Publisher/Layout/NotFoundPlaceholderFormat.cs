/*
 * Lays out a placeholder image for content in an unsupported format. Both Process overloads
 * require an ImageLayout, and the XML overload forwards its node's content source to the stream
 * overload. That overload opens a layout region for the target box, draws a black frame with a red
 * cross when layout.Source is set, adds the bound item to a new PageBuilder and closes the region
 * with the value Open returned.
 */
using System;
using Dalronia.Publisher.Rendering;
using Dalronia.Drawing.Colors;
using Dalronia.Xml;
using Dalronia.Xml.Styles;
using Dalronia.Collections;
using Dalronia.IO;

namespace Dalronia.Publisher.Layout
{
    using Box = Dalronia.BoundingBox;
    public class NotFoundPlaceholderFormat : IDataStep, ITransformStep, INamed
	{
        public string Name
        {
            get { return "NotFoundFormat"; }
        }

        /// <summary>
        /// The format is read-only here; Extensions and MimeTypes throw.
        /// </summary>
        public bool CanExport
        {
            get { return false; }
        }

        public string[] Extensions
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public string[] MimeTypes
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public PageBuilder Process(DataSource stream, IProcessingContext layout, Log log, Box imageLocation)
        {
            if (!(layout is ImageLayout))
                throw new Exception("File has invalid or unsupported format.");

            PageBuilder image = new PageBuilder(stream);
            // With no box supplied, Box(0.0, 0.0, 100, 100) is used.
            if (imageLocation == null)
                imageLocation = new Box(0.0, 0.0, 100, 100);

            PropertyBinding jpegLayoutItem = new PropertyBinding(image, imageLocation);
            int begin = layout.Open(imageLocation, jpegLayoutItem);

            if (layout.Source != null)
            {
                // A fifth of each side sets the cross: for a 100 by 100 box w and h are 20, the
                // red stroke is 10 wide and each end sits 24 in from the frame.
                double w = imageLocation.Width / 5;
                double h = imageLocation.Height / 5;

                // The drawing sits between SaveState and RestoreDepth, which is given the value
                // SaveState returned.
                int save2 = layout.Source.SaveState();
                layout.Source.SetStrokeColor(Colors.Black);
                layout.Source.SetLineWidth(1.0);
                layout.Source.AddRectangle(imageLocation);
                layout.Source.StrokePath();
                layout.Source.SetStrokeColor(Colors.Red);
                layout.Source.SetLineWidth(w / 2.0);
                layout.Source.MoveTo(new PointD(imageLocation.Left + 1.2 * w, imageLocation.Top - 1.2 * h));
                layout.Source.LineTo(new PointD(imageLocation.Right - 1.2 * w, imageLocation.Bottom + 1.2 * h));
                layout.Source.StrokePath();
                layout.Source.MoveTo(new PointD(imageLocation.Left + 1.2 * w, imageLocation.Bottom + 1.2 * h));
                layout.Source.LineTo(new PointD(imageLocation.Right - 1.2 * w, imageLocation.Top - 1.2 * h));
                layout.Source.StrokePath();
                layout.Source.RestoreDepth(save2);
            }

            image.Blocks.Add(jpegLayoutItem);
            image.IsCompact = true;

            // Open and Close bracket all the work, with Close taking the value Open returned.
            layout.Close(begin);

            return image; 
        }

        public ChainedDictionary<Tag, Tag> TagMap2
        {
            get { throw new NotSupportedException(); }
        }

        public QualifiedName[] Handlers
        {
            get { throw new NotSupportedException(); }
        }

        public PageBuilder Process(IXmlNode reader, StyleSheet styles, IProcessingContext layout, Log log, Box imageLocation)
        {
            // The check runs here too, before the node's content is touched.
            if (!(layout is ImageLayout))
                throw new Exception("File has invalid or unsupported format.");
            
            return Process(reader.Content.Source, layout, log, imageLocation);
        }
    }

}
