namespace Ui.Rendering
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
    using System.Reflection;
    using System.IO;

    /// <summary>
    /// Provides access to the embedded resources.
    /// </summary>
    public sealed class ResourceLoader
	{
		/// <summary>
		/// All members are static. The private constructor prevents instances.
		/// </summary>
		private ResourceLoader()
		{
		}

        /// <summary>
        /// Loads a <see cref="Cursor"/> that has been embedded into an <see cref="Assembly"/>.
        /// </summary>
        /// <param name="type">The <see cref="Type"/> to use when locating the 
        /// embedded resource.</param>
        /// <param name="resource">The name of the resource to load.</param>
        /// <returns>The loaded <see cref="Cursor"/> instance.</returns>
        public static Cursor LoadCursor(Type type, string resource)
        {
            // get the assembly
            Assembly assembly = Assembly.GetAssembly(type);

            // get the manifest stream
            Stream manifestStream = assembly.GetManifestResourceStream(resource);

            // load the cursor
            Cursor cursor = new Cursor(manifestStream);

            // close the stream
            manifestStream.Close();

            // return the cursor
            return cursor;
        }

        /// <summary>
        /// Loads an <see cref="Icon"/> instance that has been embedded into an
        /// <see cref="Assembly"/>.
        /// </summary>
        /// <param name="type">The <see cref="Type"/> to use when locating the 
        /// embedded resource.</param>
        /// <param name="resource">The name of the resource to load.</param>
        /// <returns>The loaded <see cref="Icon"/> instance.</returns>
        public static Icon LoadIcon(Type type, string resource)
        {
            // get the assembly
            Assembly assembly = Assembly.GetAssembly(type);

            // get the manifest stream
            Stream manifestStream = assembly.GetManifestResourceStream(resource);

            // load the icon
            Icon icon = new Icon(manifestStream);

            // close the stream
            manifestStream.Close();

            // return the icon
            return icon;
        }

        /// <summary>
        /// Loads an <see cref="Icon"/> instance that has been embedded into an
        /// <see cref="Assembly"/>.
        /// </summary>
        /// <param name="type">The <see cref="Type"/> to use when locating the 
        /// embedded resource.</param>
        /// <param name="resource">The name of the resource to load.</param>
        /// <param name="size">The size, in pixels, of the icon.</param>
        /// <returns>The loaded <see cref="Icon"/> instance.</returns>
        public static Icon LoadIcon(Type type, string resource, Size size)
        {
            // load the icons
            Icon iconSource = LoadIcon(type, resource);

            // create the new size instance
            return new Icon(iconSource, size);
        }

        /// <summary>
        /// Loads a <see cref="Bitmap"/> instance that has been embedded into an
        /// <see cref="Assembly"/>.
        /// </summary>
        /// <param name="type">The <see cref="Type"/> to use when locating the 
        /// embedded resource.</param>
        /// <param name="resource">The name of the resource to load.</param>
        /// <returns>The loaded <see cref="Bitmap"/> instance.</returns>
        public static Bitmap LoadBitmap(Type type, string resource)
        {
            // The Point is ignored when the flag is false.
            return LoadBitmap(type, resource, false, new Point());
        }

        /// <summary>
        /// Loads a <see cref="Bitmap"/> instance that has been embedded into an
        /// <see cref="Assembly"/> and performs the necessary transparent color
        /// transformation.
        /// </summary>
        /// <param name="type">The <see cref="Type"/> to use when locating the 
        /// embedded resource.</param>
        /// <param name="resource">The name of the resource to load.</param>
        /// <param name="transparencyIndicator">The <see cref="Point"/> to use
        /// when making the transparent color transformation.</param>
        /// <returns>The loaded <see cref="Bitmap"/> instance.</returns>
        public static Bitmap LoadBitmap(Type type, string resource, Point transparencyIndicator)
        {
            // Every pixel matching the colour at transparencyIndicator becomes transparent. The
            // point must lie inside the bitmap, or GetPixel throws.
            return LoadBitmap(type, resource, true, transparencyIndicator);
        }

        /// <summary>
        /// Loads a <see cref="ImageList"/> instance that has been embedded into an
        /// <see cref="Assembly"/>.
        /// </summary>
        /// <param name="type">The <see cref="Type"/> to use when locating the 
        /// embedded resource.</param>
        /// <param name="resource">The name of the resource to load.</param>
        /// <param name="imageSize">The size, in pixels, of the icon.</param>
        /// <returns>The loaded <see cref="ImageList"/> instance.</returns>
        public static ImageList LoadImageList(Type type, string resource, Size imageSize)
        {
            return LoadImageList(type, resource, imageSize, false, new Point());
        }

        /// <summary>
        /// Loads an <see cref="ImageList"/> instance that has been embedded into an
        /// <see cref="Assembly"/> and performs the necessary transparent color
        /// transformation.
        /// </summary>
        /// <param name="type">The <see cref="Type"/> to use when locating the 
        /// embedded resource.</param>
        /// <param name="resource">The name of the resource to load.</param>
        /// <param name="imageSize">The size, in pixels, of the icon.</param>
        /// <param name="transparencyIndicator">The <see cref="Point"/> to use
        /// when making the transparent color transformation.</param>
        /// <returns>The loaded <see cref="ImageList"/> instance.</returns>
        public static ImageList LoadImageList(Type type, string resource, Size imageSize, Point transparencyIndicator)
        {
            return LoadImageList(type, resource, imageSize, true, transparencyIndicator);
        }

        /// <summary>
        /// The resource name must match a manifest resource name exactly. When none matches,
        /// GetManifestResourceStream returns null and the Bitmap constructor throws. The true
        /// argument applies the image's embedded colour correction.
        /// </summary>
        private static Bitmap LoadBitmap(Type type, string resource, bool useTransparencyIndicator, Point transparencyIndicator)
        {
            // get the assembly
            Assembly assembly = Assembly.GetAssembly(type);

            // get the manifest stream
            Stream manifestStream = assembly.GetManifestResourceStream(resource);

            // load the bitmap
            Bitmap bitmap = new Bitmap(manifestStream, true);

            // The colour is sampled after loading. Every pixel with exactly that ARGB value,
            // anywhere in the image, is made transparent. Example: sampling (0, 0) on a
            // magenta-backed image clears all magenta pixels.
            if (useTransparencyIndicator)
            {
                // get the transparency color
                Color transparentColor = bitmap.GetPixel(transparencyIndicator.X, transparencyIndicator.Y);

                // make the transparent color transformation
                bitmap.MakeTransparent(transparentColor);
            }

            // close the manifest stream
            manifestStream.Close();

            // return the bitmap
            return bitmap;
        }

        /// <summary>
        /// Same loading and transparency rules as LoadBitmap, but the bitmap is cut into
        /// equal-width images.
        /// </summary>
        private static ImageList LoadImageList(Type type, string resource, Size imageSize, bool useTransparencyIndicator, Point transparencyIndicator)
        {
            // Created here and handed to the caller, who owns and disposes it.
            ImageList imageList = new ImageList();

            // set the image size
            imageList.ImageSize = imageSize;

            // get the assembly
            Assembly assembly = Assembly.GetAssembly(type);

            // get the manifest stream
            Stream manifestStream = assembly.GetManifestResourceStream(resource);

            // lcoad the bitmap
            Bitmap bitmap = new Bitmap(manifestStream, true);

            // Applied to the whole strip before it is split, so one key colour serves every image.
            if (useTransparencyIndicator)
            {
                // get the transparency color
                Color transparentColor = bitmap.GetPixel(transparencyIndicator.X, transparencyIndicator.Y);

                // make the transparent color transformation
                bitmap.MakeTransparent(transparentColor);
            }

            // add the bitmaps to the imagelist
            imageList.Images.AddStrip(bitmap);

            // close the stream
            manifestStream.Close();

            // return the image list
            return imageList;
        }
    }
}
