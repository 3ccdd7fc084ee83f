using System;
using Dalronia.Collections;

namespace Dalronia.Xml.Styles
{
	using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using BackgroundOrigin = Dalronia.Xml.Css.Region2;
	using BackgroundClip = Dalronia.Xml.Css.Region2;

	/// <summary>
	/// Reports an attribute value that a style builder could not use.
	/// </summary>
	internal delegate void AttributeResolvedHandler(IXmlNode node, AttributeFactory key, IAttribute value);

	/// <summary>
	/// How the background image repeats; the codes are the keyword codes of the background-repeat parser.
	/// </summary>
	internal enum BackgroundRepeatMode
	{
		NoRepeat = 1,
		Tile = 2,
		Space = 3,
		Round = 4,
		RepeatX = 5,
		RepeatY = 6
	}

	/// <summary>
	/// Whether the background scrolls with the content; the codes of the background-attachment parser.
	/// </summary>
	internal enum BackgroundAttachment
	{
		Scroll = 1,
		Fixed = 2
	}

	/// <summary>
	/// An alignment keyword of one axis; the codes of the background-position keywords.
	/// </summary>
	internal enum BackgroundPositionKeyword
	{
		Start = 1,
		Center = 2,
		End = 3
	}

	/// <summary>
	/// One background image layer of a style: the image and how it is sized, placed and clipped.
	/// </summary>
	internal class StyleLayer : IEquatable<StyleLayer>
	{
		protected string image = null;
		protected LengthAttribute width = null;
		protected LengthAttribute height = null;
		protected bool proportional = false;
		protected BackgroundPositionKeyword horizontalAlignment = BackgroundPositionKeyword.Center;
		protected BackgroundPositionKeyword verticalAlignment = BackgroundPositionKeyword.Center;
		protected LengthAttribute positionX = null;
		protected LengthAttribute positionY = null;
		protected BackgroundAttachment attachment = BackgroundAttachment.Scroll;
		protected BackgroundClip clip = BackgroundClip.Border;
		protected BackgroundOrigin origin = BackgroundOrigin.Border;
		protected Dalronia.Xml.IXmlNode inlineImage = null;

		/// <summary>
		/// A null layer gives the defaults: no image, scroll, border clip and origin, centered.
		/// </summary>
		public StyleLayer(StyleLayer layer)
		{
			this.Set(layer);
		}

		public void Set(StyleLayer layer)
		{
			if (layer == null)
			{
				return;
			}
			image = layer.image;
			width = layer.width;
			height = layer.height;
			proportional = layer.proportional;
			horizontalAlignment = layer.horizontalAlignment;
			verticalAlignment = layer.verticalAlignment;
			positionX = layer.positionX;
			positionY = layer.positionY;
			attachment = layer.attachment;
			clip = layer.clip;
			origin = layer.origin;
			inlineImage = layer.inlineImage;
		}

		public string Image { get { return image; } }
		public LengthAttribute Width { get { return width; } }
		public LengthAttribute Height { get { return height; } }
		public bool Proportional { get { return proportional; } }
		public BackgroundPositionKeyword HorizontalAlignment { get { return horizontalAlignment; } }
		public BackgroundPositionKeyword VerticalAlignment { get { return verticalAlignment; } }
		public LengthAttribute PositionX { get { return positionX; } }
		public LengthAttribute PositionY { get { return positionY; } }
		public BackgroundAttachment Attachment { get { return attachment; } }
		public BackgroundClip Clip { get { return clip; } }
		public BackgroundOrigin Origin { get { return origin; } }
		/// <summary>
		/// An XML graphic given inline as the layer's image (drawn when Image is empty or not found);
		/// null when the layer has none. The style parser takes only an image URI, so it stays null.
		/// </summary>
		public Dalronia.Xml.IXmlNode InlineImage { get { return inlineImage; } }

		public override bool Equals(object obj)
		{
			return this.Equals(obj as StyleLayer);
		}

		public bool Equals(StyleLayer other)
		{
			return other != null &&
				image == other.image &&
				Equals(width, other.width) &&
				Equals(height, other.height) &&
				proportional == other.proportional &&
				horizontalAlignment == other.horizontalAlignment &&
				verticalAlignment == other.verticalAlignment &&
				Equals(positionX, other.positionX) &&
				Equals(positionY, other.positionY) &&
				attachment == other.attachment &&
				clip == other.clip &&
				origin == other.origin;
		}

		public override int GetHashCode()
		{
			int result = Utils.GetHashCode((object)image);
			result = result * 359 + Utils.GetHashCode((object)width);
			result = result * 359 + Utils.GetHashCode((object)height);
			result = result * 359 + (proportional ? 1 : 0);
			result = result * 359 + (int)horizontalAlignment * 7 + (int)verticalAlignment;
			result = result * 359 + Utils.GetHashCode((object)positionX);
			result = result * 359 + Utils.GetHashCode((object)positionY);
			return (result * 359 + (int)attachment * 7 + (int)clip) * 7 + (int)origin;
		}

		/// <summary>
		/// Collects one layer's values by priority, like Style.ElementStyleBuilder: a lower
		/// priority is ignored, an equal one overwrites. Each XCount is the priority the value was
		/// set with (0 = not set since the last Reset).
		/// </summary>
		public class StyleLayerBuilder : StyleLayer
		{
			private readonly StyleLayer defaultLayer;
			private readonly Set<StyleLayer> layerSet;
			private int imageCount, widthCount, heightCount, proportionalCount, horizontalAlignmentCount,
				verticalAlignmentCount, positionXCount, positionYCount, attachmentCount, clipCount, originCount;

			public StyleLayerBuilder(StyleLayer defaultLayer, Set<StyleLayer> layerSet) : base(defaultLayer)
			{
				this.defaultLayer = defaultLayer;
				this.layerSet = layerSet;
			}

			public int ImageCount { get { return imageCount; } }
			public int WidthCount { get { return widthCount; } }
			public int HeightCount { get { return heightCount; } }
			public int HorizontalAlignmentCount { get { return horizontalAlignmentCount; } }
			public int VerticalAlignmentCount { get { return verticalAlignmentCount; } }
			public int PositionXCount { get { return positionXCount; } }
			public int PositionYCount { get { return positionYCount; } }
			public int AttachmentCount { get { return attachmentCount; } }
			public int ClipCount { get { return clipCount; } }
			public int OriginCount { get { return originCount; } }

			public void SetImage(string value, int priority)
			{
				if (priority < imageCount) return;
				image = value;
				imageCount = priority;
			}

			public void SetWidth(LengthAttribute value, int priority)
			{
				if (priority < widthCount) return;
				width = value;
				widthCount = priority;
			}

			public void SetHeight(LengthAttribute value, int priority)
			{
				if (priority < heightCount) return;
				height = value;
				heightCount = priority;
			}

			public void SetProportional(bool value, int priority)
			{
				if (priority < proportionalCount) return;
				proportional = value;
				proportionalCount = priority;
			}

			public void SetHorizontalAlignment(BackgroundPositionKeyword value, int priority)
			{
				if (priority < horizontalAlignmentCount) return;
				horizontalAlignment = value;
				horizontalAlignmentCount = priority;
			}

			public void SetVerticalAlignment(BackgroundPositionKeyword value, int priority)
			{
				if (priority < verticalAlignmentCount) return;
				verticalAlignment = value;
				verticalAlignmentCount = priority;
			}

			public void SetAlignment(BackgroundPositionKeyword horizontal, BackgroundPositionKeyword vertical, int priority)
			{
				SetHorizontalAlignment(horizontal, priority);
				SetVerticalAlignment(vertical, priority);
			}

			public void SetPositionX(LengthAttribute value, int priority)
			{
				if (priority < positionXCount) return;
				positionX = value;
				positionXCount = priority;
			}

			public void SetPositionY(LengthAttribute value, int priority)
			{
				if (priority < positionYCount) return;
				positionY = value;
				positionYCount = priority;
			}

			public void SetAttachment(BackgroundAttachment value, int priority)
			{
				if (priority < attachmentCount) return;
				attachment = value;
				attachmentCount = priority;
			}

			public void SetClip(BackgroundClip value, int priority)
			{
				if (priority < clipCount) return;
				clip = value;
				clipCount = priority;
			}

			public void SetOrigin(BackgroundOrigin value, int priority)
			{
				if (priority < originCount) return;
				origin = value;
				originCount = priority;
			}

			/// <summary>
			/// Sets the inline graphic of the layer (the Word page background's fill, ContentBlock);
			/// it stands for the layer's image, so it shares the image's priority.
			/// </summary>
			internal void SetInlineImage(Dalronia.Xml.IXmlNode value, int priority)
			{
				if (priority < imageCount) return;
				inlineImage = value;
				imageCount = priority;
			}

			/// <summary>
			/// Puts the default layer's values back and every priority to 0.
			/// </summary>
			public void Reset()
			{
				this.Set(defaultLayer);
				imageCount = widthCount = heightCount = proportionalCount = horizontalAlignmentCount =
					verticalAlignmentCount = positionXCount = positionYCount = attachmentCount = clipCount = originCount = 0;
			}

			/// <summary>
			/// Returns the shared layer equal to the builder's values, adding a copy to the set
			/// (use count 1) when none is held yet, or raising the held one's use count.
			/// </summary>
			public StyleLayer Create()
			{
				int hashCode = layerSet.GetHashCode(this);
				int index = layerSet.FindEntry(this, hashCode);
				if (index == -1)
				{
					StyleLayer created = new StyleLayer(this);
					layerSet.AddEntry(hashCode, created, 1);
					return created;
				}
				layerSet.Entries[index].value++;
				return layerSet.Entries[index].Key;
			}
		}
	}
}
